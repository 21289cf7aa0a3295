namespace SollaRo.SitecoreProject.Service.Packaging {
    public partial class PackageInfo {
        private string codeProjectName;
        private string svnPath;
        private string codeRevision;
        private string createdByHost;
        private string createdByUser;

        public string CodeProjectName {
            get { return codeProjectName; }
            set { codeProjectName = value; }
        }

        public string SvnPath {
            get { return svnPath; }
            set { svnPath = value; }
        }

        public string CodeRevision {
            get { return codeRevision; }
            set { codeRevision = value; }
        }

        public string CreatedByHost {
            get { return createdByHost; }
            set { createdByHost = value; }
        }

        public string CreatedByUser {
            get { return createdByUser; }
            set { createdByUser = value; }
        }
    }
}
