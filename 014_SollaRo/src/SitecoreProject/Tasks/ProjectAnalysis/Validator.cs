/*
 * Abstract base for validators: subclasses implement Validate over deploy info keyed by Guid and
 * the project XML, returning Problems. The base class holds the severity that ValidatorFactory
 * assigns and builds descriptive info from the type's attributes on first use. It also offers a
 * helper that maps an item to its line and column in the project file.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace SollaRo.SitecoreProject.Tasks.ProjectAnalysis
{
	public abstract partial class Validator
	{
		/// <summary>
		/// MSBuild 2003 namespace used to qualify SitecoreItem element names when searching project
		/// XML.
		/// </summary>
		protected XNamespace ProjectNamespace = @"http://schemas.microsoft.com/developer/msbuild/2003";

		public Status Severity
		{
			get
			{
				return CurrentSeverity;
			}
			set
			{
				CurrentSeverity = value;
			}
		}

		public ValidatorInfo ValidatorInfo
		{
			get
			{
				// Built on first access and reused afterwards; CreateValidatorInfo returns null
				// for a type without ValidatorAttribute, and the lookup then repeats on every
				// access.
				if (CachedValidatorInfo == null)
				{
					CachedValidatorInfo = ValidatorDiscoverer.CreateValidatorInfo(GetType());
				}
				return CachedValidatorInfo;
			}
		}

		public abstract IEnumerable<Problem> Validate(Dictionary<Guid, SitecoreDeployInfo> projectItems, XDocument scprojDocument);

		protected ProblemLocation GetItemPosition(XDocument scprojDocument, SitecoreItem item)
		{
			var position = new ProblemLocation();

			// Takes the first SitecoreItem element whose Include text equals the item's file
			// exactly, with case counted.
			var itemElement = scprojDocument.Descendants()
				.Where(e =>
					e.Name == (this.ProjectNamespace + "SitecoreItem")
					&& e.Attribute("Include").Value == item.ItemFile
				)
				.FirstOrDefault();

			if (itemElement != null)
			{
				// Line info exists only if the document was loaded with line info enabled;
				// otherwise the location keeps its default values.
				IXmlLineInfo lineInfo = itemElement;
				if (lineInfo != null && lineInfo.HasLineInfo())
				{
					position.LineNumber = lineInfo.LineNumber;
					position.ColumnNumber = lineInfo.LinePosition;
				}
			}

			return position;
		}

		internal ValidatorInfo CachedValidatorInfo;
		internal Status CurrentSeverity;
	}
}
