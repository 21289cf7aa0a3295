/*
 * Writes project XML through a StreamWriter subclass that keeps listed item metadata elements
 * compact by dropping a line break and the indentation after it. Write(string) checks each whole
 * string. When the string is one of the listed metadata names, or the item element name not
 * preceded by a '/' character, it arms a one-shot flag. The next WriteLine then writes nothing and
 * turns on indent skipping, so Write(char) drops leading spaces until a non-space character or
 * another string arrives. The behaviour relies on names arriving as whole strings and indentation
 * as single characters.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils
{
    using System;
    using System.Collections.Generic;
    using System.Text;
    using Microsoft.Build;
    using Microsoft.Build.Evaluation;
    using Microsoft.Build.Construction;
    using System.IO;

    internal class CustomProjectWriter : StreamWriter
    {
        /// <summary>
        /// Gets the item meta data information
        /// </summary>
        static HashSet<string> _sitecoreItemMetaData = new HashSet<string> {
            "ExcludeItemFrom",
            "ChildItemSynchronization",
            "ItemDeployment",
            "SitecoreName",
            "DeployAlwaysFields",
            "Icon",
            "CodeGenTemplate",
            "CodeGenNamespace",
            "CodeGenData",
        };

        /// <summary>
        /// Set by Write(string) and consumed by the next WriteLine. Character writes in between
        /// leave it set.
        /// </summary>
        private bool _ignoreNextLineFeed;
        /// <summary>
        /// Only Write(char) updates this; string writes don't. It lets Write(string) tell a closing
        /// tag, whose '/' came as a character, from an opening tag.
        /// </summary>
        private char _previousChar;
        /// <summary>
        /// True only from a suppressed WriteLine until the first non-space character or any string
        /// write. While it is set, spaces are discarded.
        /// </summary>
        private bool _ignoreIndent;

        /// <summary>
        /// Initializes a new instance of the <see cref="CustomProjectWriter" /> class.
        /// </summary>
        /// <param name="fs">The fs.</param>
        /// <param name="encoding">The encoding.</param>
        public CustomProjectWriter(FileStream fs, Encoding encoding)
            : base(fs, encoding)
        {

        }

        /// <summary>
        /// Writes the specified string to the current stream.
        /// </summary>
        /// <param name="value">The string to write to the stream. If <paramref name="value">value</paramref> is null, nothing is written.</param>
        /// <exception cref="T:System.NotSupportedException">The stream writer is not available, such as the <see cref="T:System.IO.StreamWriter"></see> is created using the <see cref="M:System.IO.StreamWriter.#ctor(System.String)"></see>constructor or the file specified by path cannot be found.</exception>
        /// <exception cref="T:System.ObjectDisposedException">The <see cref="T:System.IO.StreamWriter"></see> or the underlying stream is closed and its resources have been released by disposing of it. If the instance was closed and its resources released by a call to <see cref="M:System.IO.StreamWriter.Close"></see>, or new input/output operations are being performed. For example, writing to a closed file.</exception>
        public override void Write(string value)
        {
            // reset
            this._ignoreIndent = false;

            if (_sitecoreItemMetaData.Contains(value))
            {
                this._ignoreNextLineFeed = true;
            }

            // Writing '<' then the name leaves _previousChar as '<', so the line break after the
            // tag is dropped. Writing '<', '/' then the name leaves '/', so that tag keeps its
            // line break.
            if (value == "SitecoreItem" && this._previousChar != '/')
            {
                this._ignoreNextLineFeed = true;
            }

            base.Write(value);
        }

        public override void Write(char value)
        {
            this._previousChar = value;

            // These spaces are the indentation of the line whose break was swallowed. For example,
            // after a suppressed WriteLine, writing four spaces then '<' produces just '<'.
            if (this._ignoreIndent && value == ' ')
            {
                return;
            }

            this._ignoreIndent = false;

            base.Write(value);
        }

        /// <summary>
        /// Writes a line terminator to the text stream.
        /// </summary>
        /// <exception cref="T:System.NotSupportedException">The stream writer is not available, such as the <see cref="T:System.IO.StreamWriter"></see> is created using the <see cref="M:System.IO.StreamWriter.#ctor(System.String)"></see>constructor or the file specified by path cannot be found.</exception>
        /// <exception cref="T:System.ObjectDisposedException">The <see cref="T:System.IO.StreamWriter"></see> or the underlying stream is closed and its resources have been released by disposing of it. If the instance was closed and its resources released by a call to <see cref="M:System.IO.StreamWriter.Close"></see>, or new input/output operations are being performed. For example, writing to a closed file.</exception>
        public override void WriteLine()
        {
            if (!this._ignoreNextLineFeed)
            {
                base.WriteLine();
                return;
            }

            // Clearing the flag makes the suppression one-shot: only the first line break after an
            // armed name is dropped, and Write(char) then skips the spaces that follow.
            this._ignoreNextLineFeed = false;
            this._ignoreIndent = true;

            // write nothing :)
        }
    }
}
