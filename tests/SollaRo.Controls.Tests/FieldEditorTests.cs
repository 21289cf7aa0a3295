using System.Collections.Generic;
using System.Linq;
using SollaRo.Controls.FieldEditor.Models;
using SollaRo.Controls.FieldEditor.ViewModels;
using SollaRo.Controls.Support;
using Xunit;

namespace SollaRo.Controls.Tests
{
    // The dialog view models and SitecoreGuidViewModel ask WPF's DesignerProperties in their
    // constructors, and PresentationFramework does not load under Mono: the lines they hold are
    // edited here directly.
    public class FieldEditorTests
    {
        [Fact]
        public void TextLineCopiesOneSideOverTheOther()
        {
            var line = new TextFieldLineViewModel { Model = new TextFieldLineModel { LeftText = "Source text", RightText = "Merged text" } };

            line.MoveContentToRightCommand.Execute(null);
            Assert.Equal("Source text", line.Model.RightText);

            line.Model.RightText = "Edited text";
            line.MoveContentToLeftCommand.Execute(null);
            Assert.Equal("Edited text", line.Model.LeftText);
        }

        [Fact]
        public void ReadOnlySideCannotBeCopiedInto()
        {
            var line = new TextFieldLineViewModel { Model = new TextFieldLineModel { LeftText = "a", RightText = "b", LeftReadOnly = true } };

            Assert.False(line.MoveContentToLeftCommand.CanExecute(null));
            Assert.True(line.MoveContentToRightCommand.CanExecute(null));
        }

        static XmlFieldLineViewModel XmlLine(XmlFieldLineViewModel parent, string left, string right)
        {
            var line = new XmlFieldLineViewModel(null) { Parent = parent, Model = new XmlFieldLineModel { LeftText = left, RightText = right, CanMove = true } };
            if (parent != null)
                parent.Children.Add(line);
            return line;
        }

        [Fact]
        public void XmlElementLineCopiesItsChildLinesAndDropsLinesMissingOnTheSource()
        {
            var element = XmlLine(null, "<r", "<r");
            var attribute = XmlLine(element, " ph=\"main\"", " ph=\"content\"");
            var onlyLeft = XmlLine(element, " ds=\"home\"", null);
            var end = XmlLine(element, "/>", "/>");
            var deleted = new List<XmlFieldLineViewModel>();
            onlyLeft.DeleteItemLink += (s, e) => deleted.Add((XmlFieldLineViewModel)s);

            element.MoveContentToLeftCommand.Execute(null);

            Assert.Equal(" ph=\"content\"", attribute.Model.LeftText);
            Assert.True(attribute.Model.IsSame);
            Assert.Equal(new[] { onlyLeft }, deleted);
            Assert.False(end.Model.CanMove);
            Assert.Equal(new[] { " ph", "=\"", "content", "\"" }, attribute.LeftParsedXmlLine.Cast<XmlTextPartModel>().Select(p => p.Value));
        }

        [Fact]
        public void XmlLineIsSplitIntoTypedParts()
        {
            var parts = XmlPartParser.ParseXmlIntoParts("<a b=\"c\">", null).Cast<XmlTextPartModel>().ToList();

            Assert.Equal(new[] { "<", "a", " b", "=\"", "c", "\"", ">" }, parts.Select(p => p.Value));
            Assert.Equal(new[] { XmlTextPartModel.XmlPartType.XmlSymbol, XmlTextPartModel.XmlPartType.XmlName, XmlTextPartModel.XmlPartType.XmlAttribute,
                XmlTextPartModel.XmlPartType.XmlSymbol, XmlTextPartModel.XmlPartType.XmlAttributeText, XmlTextPartModel.XmlPartType.XmlSymbol,
                XmlTextPartModel.XmlPartType.XmlSymbol }, parts.Select(p => p.PartType).ToArray());
        }

        [Theory]
        [InlineData("<my-list>", new[] { "<", "my-list", ">" })]
        [InlineData(" q=\"a{b}\"", new[] { " q", "=\"", "a{b}", "\"" })]
        [InlineData("Hello world", new[] { "Hello world" })]
        public void XmlLinePartsKeepEveryCharacter(string line, string[] expected)
        {
            var parts = XmlPartParser.ParseXmlIntoParts(line, null).Cast<XmlTextPartModel>();

            Assert.Equal(expected, parts.Select(p => p.Value));
        }
    }
}
