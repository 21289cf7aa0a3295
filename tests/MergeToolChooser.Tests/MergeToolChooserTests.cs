using System;
using System.Diagnostics;
using System.IO;
using Xunit;

namespace MergeToolChooser.Tests
{
    public class MergeToolChooserTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), "mtc-" + Guid.NewGuid().ToString("N"));

        public MergeToolChooserTests()
        {
            Directory.CreateDirectory(_dir);
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        static string BuiltExe
        {
            get { return Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "MergeToolChooser.exe"); }
        }

        string File(string name, string text)
        {
            string path = Path.Combine(_dir, name);
            System.IO.File.WriteAllText(path, text);
            return path;
        }

        static int Run(string exe, out string output, params string[] args)
        {
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" " + string.Join(" ", Array.ConvertAll(args, a => "\"" + a + "\"")))
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true
            };
            using (Process process = Process.Start(start))
            {
                process.StandardInput.Close();
                output = process.StandardOutput.ReadToEnd();
                process.WaitForExit();
                return process.ExitCode;
            }
        }

        [Fact]
        public void ShippedConfigMergesOtherFilesWithDefaultTool()
        {
            string output;
            int exitCode = Run(BuiltExe, out output,
                File("base.txt", "a\nb\nc\nd\ne\n"), File("mine.txt", "A\nb\nc\nd\ne\n"), File("theirs.txt", "a\nb\nc\nd\nE\n"), Path.Combine(_dir, "merged.txt"));

            Assert.Equal(0, exitCode);
            Assert.Contains("Matched extension Default", output);
            Assert.Equal("A\nb\nc\nd\nE\n", System.IO.File.ReadAllText(Path.Combine(_dir, "merged.txt")));
        }

        [Fact]
        public void ItemFilesGoToTheToolBesideTheExe()
        {
            string exe = Path.Combine(_dir, "MergeToolChooser.exe");
            System.IO.File.Copy(BuiltExe, exe);
            File("MergeToolChooserConfig.xml",
                "<MergeToolChooserConfig>" +
                "<MergeTool Extension=\".item\" Cmd=\".\\tool.sh\" Parameters=\"$4 $3 $2 $1\" />" +
                "<MergeTool Cmd=\"false\" Parameters=\"\" />" +
                "</MergeToolChooserConfig>");
            File("tool.sh", "#!/bin/sh\necho \"tool: $*\"\nexit 3\n");
            Process.Start("chmod", "+x \"" + Path.Combine(_dir, "tool.sh") + "\"").WaitForExit();

            string output;
            int exitCode = Run(exe, out output, "base.txt", "mine.txt", "theirs.item", "merged.item");

            Assert.Equal(3, exitCode);
            Assert.Contains("Matched extension .item", output);
            Assert.Contains("tool: merged.item theirs.item mine.txt base.txt", output);
        }

        [Fact]
        public void FewerThanFourArgumentsIsReported()
        {
            string output;
            int exitCode = Run(BuiltExe, out output, "base.txt", "mine.txt", "theirs.txt");

            Assert.Equal(1, exitCode);
            Assert.Contains("MergeToolConfig failed with Invalid number of arguments.", output);
        }
    }
}
