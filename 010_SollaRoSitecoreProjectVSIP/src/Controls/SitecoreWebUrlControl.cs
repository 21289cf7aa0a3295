using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public partial class SitecoreWebUrlControl : UserControl
    {
        public SitecoreWebUrlControl()
        {
            InitializeComponent();
            SitecoreWebUrl.CueText = Resources.SetYourWebRootUrl;
            // Subscribed in the constructor, before any UrlLeave subscriber can be added, so the
            // text is cleaned before their handlers run.
            SitecoreWebUrl.Leave += SitecoreWebUrl_Leave;
        }

        public event EventHandler UrlLeave
        {
            add
            {
                this.SitecoreWebUrl.Leave += value;
            }

            remove
            {
                this.SitecoreWebUrl.Leave -= value;
            }
        }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always)]
        public new event EventHandler TextChanged
        {
            add
            {
                this.SitecoreWebUrl.TextChanged += value;
            }

            remove
            {
                this.SitecoreWebUrl.TextChanged -= value;
            }
        }

        public UrlTest UrlTestApplication { get; set; }

        [Browsable(true), EditorBrowsable(EditorBrowsableState.Always), Bindable(true), DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
        public override string Text
        {
            get
            {
                // Reading Text cleans the value on the fly, so it can differ from what is shown
                // until the box loses focus.
                return CleanSitecoreWebUrl(SitecoreWebUrl.Text);
            }

            set
            {
                SitecoreWebUrl.Text = value;
            }
        }

        public bool ReadOnly
        {
            get
            {
                return SitecoreWebUrl.ReadOnly;
            }
            set
            {
                SitecoreWebUrl.ReadOnly = value;
            }
        }

        #region Methods

        #region UI Helpers

        private void SitecoreWebUrl_Leave(object sender, EventArgs e)
        {
            SitecoreWebUrl.Text = CleanSitecoreWebUrl(SitecoreWebUrl.Text);
        }

        public static string CleanSitecoreWebUrl(string url)
        {
            if (!string.IsNullOrEmpty(url))
            {
                url = url.Replace('\\', '/');

                if ((!url.StartsWith("http://", StringComparison.OrdinalIgnoreCase)) & (!url.StartsWith("https://", StringComparison.OrdinalIgnoreCase)))
                {
                    url = "http://" + url;
                }
            }

            return url;
        }

        #endregion

        #endregion

        #region Event handlers

        private void cueTextBox1_TextChanged(object sender, EventArgs e)
        {
            this.OnTextChanged(e);
        }

        #endregion

        public enum UrlTest
        {
            VisualStudioBrowser,
            ExternalBrowser
        }
    }
}
