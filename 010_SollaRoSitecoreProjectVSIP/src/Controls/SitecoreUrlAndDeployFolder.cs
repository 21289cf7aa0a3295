/*
 * Places the web URL control and the deploy-folder control together with their labels, and exposes
 * both through Url and Folder so callers can read and set their values directly.
 */
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public partial class SitecoreUrlAndDeployFolder : UserControl
    {
        public SitecoreUrlAndDeployFolder()
        {
            InitializeComponent();

            this.DeployFolderInfo.Text = Resources.SitecoreDeployFolderDescription;
        }

        public SitecoreWebUrlControl Url
        {
            get
            {
                return this.SitecoreWebUrl;
            }
        }

        public SitecoreDeployFolderControl Folder
        {
            get
            {
                return this.SitecoreDeployFolder;
            }
        }

        /// <summary>
        /// With container deployment the deploy folder is not used, so it cannot be edited.
        /// </summary>
        public bool EnableContainerDeployment
        {
            // Setting true disables the folder control and its description label. The getter reads
            // back the folder control's Enabled, so the two stay in step.
            get
            {
                return !this.SitecoreDeployFolder.Enabled;
            }
            set
            {
                this.SitecoreDeployFolder.Enabled = !value;
                this.DeployFolderInfo.Enabled = !value;
            }
        }
    }
}
