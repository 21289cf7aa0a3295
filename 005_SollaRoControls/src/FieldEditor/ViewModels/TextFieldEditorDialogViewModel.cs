/*
 * Builds the editing state for a single text field shown side by side. The runtime constructor
 * stores the left and right content and then calls PopulateFieldLines, which wraps them in one
 * text line added to FieldLines. That order matters, because the line model copies the content and
 * read-only flags at that moment. UpdateModelContent later copies the edited text from that first
 * line back into LeftContent and RightContent.
 */
using System.ComponentModel;
using System.Linq;
using System.Windows;
using SollaRo.Controls.FieldEditor.Models;


namespace SollaRo.Controls.FieldEditor.ViewModels
{
    public class TextFieldEditorDialogViewModel : FieldEditorDialogViewModel
    {
        public TextFieldEditorDialogViewModel()
        {
            // Sample content is loaded only in the designer; at runtime this constructor adds no
            // line itself.
            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                LeftContent = "Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content Left Test Content ";
                RightContent = "Right Test Content Right Test Content Right Test Content Right Test Content Right Test Content\nRight Test Content Right Test Content Right Test Content Right Test Content Right Test Content\nRight Test Content Right Test Content Right Test Content Right Test Content";
                PopulateFieldLines();
            }
        }

        public TextFieldEditorDialogViewModel(string leftContent, string rightContent)
        {
            AllowMouseHighlight = false;
            LeftContent = leftContent;
            RightContent = rightContent;
            PopulateFieldLines();
        }

        protected override void UpdateModelContent()
        {
            // If the first line is not a text line, the cast gives null and both contents stay as
            // they were.
            var line = FieldLines.First() as TextFieldLineViewModel;
            if (line != null)
            {
                LeftContent = line.Model.LeftText;
                RightContent = line.Model.RightText;
            }
        }

        private void PopulateFieldLines()
        {
            // LeftReadOnly and RightReadOnly are read now, so changing them afterwards does not
            // reach this line.
            FieldLines.Add(new TextFieldLineViewModel
                {
                    Model = new TextFieldLineModel
                        {
                            LeftText = LeftContent,
                            RightText = RightContent,
                            LeftReadOnly = LeftReadOnly,
                            RightReadOnly = RightReadOnly
                        }
                }
                );
        }
    }
}
