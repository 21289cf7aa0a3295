/*
 * Holds package metadata that can be serialized: name, publisher, author, ID, version and
 * revision. Each one is a string property over its own private field, with no checks on the
 * values.
 */
using System;

namespace SollaRo.SitecoreProject.Service.Packaging {
    [Serializable]
    public partial class PackageInfo {
        private string xu;
        private string xv;
        private string xw;
        private string xx;
        private string xy;
        private string xz;

        /// <summary>
        /// All six values start as null until set, so callers must allow for missing metadata.
        /// </summary>
        public PackageInfo() {
        }

        public string PackageName {
            get { return xu; }
            set { xu = value; }
        }

        public string PackagePublisher {
            get { return xv; }
            set { xv = value; }
        }

        public string PackageAuthor {
            get { return xw; }
            set { xw = value; }
        }

        public string PackageId {
            get { return xx; }
            set { xx = value; }
        }

        public string PackageVersion {
            get { return xy; }
            set { xy = value; }
        }

        public string PackageRevision {
            get { return xz; }
            set { xz = value; }
        }

    }
}
