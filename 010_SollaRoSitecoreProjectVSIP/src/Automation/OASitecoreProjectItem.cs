using System;
using System.Runtime.InteropServices;
using EnvDTE;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;

namespace SollaRo.SitecoreProject.VSIP.Automation
{
    /// <summary>
    /// Automation object of a Sitecore item node. The project also keeps one "fake" item with no node,
    /// handed to automation clients that need a project item standing for the project itself.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class OASitecoreProjectItem : OAProjectItem<HierarchyNode>
    {
        private readonly bool _isFake;

        public OASitecoreProjectItem(OAProject project, HierarchyNode node, bool isFake)
            : base(project, node)
        {
            _isFake = isFake;
        }

        public bool IsFake
        {
            get { return _isFake; }
        }

        public override string Name
        {
            get { return _isFake ? Project.Name : base.Name; }
            set { base.Name = value; }
        }

        public override string get_FileNames(short index)
        {
            return _isFake ? Project.FullName : base.get_FileNames(index);
        }

        public override ProjectItems ProjectItems
        {
            get { return _isFake ? Project.ProjectItems : new OASitecoreProjectItems(Project, Node); }
        }

        public override object Object
        {
            get { return _isFake ? (object)Project.Project : Node; }
        }
    }

    /// <summary>
    /// The project items under a node: Sitecore item nodes and the project's folders.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class OASitecoreProjectItems : OAProjectItems
    {
        public OASitecoreProjectItems(OAProject project, HierarchyNode nodeWithItems)
            : base(project, nodeWithItems)
        {
        }
    }

    /// <summary>
    /// Automation object of a Sitecore role node.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class OASitecoreRoleItem : OAProjectItem<Hierarchy.SitecoreRoleNode>
    {
        public OASitecoreRoleItem(OAProject project, Hierarchy.SitecoreRoleNode node)
            : base(project, node)
        {
        }
    }

    /// <summary>
    /// Automation object of the "Sitecore Roles" folder node.
    /// </summary>
    [CLSCompliant(false), ComVisible(true)]
    public class OASitecoreRolesFolderItem : OAProjectItem<Hierarchy.SitecoreRolesFolderNode>
    {
        public OASitecoreRolesFolderItem(OAProject project, Hierarchy.SitecoreRolesFolderNode node)
            : base(project, node)
        {
        }

        public override ProjectItems ProjectItems
        {
            get { return new OASitecoreProjectItems(Project, Node); }
        }
    }
}
