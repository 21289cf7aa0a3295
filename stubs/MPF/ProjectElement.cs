// Stand-in for the MPF project system (MPFProj): an MSBuild item of a project node.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using MSBuild = Microsoft.Build.Evaluation;

namespace Microsoft.VisualStudio.Project
{
    public class ProjectElement
    {
        private MSBuild.ProjectItem item;
        private ProjectNode itemProject;
        private bool deleted;
        private bool isVirtual;
        private Dictionary<string, string> virtualProperties;

        public ProjectElement(ProjectNode project, MSBuild.ProjectItem existingItem, bool virtualFolder)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            if (!virtualFolder && existingItem == null)
                throw new ArgumentNullException("existingItem");
            this.itemProject = project;
            this.item = existingItem;
            this.isVirtual = virtualFolder;
            if (this.isVirtual)
                this.virtualProperties = new Dictionary<string, string>();
        }

        public ProjectElement(ProjectNode project, string itemPath, string itemType)
        {
            if (project == null)
                throw new ArgumentNullException("project");
            if (String.IsNullOrEmpty(itemPath))
                throw new ArgumentException("itemPath");
            if (String.IsNullOrEmpty(itemType))
                throw new ArgumentException("itemType");
            this.itemProject = project;
            // Project files name their items with the Windows separator, as Visual Studio writes them.
            this.item = project.BuildProject.AddItem(itemType, MSBuild.ProjectCollection.Escape(itemPath.Replace('/', '\\'))).First();
            this.itemProject.SetProjectFileDirty(true);
            this.RefreshProperties();
        }

        public MSBuild.ProjectItem Item { get { return this.item; } }

        public bool IsVirtual { get { return this.isVirtual; } }

        public string ItemName
        {
            get { return this.item == null ? String.Empty : this.item.ItemType; }
            set
            {
                if (this.item != null)
                {
                    this.item.ItemType = value;
                    this.itemProject.SetProjectFileDirty(true);
                }
            }
        }

        public void SetMetadata(string attributeName, string attributeValue)
        {
            if (this.deleted)
                throw new InvalidOperationException("Item has been removed from the project");
            if (this.isVirtual)
            {
                this.virtualProperties[attributeName] = attributeValue;
                return;
            }
            if (String.Compare(attributeName, ProjectFileConstants.Include, StringComparison.OrdinalIgnoreCase) == 0)
            {
                this.Rename(attributeValue);
                return;
            }
            if (attributeValue == null)
                this.item.RemoveMetadata(attributeName);
            else
                this.item.SetMetadataValue(attributeName, attributeValue);
            this.itemProject.SetProjectFileDirty(true);
        }

        public string GetMetadata(string attributeName)
        {
            if (this.isVirtual)
            {
                string value;
                return this.virtualProperties.TryGetValue(attributeName, out value) ? value : String.Empty;
            }
            if (this.item == null)
                return String.Empty;
            if (String.Compare(attributeName, ProjectFileConstants.Include, StringComparison.OrdinalIgnoreCase) == 0)
                return this.item.EvaluatedInclude;
            return this.item.GetMetadataValue(attributeName);
        }

        public string GetEvaluatedMetadata(string attributeName)
        {
            return this.GetMetadata(attributeName);
        }

        public void RemoveFromProjectFile()
        {
            if (!this.deleted && this.item != null)
            {
                this.itemProject.BuildProject.RemoveItem(this.item);
                this.itemProject.SetProjectFileDirty(true);
            }
            this.deleted = true;
            this.itemProject = null;
            this.item = null;
        }

        public void Rename(string newPath)
        {
            if (this.isVirtual)
            {
                this.virtualProperties[ProjectFileConstants.Include] = newPath;
                return;
            }
            string escaped = MSBuild.ProjectCollection.Escape(newPath);
            if (String.Compare(this.item.UnevaluatedInclude, escaped, StringComparison.Ordinal) == 0)
                return;
            this.item.Rename(escaped);
            this.itemProject.SetProjectFileDirty(true);
            this.RefreshProperties();
        }

        public void RefreshProperties()
        {
            if (this.isVirtual || this.item == null)
                return;
            this.itemProject.BuildProject.ReevaluateIfNecessary();
            foreach (MSBuild.ProjectItem it in this.itemProject.BuildProject.GetItems(this.item.ItemType))
            {
                if (it.UnevaluatedInclude == this.item.UnevaluatedInclude)
                {
                    this.item = it;
                    return;
                }
            }
        }

        public string GetFullPathForElement()
        {
            string path = this.GetMetadata(ProjectFileConstants.Include);
            if (!Path.IsPathRooted(path))
                path = Path.Combine(this.itemProject.ProjectFolder, path);
            return path;
        }

        public override bool Equals(object obj)
        {
            ProjectElement other = obj as ProjectElement;
            if (other == null)
                return false;
            if (this.isVirtual || other.isVirtual)
                return object.ReferenceEquals(this, other);
            return this.item == other.item;
        }

        public override int GetHashCode()
        {
            return this.item == null ? base.GetHashCode() : this.item.GetHashCode();
        }
    }
}
