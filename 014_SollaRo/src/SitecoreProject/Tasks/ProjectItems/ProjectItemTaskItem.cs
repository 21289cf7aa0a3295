/*
 * Read-only adapter that exposes an evaluated MSBuild ProjectItem as an ITaskItem. Only ItemSpec,
 * which returns the evaluated Include, and GetMetadata, which returns the item's evaluated
 * metadata value, do any work. Every write, copy, count and enumeration member throws
 * NotSupportedException, so the adapter must not be handed to code that clones or edits task
 * items.
 */
using Microsoft.Build.Evaluation;
using Microsoft.Build.Framework;
using System;
using System.Collections;

namespace SollaRo.SitecoreProject.Tasks.ProjectItems
{
	class ProjectItemTaskItem : ITaskItem
	{
		public ProjectItemTaskItem(ProjectItem projectItem)
		{
			this.projectItem = projectItem;
		}

		public IDictionary CloneCustomMetadata()
		{
			throw new NotSupportedException();
		}

		public void CopyMetadataTo(ITaskItem destinationItem)
		{
			throw new NotSupportedException();
		}

		public string GetMetadata(string metadataName)
		{
			return projectItem.GetMetadataValue(metadataName);
		}

		public string ItemSpec
		{
			get
			{
				return projectItem.EvaluatedInclude;
			}
			set
			{
				throw new NotSupportedException();
			}
		}

		public int MetadataCount
		{
			get { throw new NotSupportedException(); }
		}

		public System.Collections.ICollection MetadataNames
		{
			get { throw new NotSupportedException(); }
		}

		public void RemoveMetadata(string metadataName)
		{
			throw new NotSupportedException();
		}

		public void SetMetadata(string metadataName, string metadataValue)
		{
			throw new NotSupportedException();
		}
		
		internal ProjectItem projectItem;
	}
}
