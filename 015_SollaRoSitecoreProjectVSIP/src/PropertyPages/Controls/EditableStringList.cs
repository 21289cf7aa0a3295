/*
 * Provides a text box, an Add button, a Remove button and a list box that together edit a list of
 * strings. Typing enables Add, and Add moves the text into the list and selects it. Selecting an
 * entry enables Remove, which puts the entry back into the text box and drops it from the list.
 * Add, Remove and Clear raise Changed through OnChanged, while assigning Strings replaces the
 * items without raising it.
 */
#region

using System;
using System.Collections.Generic;
using System.Windows.Forms;
using SollaRo.SitecoreProject.VSIP.Controls;

#endregion

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    /// <summary>
    /// Class EditableStringList.
    /// Implements the <see cref="UserControl" />
    /// </summary>
    /// <seealso cref="UserControl" />
    public partial class EditableStringList : UserControl
    {
        #region Public Events

        /// <summary>
        /// Occurs when [changed].
        /// </summary>
        public event StringListChangedEventHandler Changed;

        #endregion Public Events

        #region Public Properties

        /// <summary>
        /// Gets or sets the strings.
        /// </summary>
        public IEnumerable<string> Strings
        {
            // The getter uses yield, so it reads the list box items only when enumerated, and it
            // sees edits made after the property was read.
            get
            {
                foreach (string s in this.StringList.Items)
                {
                    yield return s;
                }
            }
            set
            {
                // Items that were present before are dropped rather than merged with the new
                // values.
                this.StringList.Items.Clear();
                foreach (string s in value)
                {
                    this.StringList.Items.Add(s);
                }
            }
        }

        #endregion Public Properties

        #region Public Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EditableStringList"/> class.
        /// </summary>
        public EditableStringList()
        {
            this.InitializeComponent();
        }

        #endregion Public Constructors

        #region Public Methods

        /// <summary>
        /// Clears this instance.
        /// </summary>
        public void Clear()
        {
            this.StringList.Items.Clear();
            // Emptying the text fires StringName_TextChanged, which disables Add again.
            this.StringName.Text = "";
            OnChanged();
        }

        #endregion Public Methods

        #region Private Methods

        /// <summary>
        /// Handles the TextChanged event of the StringName control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void StringName_TextChanged(object sender, EventArgs e)
        {
            // Add is enabled only while the text box holds at least one character, so Add_Click
            // never sees empty input from the button.
            if (string.IsNullOrEmpty(this.StringName.Text))
            {
                this.AddString.Enabled = false;
            }
            else
            {
                this.AddString.Enabled = true;
            }
        }

        /// <summary>
        /// Handles the Click event of the AddString control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void AddString_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(this.StringName.Text))
            {
                // Duplicates are allowed, since nothing checks whether the text is already in the
                // list.
                this.StringList.Items.Add(this.StringName.Text);
                // The selection is made before the text box is cleared, because the text is what
                // identifies the item. With duplicates, the first equal item is the one selected.
                this.StringList.SelectedItem = this.StringName.Text;
                // Clearing the text fires TextChanged, which turns Add off until the user types
                // again.
                this.StringName.Text = "";
                this.RemoveString.Enabled = true;
                this.OnChanged();
            }
        }

        /// <summary>
        /// Handles the Click event of the RemoveString control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void RemoveString_Click(object sender, EventArgs e)
        {
            if (this.StringList.SelectedItem != null)
            {
                // The text is copied before the removal because removing the item clears the
                // selection.
                this.StringName.Text = this.StringList.SelectedItem as string;
                this.StringList.Items.Remove(this.StringList.SelectedItem);
            }
            // Changed is raised here even when no entry was selected.
            this.RemoveString.Enabled = false;
            OnChanged();
        }

        /// <summary>
        /// Handles the SelectedIndexChanged event of the StringList control.
        /// </summary>
        /// <param name="sender">The source of the event.</param>
        /// <param name="e">The <see cref="EventArgs"/> instance containing the event data.</param>
        private void StringList_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Any selection change enables Remove, which includes a change to no selection.
            // Remove_Click tolerates that case through its null check.
            this.RemoveString.Enabled = true;
        }

        private void OnChanged()
        {
            // The delegate is read once into a local, so a handler that unsubscribes between the
            // test and the call cannot cause a null invocation.
            var changed = this.Changed;
            changed?.Invoke(this, new EventArgs());
        }
        #endregion Private Methods

        #region Nested type: StringListChangedEventHandler

        /// <summary>
        /// Delegate StringListChangedEventHandler
        /// </summary>
        public delegate void StringListChangedEventHandler(object sender, EventArgs e);

        #endregion Nested type: StringListChangedEventHandler
    }
}
