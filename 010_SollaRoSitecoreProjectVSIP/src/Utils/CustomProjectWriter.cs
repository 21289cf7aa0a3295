/*
 * Writes project files through a StreamWriter that keeps listed elements on one line. When a
 * listed metadata name, or an opening SitecoreItem name, passes through Write(string), the next
 * WriteLine is dropped, and spaces then written one char at a time are skipped, so the content
 * follows its tag directly.
 */
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace SollaRo.SitecoreProject.VSIP.Utils
{
    internal class CustomProjectWriter : StreamWriter
    {
        /// <summary>
        /// Set by a matching name in Write(string) and cleared by the next WriteLine, so it removes
        /// exactly one line break.
        /// </summary>
        private bool       _ignoreNextLineFeed;
        private char       _previousChar;
        private static HashSet<string> _sitecoreItemMetaData = new HashSet<string> { "ExcludeItemFrom", "ChildItemSynchronization", "ItemDeployment", "SitecoreName", "DeployAlwaysFields", "Icon", "CodeGenTemplate", "CodeGenNamespace", "CodeGenData" };
        private bool       _ignoreIndent;

        public CustomProjectWriter(FileStream fs, Encoding encoding) : base(fs, encoding)
        {
        }

        public override void Write(string value)
        {
            _ignoreIndent = false;

            if (_sitecoreItemMetaData.Contains(value))
            {
                _ignoreNextLineFeed = true;
            }

            // A preceding '/' marks a closing tag, so </SitecoreItem> keeps its line break while
            // the opening tag loses it.
            if (value == "SitecoreItem" && _previousChar != '/')
            {
                _ignoreNextLineFeed = true;
            }

            base.Write(value);
        }

        public override void Write(char value)
        {
            _previousChar = value;

            if (_ignoreIndent)
            {
                if (value == ' ')
                {
                    return;
                }
                _ignoreIndent = false;
            }

            base.Write(value);
        }

        public override void WriteLine()
        {
            if (!_ignoreNextLineFeed)
            {
                base.WriteLine();
            }
            else
            {
                _ignoreNextLineFeed = false;
                _ignoreIndent       = true;
            }
        }

    }
}
