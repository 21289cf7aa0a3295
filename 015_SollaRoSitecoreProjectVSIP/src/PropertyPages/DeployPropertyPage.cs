/*
 * Loads and saves PostDeployAction items for the project. Each item has a class name, an optional
 * Parameter and an integer Order. Binding reads the matching items from the first configuration
 * returned by GetProjectConfigurations into a list. Applying deletes those same items from the
 * project XML and writes the list back as one new item group. Load and save pick items by the same
 * condition rule, so the items removed on save are exactly those that were shown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using Microsoft.Build.Construction;
using Microsoft.Build.Evaluation;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell.Interop;
using MSBuild = Microsoft.Build.Evaluation;
using Microsoft.Win32;
using Microsoft.VisualStudio.Shell;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [Guid("809C9074-58E8-4DEF-A641-8295770BCC98")]
    [ComVisible(true)]
    public class DeployPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// Working list of actions. BindProperties fills it and SavePostDeployActions writes it
        /// out, so BindProperties must run before ApplyChanges.
        /// </summary>
        private List<PostDeployAction> _postDeployActions;
        public DeployPropertyPage()
            : base()
        {
            this.qv = new DeployProperties(this);
            this.Name = "Deploy";
        }
        public List<PostDeployAction> PostDeployActions
        {
            get
            {
                return _postDeployActions;
            }
        }
        protected override bool EditingPerUserFile
        {
            get
            {
                return false;
            }
        }
        /// <summary>
        /// ReloadProperties is called only after the list is replaced. Any SystemException here
        /// becomes an ApplicationException about a missing configuration.
        /// </summary>
        protected override void BindProperties()
        {
            try
            {
                _postDeployActions = LoadPostDeployActions();

                ((DeployProperties)this.qv).ReloadProperties();
            }
            catch (System.SystemException)
            {
                throw new System.ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }


        private List<PostDeployAction> LoadPostDeployActions()
        {
            try
            {
                var configs = GetProjectConfigurations();
                // Exactly one configuration selects per-configuration mode. Any other count
                // selects shared mode.
                var singleConfigMode = configs.Count() == 1;
                var result = new List<PostDeployAction>();

                foreach(ProjectItem i in ((SitecoreProjectConfig)configs[0]).ProjectItems("PostDeployAction"))
                {
                    var element = i.Xml;
                    if(element != null && element.Parent != null)
                    {
                        // The XOR picks items by mode. With one configuration (!singleConfigMode
                        // is false), only items whose own or group Condition is set are kept. With
                        // several (true), only unconditioned items are kept. Example: two
                        // configurations and an item in a conditioned group give true ^ true =
                        // false, so that item is skipped.
                        if((!string.IsNullOrEmpty(element.Condition) || !string.IsNullOrEmpty(element.Parent.Condition)) ^ !singleConfigMode)
                            result.Add(new PostDeployAction { ClassName = i.EvaluatedInclude, Parameter = i.GetMetadataValue("Parameter"), Order = ParseInt(i.GetMetadataValue("Order"))});
                    }
                }


                return result;
            }
            catch(Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns 0 for null, empty or non-numeric text, so missing Order metadata becomes 0.
        /// </summary>
        private int ParseInt(string intString)
        {
            int i = 0;
            int.TryParse(intString, out i);
            return i;
        }

        protected override int ApplyChanges()
        {
            SavePostDeployActions();
            IsDirty = false;
            return VSConstants.S_OK;
        }

        private void SavePostDeployActions()
        {
            // Reevaluating first makes the evaluated items reflect earlier XML edits before they
            // are matched.
            this.ProjectMgr.BuildProject.ReevaluateIfNecessary();
            var configs = GetProjectConfigurations();
            var singleConfigMode = configs.Count() == 1;

            var itemsToRemove = new List<ProjectItemElement>();

            foreach (ProjectItem i in ((SitecoreProjectConfig)configs[0]).ProjectItems("PostDeployAction"))
            {
                var element = i.Xml;
                if (element != null && element.Parent != null)
                {
                    if ((!string.IsNullOrEmpty(element.Condition) || !string.IsNullOrEmpty(element.Parent.Condition)) ^ !singleConfigMode)
                        itemsToRemove.Add(element);
                }
            }
            // Elements are removed only after the scan finishes. A group left empty is removed
            // too, so repeated saves do not pile up empty item groups.
            foreach (var i in itemsToRemove)
            {
                var group = i.Parent as ProjectItemGroupElement;
                i.Parent.RemoveChild(i);

                if (group != null && group.Count == 0)
                    group.Parent.RemoveChild(group);
            }

            // An empty list adds nothing, so saving clears the actions for the current mode.
            if (this._postDeployActions.Any())
            {
                var group = this.ProjectMgr.BuildProject.Xml.AddItemGroup();

                if (singleConfigMode)
                {
                    // Example: configuration Release gives the condition " '$(Configuration)' ==
                    // 'Release' ", which the load filter then treats as per-configuration.
                    group.Condition = string.Format(System.Globalization.CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configs[0].ConfigName);
                }

                foreach (var action in _postDeployActions)
                {
                    var item = group.AddItem("PostDeployAction", action.ClassName);
                    if(!string.IsNullOrEmpty(action.Parameter))
                        item.AddMetadata("Parameter", action.Parameter);
                    // Order is always written, even when it is 0. Parameter is omitted when empty
                    // and reads back as empty.
                    item.AddMetadata("Order", action.Order.ToString());
                }
            }


        }

        internal void SetDirty()
        {
            this.IsDirty = true;
        }

        public class PostDeployAction
        {
            public string ClassName { get; set; }
            public string Parameter { get; set; }
            public int Order { get; set; }
        }
    }

}
