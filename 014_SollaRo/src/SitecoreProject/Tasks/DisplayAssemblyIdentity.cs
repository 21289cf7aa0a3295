/*
 * Reads the identity of each file in AssemblyFiles and outputs one item per file, in the same
 * order, with Version, FileVersion, PublicKeyToken and, when present, Culture metadata.
 */
using System;
using System.IO;
using System.Reflection;
using Microsoft.Build.Framework;
using Microsoft.Build.Utilities;

namespace SollaRo.SitecoreProject.Tasks {
    public class DisplayAssemblyIdentity : Task {
        [Output]
        public ITaskItem[] Assemblies {
            get { return assemblies; }
            set { assemblies = value; }
        }
        internal ITaskItem[] assemblies;

        [Required]
        public ITaskItem[] AssemblyFiles {
            get { return assemblyFiles; }
            set { assemblyFiles = value; }
        }
        internal ITaskItem[] assemblyFiles;

        public override bool Execute() {
            this.assemblies = new ITaskItem[assemblyFiles.Length];
            for (int i = 0; i < assemblies.Length; i++) {
                String spec = assemblyFiles[i].ItemSpec;
                try {
                    // Reads the manifest without loading the assembly; a file that is not an
                    // assembly throws and lands in the catch.
                    AssemblyName name = AssemblyName.GetAssemblyName(spec);

                    // The output item is named by the bare file name, not the full path given.
                    TaskItem identity = new TaskItem(Path.GetFileName(spec));
                    var fileVersion = System.Diagnostics.FileVersionInfo.GetVersionInfo(spec);
                    identity.SetMetadata("Version", name.Version.ToString());
                    identity.SetMetadata("FileVersion", fileVersion.FileVersion);
                    byte[] token = name.GetPublicKeyToken();
                    // Example: token bytes B7 7A 5C 56 become 'B7-7A-5C-56'; a null token is
                    // recorded as the text 'null'.
                    String publicKeyToken = token != null ? BitConverter.ToString(token) : "null";
                    identity.SetMetadata("PublicKeyToken", publicKeyToken);

                    System.Globalization.CultureInfo culture = name.CultureInfo;
                    if (culture != null) {

                        string cultureName = (culture.LCID == System.Globalization.CultureInfo.InvariantCulture.LCID) ? "neutral" : culture.Name;
                        identity.SetMetadata("Culture", cultureName);
                    }

                    assemblies[i] = identity;
                }
                catch (Exception e) {
                    // A failing file yields an item named by the full spec with an Error message
                    // instead of stopping the loop, so Execute still returns true.
                    TaskItem error = new TaskItem(spec);
                    error.SetMetadata("Error", e.Message);
                    assemblies[i] = error;
                }
            }
            return true;
        }
    }
}
