/*
 * Runs an external merge program chosen by file extension, passing on the caller's arguments. Main
 * loads an XML config from the executable's folder and walks its MergeTool elements in document
 * order. The first entry whose Extension attribute is missing, or is a suffix of any of the first
 * four arguments, is used. Its Parameters template is filled with the arguments, the tool runs to
 * completion, and its exit code becomes this process's exit code. If nothing matches, Main just
 * returns.
 */
using System;
using System.IO;
using System.Linq;
using System.Diagnostics;
using System.Reflection;
using System.Xml.Linq;
using System.Xml.XPath;

namespace MergeToolChooser
{
    class Program
    {
        static void Main(string[] args)
        {
            try
            { 
                if (args.Count() < 4)
                {
                    throw new ApplicationException("Invalid number of arguments. At least 4 arguments are required.");
                }


                string currentapppath = Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location);
                XDocument xdoc = XDocument.Load(Path.Combine(currentapppath, "MergeToolChooserConfig.xml"));
                Console.WriteLine("Loaded configuration");

                foreach ( var mergeTool in xdoc.XPathSelectElements("MergeToolChooserConfig/MergeTool"))
                {
                    XAttribute extAttr = mergeTool.Attribute("Extension");
                    // An entry without Extension matches every input, so any entries after it are
                    // never reached. The suffix test is case-sensitive.
                    if (extAttr == null || args[0].EndsWith(extAttr.Value) || args[1].EndsWith(extAttr.Value) || args[2].EndsWith(extAttr.Value) || args[3].EndsWith(extAttr.Value))
                    {
                        Console.WriteLine("Matched extension {0}", extAttr == null ? "Default" : extAttr.Value);

                        XAttribute paramAttr = mergeTool.Attribute("Parameters");
                        if (paramAttr == null)
                        {
                            throw new ApplicationException("Parameters attribute not found for MergeTool in config file.");
                        }

                        XAttribute cmdAttr = mergeTool.Attribute("Cmd");
                        if (cmdAttr == null)
                        {
                            throw new ApplicationException("Cmd attribute not found for MergeTool in config file.");
                        }

                        string strArgs = paramAttr.Value;
                        int index = 1;
                        // Placeholders are numbered from 1 in argument order. For example,
                        // template "$1 $2" with arguments a.txt and b.txt becomes "a.txt b.txt".
                        // Because $1 is replaced first, "$10" would become the first argument
                        // followed by "0".
                        foreach (var arg in args)
                        {
                            strArgs = strArgs.Replace("$" + index, arg);
                            index++;
                        }


                        string commandFileName = cmdAttr.Value;
                        // A ".\" prefix resolves against the executable's folder, not the working
                        // directory.
                        if (commandFileName.StartsWith(".\\"))
                        {
                            commandFileName = Path.Combine(currentapppath, commandFileName.Substring(2));
                        }


                        Console.WriteLine("Executing: {0} {1}", commandFileName, strArgs);
                        Process callToRightMergeTool = new Process();
                        callToRightMergeTool.StartInfo = new ProcessStartInfo(commandFileName, strArgs);
                        callToRightMergeTool.Start();
                        callToRightMergeTool.WaitForExit();
 
                        // Exiting here stops the loop, so only the first matching entry ever runs.
                        Environment.Exit(callToRightMergeTool.ExitCode);

                    }
                }
            }
            catch (Exception exc)
            {
                Console.WriteLine("MergeToolConfig failed with {0}\nPress enter to continue.", exc.Message);
                // Waits for Enter so the error stays visible before the window closes.
                Console.ReadLine();
                Environment.Exit(1);
            }
        }
    }
}
