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
    }
}
