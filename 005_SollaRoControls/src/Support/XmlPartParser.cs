/*
 * Splits one line of XML text into a lazy sequence of coloured parts: symbols, element names,
 * attribute names, attribute text and GUIDs found inside attribute values. A single pass over the
 * characters is driven by a small state machine. Text collects in one buffer and is emitted as a
 * part whenever the state changes, after which the buffer is cleared. Each GUID part wraps a view
 * model that starts resolving the GUID in the background as soon as it is created, so every
 * enumeration of the result queues fresh lookups through the given resolver.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using SollaRo.Controls.FieldEditor.Contracts;
using SollaRo.Controls.FieldEditor.Models;
using XmlTextPartModel = SollaRo.Controls.FieldEditor.Models.XmlTextPartModel;
using XmlPartType = SollaRo.Controls.FieldEditor.Models.XmlTextPartModel.XmlPartType;

namespace SollaRo.Controls.Support
{
    public static class XmlPartParser
    {
        /// <summary>
        /// Characters that extend a run of symbol text once it has started; '&lt;' is not in the
        /// list, so it can only begin a run.
        /// </summary>
        static char[] _xmlSymbols = new[] { '>', '=', '/', '\'', '"' };
        /// <summary>
        /// Hexadecimal digits in both cases plus the hyphen: the only characters accepted between
        /// the braces of a GUID.
        /// </summary>
        static char[] _guidCharacters = new[] { '0', '1', '2', '3', '4', '5', '6', '7', '8', '9', 'a', 'b', 'c', 'd', 'e', 'f', 'A', 'B', 'C', 'D', 'E', 'F', '-' };

        private enum XmlParseState
        {
            Unknown,
            Name,
            AttributeName,
            AttributeValueOpen,
            AttributeValue,
            Guid,
            Symbol,
        }

        /// <summary>
        /// Nothing is parsed until the result is enumerated. For &lt;a b="c"&gt; the parts are:
        /// symbol '&lt;', name 'a', attribute ' b' with its leading space kept, symbol '="',
        /// attribute text 'c', symbol '"', and finally symbol '&gt;', emitted at the end.
        /// </summary>
        public static IEnumerable<XmlPartModel> ParseXmlIntoParts(string xmlLine, IGuidResolver guidResolver)
        {
            if (string.IsNullOrEmpty(xmlLine))
            {
                yield break;
            }

            var xmlLineCharacters = xmlLine.ToCharArray();

            var currentPos = 0;
            var accumulatedText = new StringBuilder();
            var state = XmlParseState.Unknown;
            // Records which quote opened the current value, so the other quote character counts as
            // ordinary text inside it.
            var openWithSingleQuote = false;

            while (currentPos != xmlLineCharacters.Length)
            {
                // The position moves on before the switch, so inside the cases currentPos already
                // indexes the character after the current one.
                var currentCharacter = xmlLineCharacters[currentPos++];
                switch (state)
                {
                // Whitespace and other text collect here. A letter switches to an attribute name
                // and '<' starts a symbol run; in both cases that character joins the same buffer.
                case XmlParseState.Unknown:
                    if (char.IsLetter(currentCharacter))
                    {
                        state = XmlParseState.AttributeName;
                    }
                    else if (currentCharacter == '<')
                    {
                        state = XmlParseState.Symbol;
                    }
                    accumulatedText.Append(currentCharacter);
                    break;
                case XmlParseState.Symbol:
                    // The run ends at the first non-symbol character, and the run is emitted. Only
                    // a bare '<' or '</' leads into an element name; the new character then starts
                    // the next buffer.
                    if (!_xmlSymbols.Contains(currentCharacter))
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = accumulatedText.ToString() };
                        if (accumulatedText.ToString() == "</" || accumulatedText.ToString() == "<")
                        {
                            state = XmlParseState.Name;
                        }
                        else
                        {
                            state = currentCharacter == '<' ? XmlParseState.Symbol : XmlParseState.Unknown;
                        }
                        accumulatedText.Clear();
                    }

                    accumulatedText.Append(currentCharacter);
                    break;
                case XmlParseState.Name:
                    // Letters and digits build the name. A colon splits a prefix from the local
                    // name, emitting the prefix as a name and the colon as a symbol.
                    if (char.IsLetterOrDigit(currentCharacter))
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    else if (currentCharacter == ':')
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlName, Value = accumulatedText.ToString() };
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = ":" };
                        accumulatedText.Clear();
                    }
                    else if (char.IsWhiteSpace(currentCharacter))
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlName, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        accumulatedText.Append(currentCharacter);
                        state = XmlParseState.Unknown;
                    }
                    else if (currentCharacter == '/' || currentCharacter == '>')
                    {
                        // The name ends at '/' or '>', which starts a symbol run, so '/>' stays
                        // one part.
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlName, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        accumulatedText.Append(currentCharacter);
                        state = XmlParseState.Symbol;
                    }
                    else if (currentCharacter == '-' || currentCharacter == '_' || currentCharacter == '.')
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    else
                    {
                        state = XmlParseState.Unknown;
                    }
                    break;
                case XmlParseState.AttributeName:
                    if (char.IsLetterOrDigit(currentCharacter))
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    else if (currentCharacter == ':')
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlAttribute, Value = accumulatedText.ToString() };
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = ":" };
                        accumulatedText.Clear();
                    }
                    else if (currentCharacter == '=')
                    {
                        // An attribute name ends at '='. The '=' starts the next buffer, so
                        // it is later emitted together with the opening quote.
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlAttribute, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        accumulatedText.Append(currentCharacter);
                        state = XmlParseState.AttributeValueOpen;
                    }
                    else if (currentCharacter == '<' || currentCharacter == '/' || currentCharacter == '>')
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlAttribute, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        accumulatedText.Append(currentCharacter);
                        state = XmlParseState.Symbol;
                    }
                    else
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    break;
                case XmlParseState.AttributeValueOpen:
                    // A quote after '=' is emitted as one symbol together with it, such as '="',
                    // and starts the value. Anything else emits '=' alone and returns to Unknown
                    // with that character buffered.
                    if (currentCharacter == '\"' || currentCharacter == '\'')
                    {
                        if (currentCharacter == '\"')
                        {
                            openWithSingleQuote = false;
                        }
                        else
                        {
                            openWithSingleQuote = true;
                        }
                        accumulatedText.Append(currentCharacter);
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        state = XmlParseState.AttributeValue;
                    }
                    else
                    {
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = accumulatedText.ToString() };
                        accumulatedText.Clear();
                        accumulatedText.Append(currentCharacter);
                        state = XmlParseState.Unknown;
                    }
                    break;
                case XmlParseState.AttributeValue:
                    if ((currentCharacter == '\"' && openWithSingleQuote == false)
                        || (currentCharacter == '\'' && openWithSingleQuote == true))
                    {
                        // Only the quote that opened the value closes it; the text so far and the
                        // quote are emitted as separate parts.
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlAttributeText, Value = accumulatedText.ToString() };
                        yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = currentCharacter.ToString() };
                        accumulatedText.Clear();
                        state = XmlParseState.Unknown;
                    }
                    else if (currentCharacter == '{')
                    {
                        // currentPos points just past '{', so a 36-character GUID needs its '}' at
                        // currentPos + 36 and hyphens at offsets 8, 13, 18 and 23, the 8-4-4-4-12
                        // layout. Text before the brace is emitted first so the GUID becomes a
                        // part of its own.
                        if (currentPos + 36 < xmlLineCharacters.Length
                            && xmlLineCharacters[currentPos + 36] == '}' // Check for correct ending
                            && xmlLineCharacters[currentPos + 8] == '-' // Check for correct hyphens
                            && xmlLineCharacters[currentPos + 13] == '-'
                            && xmlLineCharacters[currentPos + 18] == '-'
                            && xmlLineCharacters[currentPos + 23] == '-')
                        {
                            yield return new XmlTextPartModel { PartType = XmlPartType.XmlAttributeText, Value = accumulatedText.ToString() };
                            accumulatedText.Clear();
                            accumulatedText.Append(currentCharacter);
                            state = XmlParseState.Guid;
                        }
                        else
                        {
                            accumulatedText.Append(currentCharacter);
                        }
                    }
                    else
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    break;
                case XmlParseState.Guid:
                    // Hex digits and hyphens collect until '}', and the braced text is then parsed
                    // with Guid.TryParse. On success a GUID part is emitted and the value text
                    // continues. Any other character ends the GUID and returns to value text,
                    // keeping the buffer as text.
                    if (currentCharacter == '}')
                    {
                        accumulatedText.Append(currentCharacter);
                        Guid guid;
                        if (Guid.TryParse(accumulatedText.ToString(), out guid))
                        {
                            yield return new XmlGuidPartModel { Value = new SitecoreGuid.ViewModels.SitecoreGuidViewModel(guidResolver, guid) };
                            accumulatedText.Clear();
                            state = XmlParseState.AttributeValue;
                        }
                    }
                    else if (_guidCharacters.Contains(currentCharacter))
                    {
                        accumulatedText.Append(currentCharacter);
                    }
                    else
                    {
                        state = XmlParseState.AttributeValue;
                        currentPos--;
                    }
                    break;
                }
            }

            // Whatever remains at the end, such as a trailing '>' or an unclosed value, is emitted
            // as a symbol part.
            if (accumulatedText.Length != 0)
            {
                yield return new XmlTextPartModel { PartType = XmlPartType.XmlSymbol, Value = accumulatedText.ToString() };
            }
        }
    }
}
