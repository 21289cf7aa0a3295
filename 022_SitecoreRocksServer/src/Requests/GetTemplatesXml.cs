/*
 * Builds an XML description of a database's templates, saves it as templates.xml under that
 * database's serialization root, and returns the saved file's text. Execute fetches every template
 * from TemplateManager, sorts them, drops those whose full name starts with "System", and emits
 * nested template, section and field elements, each level sorted on name plus ID.
 * GetDatabaseSerializationPath supplies the folder and TemplateComparer the template ordering.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using System.Xml;
using Sitecore.Configuration;
using Sitecore.Data;
using Sitecore.Data.Managers;
using Sitecore.Data.Serialization;
using Sitecore.Data.Templates;

namespace Sitecore.Rocks.Server.Requests
{
  public class GetTemplatesXml
  {
    /// <summary>
    /// The name must resolve to a database, because the result's Name is used next. The return
    /// value is the file as read back from disk, or an empty string if the file is not present
    /// after saving.
    /// </summary>
    public string Execute(string databaseName)
    {
      Database database = Factory.GetDatabase(databaseName);

      var serializationFolder = GetDatabaseSerializationPath(database.Name);

      // CreateDirectory does nothing when the folder already exists, so repeated calls are fine.
      Directory.CreateDirectory(serializationFolder);

      string fileName = Path.Combine(serializationFolder, "templates.xml");

      XmlDocument doc = new XmlDocument();
      doc.CreateXmlDeclaration("1.0", "utf-8", string.Empty);
      XmlNode serializedTemplatesNode = doc.CreateElement("templates");
      doc.AppendChild(serializedTemplatesNode);

      List<Template> templates = new List<Template>();
      templates.AddRange(TemplateManager.GetTemplates(database).Values);
      // Sorting before filtering keeps the remaining templates in a fixed order from run to run.
      templates.Sort(new TemplateComparer());

      var realTemplates = templates.Where(t => {
        // This is a plain prefix test, so any full name beginning with those letters is skipped,
        // whatever follows them.
        if (t.FullName.StartsWith("System")) return false;
        return true;
      }).ToList();

      foreach (Template template in realTemplates)
      {
        XmlNode templateNode = doc.CreateElement("template");
        templateNode.Attributes.Append(doc.CreateAttribute("id")).Value = template.ID.ToString();
        templateNode.Attributes.Append(doc.CreateAttribute("name")).Value = template.Name;
        templateNode.Attributes.Append(doc.CreateAttribute("fullname")).Value = template.FullName;
        templateNode.Attributes.Append(doc.CreateAttribute("icon")).Value = template.Icon;
        StringBuilder baseIds = new StringBuilder();
        // Base IDs are joined with a pipe: bases A and B give "A|B". A template with no bases gets
        // ID.Null rather than an empty attribute.
        foreach (ID baseId in template.BaseIDs)
        {
          if (baseIds.Length > 0)
          {
            baseIds.Append("|");
          }
          baseIds.Append(baseId);
        }
        if (baseIds.Length == 0)
        {
          baseIds.Append(ID.Null);
        }
        templateNode.Attributes.Append(doc.CreateAttribute("baseids")).Value = baseIds.ToString();

        serializedTemplatesNode.AppendChild(templateNode);

        TemplateSection[] templateSections = template.GetSections();

        // The key is the name string followed by the ID text, so two sections with the same name
        // are ordered by their IDs. Fields below use the same key.
        System.Array.Sort(templateSections, (a, b) =>
         (a.Name + a.ID).CompareTo(b.Name + b.ID)
        );

        for (int i = 0; i < templateSections.Length; i++)
        {
          XmlNode sectionNode = doc.CreateElement("section");
          sectionNode.Attributes.Append(doc.CreateAttribute("id")).Value = templateSections[i].ID.ToString();
          sectionNode.Attributes.Append(doc.CreateAttribute("name")).Value = templateSections[i].Name;
          sectionNode.Attributes.Append(doc.CreateAttribute("icon")).Value = templateSections[i].Icon;

          TemplateField[] templateFields = templateSections[i].GetFields();

          System.Array.Sort(templateFields, (a, b) =>
           (a.Name + a.ID).CompareTo(b.Name + b.ID)
          );

          for (int j = 0; j < templateFields.Length; j++)
          {
            XmlNode fieldNode = doc.CreateElement("field");
            fieldNode.Attributes.Append(doc.CreateAttribute("id")).Value = templateFields[j].ID.ToString();
            fieldNode.Attributes.Append(doc.CreateAttribute("name")).Value = templateFields[j].Name;
            fieldNode.Attributes.Append(doc.CreateAttribute("icon")).Value = templateFields[j].Icon;
            // Boolean flags are written as "1" or "0"; loadOnDemand carries IsBlob.
            var shared = templateFields[j].IsShared ? "1" : "0";
            fieldNode.Attributes.Append(doc.CreateAttribute("shared")).Value = shared;
            fieldNode.Attributes.Append(doc.CreateAttribute("sortorder")).Value = templateFields[j].Sortorder.ToString();
            fieldNode.Attributes.Append(doc.CreateAttribute("source")).Value = templateFields[j].Source;
            fieldNode.Attributes.Append(doc.CreateAttribute("style")).Value = templateFields[j].Style;
            fieldNode.Attributes.Append(doc.CreateAttribute("type")).Value = templateFields[j].Type;
            var unversioned = templateFields[j].IsUnversioned ? "1" : "0";
            fieldNode.Attributes.Append(doc.CreateAttribute("unversioned")).Value = unversioned;
            fieldNode.Attributes.Append(doc.CreateAttribute("loadOnDemand")).Value = templateFields[j].IsBlob ? "1" : "0";
            sectionNode.AppendChild(fieldNode);
          }

          templateNode.AppendChild(sectionNode);
        }
      }

      // The old file is deleted first because OpenOrCreate does not truncate, so a shorter
      // document written over an old file would leave that file's trailing bytes.
      if (File.Exists(fileName))
      {
        File.Delete(fileName);
      }

      using (FileStream fs = new FileStream(fileName, FileMode.OpenOrCreate))
      {
        doc.Save(fs);
      }

      if (File.Exists(fileName))
      {
        return File.ReadAllText(fileName);
      }

      return "";
    }

    private string GetDatabaseSerializationPath(string databaseName)
    {
      var path = PathUtils.GetDatabaseRoot(databaseName);

      // The backslash is appended only when missing, so the returned path always ends in one.
      if (!path.EndsWith("\\"))
      {
        path += "\\";
      }
      return path;
    }

    #region Nested type: TemplateComparer

    private class TemplateComparer : IComparer<Template>
    {
      #region IComparer<Template> Members

      public int Compare(Template x, Template y)
      {
        // This compares the name followed by the ID text, so templates with equal names are
        // ordered by their IDs.
        return (x.Name + x.ID).CompareTo(y.Name + y.ID);
      }

      #endregion
    }

    #endregion
  }
}
