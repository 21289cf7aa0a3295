using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using VSISLib = Microsoft.VisualStudio.Shell.Interop;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public class WebProjectCombobox : ComboBox
    {
        public class WebProjectDetails
        {
            public string DisplayName;
            public string PropertyValue;

            public override string ToString()
            {
                return DisplayName ?? string.Empty;
            }
        }
        /// <summary>
        /// The same instance is added to both lists on every load, so callers can spot it by
        /// reference.
        /// </summary>
        public static readonly WebProjectDetails NONE = new WebProjectDetails { DisplayName = "<none>", PropertyValue = "" };

        private IList<WebProjectDetails> _projects;

        /// <summary>
        /// True by default, so the constructor's first load passes true.
        /// </summary>
        private bool _webProjectsOnly = true;

        public WebProjectCombobox()
        {
            LoadProjects();
        }

        public bool WebProjectsOnly
        {
            get { return _webProjectsOnly; }
            set { _webProjectsOnly = value; LoadProjects(); }
        }

        protected void LoadProjects()
        {
            this.Items.Clear();
            this._projects = new List<WebProjectDetails>();
            this._projects.Clear();

            var projects = Utils.Support.GetWebProjects(this.WebProjectsOnly);

            _projects.Add(WebProjectCombobox.NONE);
            this.Items.Add(WebProjectCombobox.NONE);

            // Entries are sorted by display key and added after NONE, so NONE always stays first.
            foreach (var kvp in projects.OrderBy(kvp => kvp.Key))
            {
                WebProjectDetails project = new WebProjectDetails();
                project.DisplayName = kvp.Key;
                // The "B" format wraps the GUID in braces, and a pipe separates it from the unique
                // name.
                project.PropertyValue = string.Format("{0}|{1}", kvp.Value.ProjectId.ToString("B"), kvp.Value.UniqueName);
                this._projects.Add(project);
                this.Items.Add(project);
            }

            // Makes the drop-down tall enough to show every item without scrolling. For example,
            // NONE plus 4 projects at an item height of 13 gives 65 pixels.
            this.DropDownHeight = this.ItemHeight * this.Items.Count;
        }

        public System.Collections.Generic.IEnumerable<WebProjectDetails> Projects
        {
            get { return _projects; }
        }
    }
}
