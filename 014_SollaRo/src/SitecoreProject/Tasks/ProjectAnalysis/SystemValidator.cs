/*
 * Base for the built-in validators, adding a way to find where an item is declared in the project
 * file. GetItemPosition searches the scproj XML for a SitecoreItem element in ProjectNamespace
 * whose Include attribute equals the item's file, and copies that element's line and column into a
 * new ReportingPosition.
 */
using SollaRo.SitecoreProject.Tasks.ProjectAnalysis.Configuration;
using System.Xml.Linq;
using System.Linq;
using System.Xml;
namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
    public abstract partial class SystemValidator : Validator
    {
        protected SystemValidator()
        {

        }

        protected ReportingPosition GetItemPosition(XDocument scprojDocument, SitecoreItem item)
        {
            ReportingPosition rp = new ReportingPosition();
            XElement itemElement = scprojDocument.Descendants()
                .Where(p => p.Name == this.ProjectNamespace + "SitecoreItem"
                    && (string)p.Attribute("Include") == item.ItemFile)
                    .FirstOrDefault();

            if (itemElement != null)
            {
                IXmlLineInfo lineInfo = itemElement as IXmlLineInfo;
                // Line info exists only when the document was loaded with line info; without it,
                // or with no matching element, File stays null and both numbers stay zero.
                if (lineInfo != null && lineInfo.HasLineInfo())
                {
                    rp.LineNumber = lineInfo.LineNumber;
                    rp.ColumnNumber = lineInfo.LinePosition;
                }
            }

            return rp;
        }
    }
}
