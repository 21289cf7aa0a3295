/*
 * Lets the user build a list of strings by typing text and pressing Add, and remove the selected
 * entry. Strings reads or replaces the whole list. Add, Remove and Clear raise Changed through
 * OnChanged so a host can read Strings again, but setting Strings does not raise it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
    public partial class EditableStringList : UserControl
    {
        public delegate void StringListChangedEventHandler(object sender, EventArgs e);

        public event StringListChangedEventHandler Changed;

        public void Clear()
        {
            StringList.Items.Clear();
            StringName.Text = "";
            OnChanged();
        }

        public IEnumerable<string> Strings
        {
            get
            {
                foreach (string item in StringList.Items)
                    yield return item;
            }
            set
            {
                // Replaces the contents without raising Changed; a null value throws when the
                // foreach reads it.
                StringList.Items.Clear();
                foreach (string s in value)
                    StringList.Items.Add(s);
            }
        }

        public EditableStringList()
        {
            InitializeComponent();
        }

        private void StringName_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrEmpty(StringName.Text))
            {
                // Add stays disabled while the text box is empty, which keeps empty entries out of
                // the list.
                AddString.Enabled = false;
            }
            else
            {
                AddString.Enabled = true;
            }
        }

        private void AddString_Click(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(StringName.Text))
            {
                StringList.Items.Add(StringName.Text);
                StringList.SelectedItem = StringName.Text;
                StringName.Text = "";
                RemoveString.Enabled = true;

                OnChanged();
            }
        }

        private void RemoveString_Click(object sender, EventArgs e)
        {
            if (StringList.SelectedItem != null)
            {
                // The removed text goes back into the text box so it can be edited and added
                // again.
                StringName.Text = StringList.SelectedItem as string;
                StringList.Items.Remove(StringList.SelectedItem);
            }
            // Remove is disabled after every click and is enabled again by the next selection
            // change.
            RemoveString.Enabled = false;
            OnChanged();
        }

        private void StringList_SelectedIndexChanged(object sender, EventArgs e)
        {
            RemoveString.Enabled = true;
        }

        void OnChanged()
        {
            // Copying to a local keeps the null check and the call on the same delegate.
            StringListChangedEventHandler handler = Changed;
            if (handler != null)
            {
                handler(this, new EventArgs());
            }
        }
    }
}
