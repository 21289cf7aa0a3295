/*
 * Edits the project's PostDeployAction items as a list of PostDeployAction objects: each item's
 * Include is a class name, with optional Parameter and Order metadata. BindProperties loads the
 * list from the evaluated items of the first project configuration. ApplyChanges removes the
 * matching items from the project XML and writes the list back. Load and save use the same
 * condition filter, so only items in the form the save writes are seen and replaced: conditioned
 * items when the project has exactly one configuration, unconditioned ones otherwise. Editing the
 * list does not mark the page dirty by itself; SetDirty exists for that.
 */
using System;
using System.Runtime.InteropServices;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using System.Globalization;
using Microsoft.Build.Construction;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP.Utils;
using System.Collections.Generic;
using System.Linq;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
    [ComVisible(true)]
    [Guid("809C9074-58E8-4DEF-A641-8295770BCC98")]
    public class DeployPropertyPage : TDSPropertyPageBase
    {
        /// <summary>
        /// ClassName becomes the item's Include, while Parameter and Order become metadata of the
        /// same names.
        /// </summary>
        public class PostDeployAction
        {
            public string ClassName { get; set; }
            public string Parameter { get; set; }
            public int Order { get; set; }
        }

        public DeployPropertyPage()
        {
            pageControl = new DeployProperties(this);
            Name = "Deploy";
        }

        public List<PostDeployAction> PostDeployActions
        {
            get { return _postDeployActions; }
        }

        List<PostDeployAction> _postDeployActions;

        protected override bool EditingPerUserFile { get { return false; } }

        protected override void BindProperties()
        {
            try
            {
                _postDeployActions = LoadPostDeployActions();

                ((DeployProperties)pageControl).ReloadProperties();
            }
            catch (SystemException)
            {
                throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
            }
        }

        private List<PostDeployAction> LoadPostDeployActions()
        {
            try
            {
                ProjectConfig[] configurations = base.GetProjectConfigurations();
                // With one configuration this is false, and only items under a condition are used;
                // with two or more it is true, and only items with no condition on either the item
                // or its group are used.
                var shouldContainCondition = configurations.Count() != 1;

                var pdas = new List<PostDeployAction>();
                var projectItems = ((SitecoreProjectConfig)configurations[0]).ProjectItems("PostDeployAction");
                foreach (var itemGroupGroup in projectItems)
                {
                    var itemGroup = itemGroupGroup.Xml;
                    if (itemGroup == null || itemGroup.Parent == null)
                        continue;

                    // The XOR skips an item when its being unconditioned equals
                    // shouldContainCondition. For example, with Debug and Release configurations,
                    // an item in a plain ItemGroup gives true ^ true = false and is kept, while
                    // one under a Debug condition gives false ^ true = true and is skipped.
                    if ((string.IsNullOrEmpty(itemGroup.Condition) && string.IsNullOrEmpty(itemGroup.Parent.Condition)) ^ shouldContainCondition)
                        continue;

                    pdas.Add(new PostDeployAction()
                    {
                        ClassName = itemGroupGroup.EvaluatedInclude,
                        Parameter = itemGroupGroup.GetMetadataValue("Parameter"),
                        Order = ParseInt(itemGroupGroup.GetMetadataValue("Order"))
                    });
                }
                return pdas;
            }
            catch (Exception)
            {
                throw;
            }
        }

        /// <summary>
        /// Returns 0 for null, empty or non-numeric text: "3" gives 3 and "x" gives 0.
        /// </summary>
        private int ParseInt(string intString)
        {
            int result = 0;
            int.TryParse(intString, out result);
            return result;
        }

        protected override int ApplyChanges()
        {
            SavePostDeployActions();
            IsDirty = false;
            return VSConstants.S_OK;
        }

        private void SavePostDeployActions()
        {
            // Re-evaluates first so the items enumerated below match the current project XML.
            base.ProjectMgr.BuildProject.ReevaluateIfNecessary();
            ProjectConfig[] configurations = base.GetProjectConfigurations();
            var shouldContainCondition = configurations.Count() != 1;

            // Remove existing
            var projectItems = ((SitecoreProjectConfig)configurations[0]).ProjectItems("PostDeployAction");
            var projectItemsToRemove = new List<ProjectItemElement>();
            foreach (var projectGroup in projectItems)
            {
                var itemGroup = projectGroup.Xml;
                if (itemGroup == null || itemGroup.Parent == null)
                    continue;

                if ((string.IsNullOrEmpty(itemGroup.Condition) && string.IsNullOrEmpty(itemGroup.Parent.Condition)) ^ shouldContainCondition)
                    continue;

                projectItemsToRemove.Add(itemGroup);
            }

            foreach (var itemElement in projectItemsToRemove)
            {
                // The group is read before the item is detached, so the group can be deleted too
                // once it holds no items, leaving no empty ItemGroup behind.
                var itemGroup = itemElement.Parent as ProjectItemGroupElement;

                itemElement.Parent.RemoveChild(itemElement);

                if (itemGroup != null && itemGroup.Count == 0)
                {
                    itemGroup.Parent.RemoveChild(itemGroup);
                }
            }

            // With an empty list nothing is added, so only the removal above takes effect.
            if (_postDeployActions.Any())
            {
            // Add new
            var projectElement = base.ProjectMgr.BuildProject.Xml.AddItemGroup();
                if (!shouldContainCondition)
                {
                    // Applied only with a single configuration, matching the conditioned items the
                    // loader accepts; with several configurations the group stays unconditioned
                    // and applies to all of them.
                    projectElement.Condition = string.Format(CultureInfo.InvariantCulture, " '$(Configuration)' == '{0}' ", configurations[0].ConfigName);
                }
                
                foreach (var pda in _postDeployActions)
                {
                    var newItemElement = projectElement.AddItem("PostDeployAction", pda.ClassName);
                    // Parameter is omitted when empty, but Order is always written, so an action
                    // with Order 2 and no parameter gets only Order metadata of "2".
                    if (!string.IsNullOrEmpty(pda.Parameter))
                    {
                        newItemElement.AddMetadata("Parameter", pda.Parameter);
                    }
                    newItemElement.AddMetadata("Order", pda.Order.ToString());
                }
            }
        }

        internal void SetDirty()
        {
            IsDirty = true;
        }
    }
}
