/*
 * Supplies the Properties window object for a SitecoreItemNode. Custom Tool and Virtual Folder
 * read and write the item's Generator and CustomToolNamespace metadata; an empty value removes the
 * metadata, and writes happen only when the project file may be edited. FileName shows the node's
 * caption and renames through SetEditLabel, while FullPath shows the node's Url.
 */
namespace SollaRo.SitecoreProject.VSIP
{
    using System;
    using System.ComponentModel;

    using Microsoft.VisualStudio.Project;
    using EnvDTE;

    using Microsoft.VisualStudio.Shell.Interop;
    using Constants = Microsoft.VisualStudio.Project.Constants;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using Microsoft.VisualStudio.Shell;

    /// <summary>
    /// Represents a nested item.
    /// An NestedItem is a file that is displaced inside the context of its container
    /// within the hierarchy
    /// </summary>
    [CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
    public class SitecoreItemNodeProperties : NodeProperties
    {
        #region constructors

        public SitecoreItemNodeProperties(HierarchyNode node)
            : base(node)
        {
        }

        #endregion constructors

        /// <summary>
        /// Returns the properties object itself.
        /// </summary>
        [CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
        virtual public object Object
        {
            get { return this; }
        }

        #region properties

        #region CustomTool
        [BindableAttribute(true)]
        [SRCategoryAttribute("Advanced")]
        [DisplayName("Custom Tool")]
        [DescriptionAttribute("The tool that transforms the file at design time and places the output into a nested item under the file item in a project or solution.")]
        public string CustomTool
        {
            get
            {
                return this.Node.ItemNode.GetMetadata(ProjectFileConstants.Generator);
            }
            set
            {
                if (this.Node.ProjectMgr.QueryEditProjectFile(false))
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.Node.ItemNode.RemoveMetadata(ProjectFileConstants.Generator);
                    }
                    else
                    {
                        this.Node.ItemNode.SetMetadata(ProjectFileConstants.Generator, value);
                    }
                    // The hierarchy is notified only when the write actually happened, unlike the
                    // SitecoreItemNode setters.
                    this.Node.OnPropertyChanged(this.Node, (int)__VSHPROPID.VSHPROPID_CustomTool, 0);
                }
            }
        }
        #endregion

        #region Virtual Folder
        [SRCategoryAttribute("Misc")]
        [DisplayName("Virtual Folder")]
        [DescriptionAttribute("The logical folder hierarchy used in your Sitecore CMS")]
        public string CustomToolNamespace
        {
            get
            {
                return this.Node.ItemNode.GetMetadata(ProjectFileConstants.CustomToolNamespace);
            }
            set
            {
                if (this.Node.ProjectMgr.QueryEditProjectFile(false))
                {
                    if (string.IsNullOrEmpty(value))
                    {
                        this.Node.ItemNode.RemoveMetadata(ProjectFileConstants.CustomToolNamespace);
                    }
                    else
                    {
                        this.Node.ItemNode.SetMetadata(ProjectFileConstants.CustomToolNamespace, value);
                    }
                    this.Node.OnPropertyChanged(this.Node, (int)__VSHPROPID.VSHPROPID_CustomToolNamespace, 0);
                }
            }
        }
        #endregion

        #region FileName
        /// <summary>
        /// Specifies the name of the item.
        /// </summary>
        [SRDisplayName(SR.FileName)]
        [SRCategoryAttribute(SR.Misc)]
        [SRDescriptionAttribute(SR.FileNameDescription)]
        public virtual string FileName
        {
            get
            {
                return this.Node.Caption;
            }

            // A closed project ignores the value silently. Otherwise SetEditLabel validates and
            // renames the item, so invalid names surface as exceptions, and its return code is
            // discarded.
            set
            {
                if (this.Node.ProjectMgr == null || this.Node.ProjectMgr.IsClosed)
                {
                    return;
                }

                this.Node.SetEditLabel(value); 
            }
        }
        #endregion

        #region FullPath
        /// <summary>
        /// Returns the path of the item.
        /// </summary>
        [SRDisplayName(SR.FullPath)]
        [SRCategoryAttribute(SR.Misc)]
        [SRDescriptionAttribute(SR.FullPathDescription)]
        public virtual string FullPath
        {
            get
            {
                // Empty when the node has no MSBuild item, and VirtualUrl for virtual items.
                return this.Node.Url;
            }
        }
        #endregion
        #endregion
    }
}
