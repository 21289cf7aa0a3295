/*
 * Holds package metadata that can be serialized: name, publisher, author, ID, version and
 * revision. Each one is a string property over its own private field, with no checks on the
 * values.
 */
using System;

namespace SollaRo.SitecoreProject.Service.Packaging {
    [Serializable]
    public partial class PackageInfo {
        private string packageName;
        private string packagePublisher;
        private string packageAuthor;
        private string packageId;
        private string packageVersion;
        private string packageRevision;

        /// <summary>
        /// All six values start as null until set, so callers must allow for missing metadata.
        /// </summary>
        public PackageInfo() {
        }

        public string PackageName {
            get { return packageName; }
            set { packageName = value; }
        }

        public string PackagePublisher {
            get { return packagePublisher; }
            set { packagePublisher = value; }
        }

        public string PackageAuthor {
            get { return packageAuthor; }
            set { packageAuthor = value; }
        }

        public string PackageId {
            get { return packageId; }
            set { packageId = value; }
        }

        public string PackageVersion {
            get { return packageVersion; }
            set { packageVersion = value; }
        }

        public string PackageRevision {
            get { return packageRevision; }
            set { packageRevision = value; }
        }

    }
}
