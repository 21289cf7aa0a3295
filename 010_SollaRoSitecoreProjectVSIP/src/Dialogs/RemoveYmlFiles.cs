/*
 * Dialog that lists every SitecoreItem entry in the MSBuild project whose include path has a .yml
 * extension and, on Ok, removes those items from the project and from disk. The list is filled
 * once in the constructor from BuildProject, and Ok_Click drains it from the top, one hierarchy
 * node per entry.
 */
using Microsoft.Build.Evaluation;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public partial class RemoveYmlFiles : Form
    {
        private SitecoreProjectNode _project;

        public RemoveYmlFiles(SitecoreProjectNode project)
        {
            InitializeComponent();
            this._project = project;
            LoadYmlFilesToDelete();
            UpdateLabels();
        }

        private void UpdateLabels()
        {
            // The designer text holds a {0} placeholder that is filled with the project caption; a
            // second call would find no placeholder left to fill.
            this.DialogIntroLabel.Text = string.Format(this.DialogIntroLabel.Text, this._project.Caption);
        }

        private void LoadYmlFilesToDelete()
        {
            // The extension is lowercased before the test, so Item.YML matches too; each MSBuild
            // item is wrapped so the list box shows its EvaluatedInclude.
            IEnumerable<ListBoxWorkItem> ymlFilesToDelete = this._project.BuildProject.GetItems("SitecoreItem").Where(i => System.IO.Path.GetExtension(i.EvaluatedInclude).ToLower() == ".yml").Select(i => new ListBoxWorkItem() { ProjectItem = i });

            this.ymlFilesToDelete.Items.Clear();
            this.ymlFilesToDelete.Items.AddRange(ymlFilesToDelete.ToArray());
        }

        private void Ok_Click(object sender, EventArgs e)
        {
            try
            {
                string rootFolder = _project.ProjectFolder;
                // Entry 0 is always taken and its path is resolved against ProjectFolder; an entry
                // with no matching SitecoreItemNode is dropped from the list without deleting
                // anything.
                while (ymlFilesToDelete.Items.Count != 0)
                {

                    string currentFile = System.IO.Path.Combine(rootFolder,((ListBoxWorkItem)(ymlFilesToDelete.Items[0])).ProjectItem.EvaluatedInclude);
                    Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.CleaningYmlFile, currentFile);
                    SitecoreItemNode item = this._project.FindChild(currentFile) as SitecoreItemNode;
                    if (item != null)
                    {
                        // Passing true asks for deletion from storage as well as removal from the
                        // project.
                        item.Remove(true);
                    }
                    ymlFilesToDelete.Items.RemoveAt(0);
                    ymlFilesToDelete.Refresh();
                }

                this.Close();
            }
            catch (Exception ex)
            {
                // On an exception the loop stops, so entries not yet processed stay in the list
                // and the dialog stays open after the error is shown and logged.
                Utils.Support.ShowErrorMessage(Resources.ErrorYMLFileCleanup, MessageBoxButtons.OK, -1);
                Utils.ExtensibilitySupport.WriteMessageToOutputWindow(Resources.ErrorYMLFileCleanup);
                Utils.ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            this.Close();
        }

        private class ListBoxWorkItem
        {
            public ProjectItem ProjectItem { set; get; }

            public override string ToString()
            {
                return this.ProjectItem.EvaluatedInclude;
            }
        }
    }
}
