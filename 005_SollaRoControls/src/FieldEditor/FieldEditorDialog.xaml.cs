/*
 * Dialog window code-behind. In the designer the constructor supplies a sample text-editing view
 * model as DataContext; at run time it leaves DataContext unset.
 */
using System.Windows;
using System.ComponentModel;
using SollaRo.Controls.FieldEditor.ViewModels;

namespace SollaRo.Controls.FieldEditor
{
    /// <summary>
    /// Interaction logic for FieldEditorDialog.xaml
    /// </summary>
    public partial class FieldEditorDialog : Window
    {
        // Constructor
        public FieldEditorDialog()
        {
            InitializeComponent();

            if (DesignerProperties.GetIsInDesignMode(new DependencyObject()))
            {
                DataContext = new TextFieldEditorDialogViewModel();
            }
        }
    }
}
