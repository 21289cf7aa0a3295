/*
 * Reads line-oriented YAML-like text as a flat sequence of key/value pairs, tracking position,
 * line number and indent of the last line fetched. One line and one key/value pair can each be
 * peeked ahead, and ReadLine and ReadYmlKeyValue return the peeked value before reading further. A
 * value of "|" starts a block of lines indented deeper than its key, which ReadMultilineString
 * gathers into one string. MakeException builds errors that carry the current line for context.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace SollaRo.SitecoreCommon.Data.Parser.Parsers.YmlParserSupport
{
	internal class YmlReader
	{
		private const int INDENT_SPACES = 2;

		private string _content;
		/// <summary>
		/// Index of the next unread character; a value past the content length marks the text as
		/// exhausted.
		/// </summary>
		private int _position;
		private int _lineNumber;
		private string _currentLine;
		private string _peekedLine;
		/// <summary>
		/// Count of leading spaces and dashes on the last line fetched, which may be a peeked line.
		/// </summary>
		private int _lineIndent;
		private KeyValuePair<string, string>? _peekedKVP;

		public string CurrentLine { get { return _currentLine; } }

		public int LineNumber { get { return _lineNumber; } }

		public int LineIndent { get { return _lineIndent; } }

		public YmlReader(string content)
		{
			_content = content;
		}

		public string ReadLine(bool isMultiLine)
		{
			if (_peekedLine != null)
			{
				var retVal = _peekedLine;
				_peekedLine = null;
				return retVal;
			}

			return GetNextLine(isMultiLine);
		}

		public string PeekLine(bool isMultiLine)
		{
			if (_peekedLine != null) return _peekedLine;
			_peekedLine = GetNextLine(isMultiLine);
			return _peekedLine;
		}

		private string GetNextLine(bool isMultiLine)
		{
			string retVal;

			// Outside multi-line mode, blank lines and lines whose first non-indent character is
			// '#' are skipped; in multi-line mode every line is returned as it is.
			do
			{
				if (_position > _content.Length) return null;

				var newPosition = _content.IndexOf("\n", _position);
				if (newPosition == -1)
				{
					retVal = _content.Substring(_position);
					// Moving past the end makes the next call return null; text ending in "\n"
					// first yields one empty final line.
					_position = _content.Length + 1;
				}
				else
				{
					retVal = _content.Substring(_position, (newPosition - _position));
					_position = newPosition + 1;
				}
				if (retVal.EndsWith("\r")) retVal = retVal.Substring(0, retVal.Length - 1);
				_lineNumber++;
				_currentLine = retVal;
				_lineIndent = 0;

				// keep going until we hit a non blank valued row (any row in multiline mode) or end of text
				if (isMultiLine && retVal.Length == 0) break;
				if (!string.IsNullOrEmpty(retVal))
				{
					_lineIndent = GetLineIndent(retVal);
					if (_lineIndent < retVal.Length && retVal[_lineIndent] == '#' && !isMultiLine) continue;
					break;
				}
			} while (true);

			return retVal;
		}

		private int GetLineIndent(string line)
		{
			// Dashes count as indent, so a list line such as "  - ID: x" gives indent 4 and key
			// "ID".
			var retVal = 0;
			while (retVal < line.Length && (line[retVal] == ' ' || line[retVal] == '-')) retVal++;
			return retVal;
		}

		public Guid ReadGuid(string keyName)
		{
			Guid retVal;
			if (Guid.TryParse(ReadString(keyName), out retVal)) return retVal;
			throw MakeException(string.Format("Invalid Guid found reading '{0}'", keyName));
		}

		public string ReadString(string keyName)
		{
			var kvp = ReadYmlKeyValue();
			// End of input gives null instead of an error, which lets callers treat trailing keys
			// as optional.
			if (kvp == null) return null;
			if (kvp.Value.Key != keyName)
				throw MakeException(string.Format("Invalid key found in yml file. Expecting '{0}' found '{1}'.",
					keyName,
					kvp.Value.Key));
			return StripQuotes(kvp.Value.Value);
		}

		private static string StripQuotes(string valueString)
		{
			if (string.IsNullOrEmpty(valueString)) return null;
			if (valueString.StartsWith("\"") && valueString.EndsWith("\""))
			{
				// A quoted value loses its outer quotes and escaped quotes inside are unescaped;
				// an empty value becomes null.
				return valueString.Substring(1, valueString.Length - 2).Replace("\\\"", "\"");
			}
			return valueString;
		}

		public KeyValuePair<string, string>? PeekYmlKeyValue()
		{
			if (_peekedKVP != null) return _peekedKVP;
			_peekedKVP = ReadYmlKeyValue();
			return _peekedKVP;
		}

		public KeyValuePair<string, string>? ReadYmlKeyValue()
		{
			if (_peekedKVP != null)
			{
				var retVal = _peekedKVP;
				_peekedKVP = null;
				return retVal;
			}

			var line = ReadLine(false);
			if (line == null) return null;

			var keyValueDelem = line.IndexOf(":");
			if (keyValueDelem == -1) throw MakeException("Could not find key delemiter");

			var indent = LineIndent;
			var key = line.Substring(indent, keyValueDelem - indent);
			// The value starts two characters after the colon, skipping ": ", so "Path: /a" gives
			// key "Path" and value "/a", while "SharedFields:" gives a null value.
			if (keyValueDelem + INDENT_SPACES >= line.Length)
			{
				return new KeyValuePair<string, string>(key, null);
			}

			var valueText = line.Substring(keyValueDelem + INDENT_SPACES);
			if (valueText == "|")
			{
				// Block lines must be indented at least two more than the key.
				var value = ReadMultilineString(indent + INDENT_SPACES);
				return new KeyValuePair<string, string>(key, value);
			}

			return new KeyValuePair<string, string>(key, valueText);
		}

		private string ReadMultilineString(int indent)
		{
			var result = new StringBuilder();
			var first = true;
			var blankLines = 0;
			while (true)
			{
				// Lines are peeked, so the first line with a smaller indent stays unread for the
				// next call.
				var nextLine = PeekLine(true);
				if (nextLine == null) return result.ToString();
				// Blank lines are counted and written only when more block text follows, so
				// trailing blank lines are dropped; at indent 4, "    a", "", "    b", "  Next: x"
				// yields a, a blank line and b, and leaves "  Next: x" peeked.
				if (nextLine.Length == 0)
				{
					ReadLine(true);
					blankLines++;
					continue;
				}
				if (LineIndent < indent) return result.ToString();
				for (; blankLines > 0; blankLines--) result.AppendLine();
				if (!first) result.AppendLine();
				first = false;
				result.Append(ReadLine(true).Substring(indent));
			}
		}

		public Exception MakeException(string message)
		{
			// Returns the exception instead of throwing it, so callers write throw
			// MakeException(...).
			return new ApplicationException(string.Format("Error: {0}\nline {1}: {2}", message, LineNumber, CurrentLine));
		}
	}
}
