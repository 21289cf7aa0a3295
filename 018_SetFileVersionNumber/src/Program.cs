using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Xml.Linq;
using System.Xml.XPath;

namespace SetFileVersionNumber
{
    class Program
    {
        /// <summary>
        /// Sets two version numbers; in the manifest and the target file.
        /// This utility can be used as a pre-build step for a VSIX project.
        /// </summary>
        static void Main(string[] args)
        {
            // Get the version number from this executable
            FileVersionInfo Version = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
            string VersionNumber = string.Format("{0}.{1}.{2}.{3}", Version.FileMajorPart, Version.FileMinorPart, Version.FileBuildPart, Version.FilePrivatePart);

            SetTargetFileVersionNumber(VersionNumber, args[0]);
            SetManifestVersion(VersionNumber, args[1]);
        }

        private static void SetManifestVersion(string versionNumber, string filePath)
        {
            XmlReader Reader = XmlReader.Create(filePath);
            XDocument Xml = XDocument.Load(Reader);
            XmlNamespaceManager NsMgr = new XmlNamespaceManager(Reader.NameTable);
            NsMgr.AddNamespace("ns", "http://schemas.microsoft.com/developer/vsx-schema/2011");
            Xml.XPathSelectElement("/ns:PackageManifest/ns:Metadata/ns:Identity", NsMgr).Attribute("Version").Value = versionNumber;

            // Make sure the file is accessible
            File.SetAttributes(filePath, FileAttributes.Normal);

            Reader.Close();
            Xml.Save(filePath);
            Console.WriteLine("Updated manifest version in " + filePath);
        }

        private static void SetTargetFileVersionNumber(string versionNumber, string filePath)
        {
            XmlReader Reader = XmlReader.Create(filePath);
            XDocument Xml = XDocument.Load(Reader);
            XmlNamespaceManager NsMgr = new XmlNamespaceManager(Reader.NameTable);
            NsMgr.AddNamespace("ns", "http://schemas.microsoft.com/developer/msbuild/2003");
            Xml.XPathSelectElement("//ns:TDSTargetVersionNumber", NsMgr).Value = versionNumber;

            // Make sure the file is accessible
            File.SetAttributes(filePath, FileAttributes.Normal);

            Reader.Close();
            Xml.Save(filePath);
            Console.WriteLine("Updated target file version in " + filePath);
        }
    }
}
