namespace SollaRo.SitecoreCommon.IO
{
    using System;
    using System.Collections.Generic;
    using System.IO;

    /// <summary>
    /// Writes serialized items in the yml layout read back by the yml item parser.
    /// </summary>
    public class YmlWriter
    {
        private const int INDENT_SPACES = 2;

        private readonly TextWriter _writer;
        private readonly Stack<KeyValuePair<int, int>> _levels = new Stack<KeyValuePair<int, int>>();

        // column of the list markers of the current level, and of the keys written in it
        private int _listColumn;
        private int _keyColumn;

        public YmlWriter(TextWriter writer)
        {
            this._writer = writer;
        }

        /// <summary>
        /// Starts a nested level: the list items that follow start at the current key column
        /// </summary>
        public void Indent()
        {
            this._levels.Push(new KeyValuePair<int, int>(this._listColumn, this._keyColumn));
            this._listColumn = this._keyColumn;
        }

        /// <summary>
        /// Returns to the level before the last Indent
        /// </summary>
        public void Outdent()
        {
            var level = this._levels.Pop();
            this._listColumn = level.Key;
            this._keyColumn = level.Value;
        }

        /// <summary>
        /// Starts a list item ("- key: value"); the keys that follow belong to it
        /// </summary>
        public void BeginYmlList(string key, string value)
        {
            this._keyColumn = this._listColumn + INDENT_SPACES;
            this.WriteLine(this._listColumn, "- " + key + ":", value);
        }

        public void WriteKey(string key)
        {
            this._writer.Write(new string(' ', this._keyColumn));
            this._writer.WriteLine(key + ":");
        }

        public void WriteKeyValue(string key, string value)
        {
            this.WriteLine(this._keyColumn, key + ":", value);
        }

        private void WriteLine(int column, string key, string value)
        {
            this._writer.Write(new string(' ', column));
            this._writer.Write(key);
            if (string.IsNullOrEmpty(value))
            {
                this._writer.WriteLine();
                return;
            }

            if (value.IndexOf('\n') < 0 && value.IndexOf('\r') < 0)
            {
                this._writer.Write(' ');
                this._writer.WriteLine(NeedsQuotes(value) ? "\"" + value.Replace("\"", "\\\"") + "\"" : value);
                return;
            }

            // multi-line value: a block indented past the key; blank lines keep the indent so they are not skipped
            this._writer.WriteLine(" |");
            var indent = new string(' ', this._keyColumn + INDENT_SPACES);
            foreach (var line in value.Replace("\r\n", "\n").Split('\n'))
            {
                this._writer.Write(indent);
                this._writer.WriteLine(line);
            }
        }

        private static bool NeedsQuotes(string value)
        {
            return value == "|" || value.Trim() != value || (value.StartsWith("\"") && value.EndsWith("\""));
        }
    }
}
