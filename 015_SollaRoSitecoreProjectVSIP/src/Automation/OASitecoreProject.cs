namespace SollaRo.SitecoreProject.VSIP.Automation
{
    using System;
    using EnvDTE;
    using SollaRo.SitecoreProject.VSIP.Utils;
    using Microsoft.VisualStudio.Project;
    using Microsoft.VisualStudio.Project.Automation;

    /// <summary>
    /// Project Automation Wrapper Class
    /// </summary>
    [System.CLSCompliant(false), System.Runtime.InteropServices.ComVisible(true)]
    public class OASitecoreProject : OAProject
    {
        #region Constructor

        /// <summary>
        /// Initializes a new instance of the <see cref="OASitecoreProject"/> class.
        /// </summary>
        /// <param name="project">Project Node</param>
        public OASitecoreProject(ProjectNode project)
            : base(project)
        {
        }
        #endregion

        /// <summary>
        /// Return the unique name of the project
        /// Need to fix this as the VS IX code fails to return it.
        /// </summary>
        public override string UniqueName
        {
            get
            {
                try
                {
                    return base.UniqueName;
                }
                catch (System.Exception)
                {
                    string uniqueName = "";
                    Support.DispatchToUIThread(() =>
                        {
                            uniqueName = GetBaseUniqueName();
                        });
                    return uniqueName;
                }
            }
        }

        /// <summary>
        /// Gets the ProjectItems collection.
        /// </summary>
        public override ProjectItems ProjectItems
        {
            get
            {
                return new OASitecoreProjectItems(this, this.Project);
            }
        }

        private string GetBaseUniqueName()
        {
            return base.UniqueName;
        }
    }
}
