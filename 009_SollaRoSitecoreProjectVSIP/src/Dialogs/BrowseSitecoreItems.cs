/*
 * Shows the direct children of one Sitecore path, fetched from a web service, in an owner-drawn
 * multi-select list and lets the user pick which ones to take. On load the bold font is created
 * first, then ReloadSitecoreItemList fills the list and measures the widest name so DrawItem can
 * line up a template column. Each entry also records whether an item with the same caption already
 * exists under the target project node. Such entries are drawn faded and are dropped from the
 * selection after every mouse click, and Ok is enabled only while something is selected. After the
 * dialog closes, the caller reads SelectedSitecoreItems; Cancel clears the selection first, so
 * that list is then empty.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    /// <summary>
    /// Information message dialog used by the Sitecore Item node to list sitecore items to create items for
    /// </summary>
    public partial class BrowseSitecoreItems : Form
    {
        /// <summary>
        /// List entry pairing a child item returned by the service with whether a same-named item
        /// is already in the project; DrawItem and MouseClick both act on ExistsInProject.
        /// </summary>
        class ItemsFoundInSitecore
        {
            public SitecoreConnector.ChildItem Item;
            public bool ExistsInProject;
        }

        string _sitecoreBrowsePath;
        string _sitecoreAccessGuid;
        SitecoreProjectNode _project;
        SitecoreItemNode _node;
        System.Drawing.Font _boldFont;
        /// <summary>
        /// X position where the "(template)" text starts in every row: the widest measured bold
        /// name plus padding, recomputed on each reload.
        /// </summary>
        int _largestItemNameWidth;
        /// <summary>
        /// Limits writing of drawing exceptions to the output window to one per load, since
        /// DrawItem runs for every visible row on every repaint.
        /// </summary>
        bool _exceptionWritten;

        #region props

        /// <summary>
        /// Built fresh on each read from the list's current selection, in list order; it is empty
        /// when nothing is selected or after Cancel.
        /// </summary>
        internal List<SitecoreConnector.ChildItem> SelectedSitecoreItems
        {
            get
            {
                List<SitecoreConnector.ChildItem> list = new List<SitecoreConnector.ChildItem>();
                foreach (ItemsFoundInSitecore item in SitecoreItems.SelectedItems)
                {
                    list.Add(item.Item);
                }
                return list;
            }
        }

        #endregion

        public BrowseSitecoreItems(SitecoreProjectNode project, SitecoreItemNode node, string sitecoreBrowsePath, string sitecoreAccessGuid)
        {
            InitializeComponent();
            _sitecoreBrowsePath = sitecoreBrowsePath;
            _sitecoreAccessGuid = sitecoreAccessGuid;
            _project = project;
            _node = node;
        }

        private void BrowseSitecoreItems_Load(object sender, EventArgs e)
        {
            try
            {
                this.SitecoreBrowsePath.Text = _sitecoreBrowsePath;
                this.Disposed += new EventHandler(BrowseSitecoreItems_Disposed);

                // The bold font must exist before ReloadSitecoreItemList, which measures names
                // with it, and before any DrawItem call; the Disposed handler hooked just above
                // releases it.
                _boldFont = new System.Drawing.Font(this.SitecoreItems.Font, System.Drawing.FontStyle.Bold);

                ReloadSitecoreItemList();
            }
            catch (Utils.AbortConnectionException)
            {
                // don't show the user a message, we've already shown one, they clicked cancel
            }
            catch (Exception ex)
            {
                // Access denial is recognised only by text in the exception message and gets the
                // dedicated access-key message; any other failure shows the message, type name and
                // stack trace, and both paths close the dialog.
                if (ex.Message.Contains("AccessDeniedException"))
                {
                    Utils.Support.ShowInvalidSitecoreAccessGuid(_project);
                }
                else
                {
                    Utils.Support.ShowMessage(String.Format("Error {0}({1}) getting sitecore items.\n{2}", ex.Message, ex.GetType().Name, ex.StackTrace), MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                Close();
            }
        }

        private void BrowseSitecoreItems_Disposed(object sender, EventArgs e)
        {
            if (_boldFont != null)
            {
                _boldFont.Dispose();
            }
        }

        /// <summary>
        /// Refills the list from a single GetChildren call for the browse path, resetting the
        /// exception flag and the column width so both reflect only this load.
        /// </summary>
        private void ReloadSitecoreItemList()
        {
            _exceptionWritten = false;
            SitecoreItems.Items.Clear();
            _largestItemNameWidth = 0;

            // get the items from the web-service
            var webClient = Utils.Support.GetTdsServiceSoapClient(_project);
            SitecoreConnector.ChildItem[] children = webClient.GetChildren(_project.SitecoreDatabase, _sitecoreAccessGuid, _sitecoreBrowsePath);
            // A Graphics created on the list's own window handle measures with the same device the
            // rows are painted on; the using block releases it once all names are measured.
            using (var graphics = System.Drawing.Graphics.FromHwnd(this.SitecoreItems.Handle))
            {
                foreach (var child in children)
                {
                    var item = new ItemsFoundInSitecore();
                    item.Item = child;
                    SitecoreItems.Items.Add(item);

                    // measure the longest item name
                    var nameXPos = 1 + (int)graphics.MeasureString(child.Name, _boldFont).Width + 21;
                    // The candidate adds 1 pixel before and 21 after the measured bold name; for
                    // names measuring 80 and 120 pixels the candidates are 102 and 142, so every
                    // row's template text starts at 142.
                    if (nameXPos > _largestItemNameWidth)
                    {
                        _largestItemNameWidth = nameXPos;
                    }

                    // check existence within the project not from the web service
                    if (_node == null)
                    {
                        // With no node the name is matched against the project root's children,
                        // otherwise against the given node's children; matching is by caption
                        // only.
                        var localItem = Utils.Support.FindChildByCaption(_project, child.Name);
                        if (localItem != null)
                        {
                            item.ExistsInProject = true;
                        }
                    }
                    else
                    {
                        var localItem = Utils.Support.FindChildByCaption(_node, child.Name);
                        if (localItem != null)
                        {
                            item.ExistsInProject = true;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Paints one row: a 16x16 icon at the left edge, the bold name from x = 18, then
        /// "(TemplateName)" at _largestItemNameWidth; items already in the project get faded text
        /// and a faded icon.
        /// </summary>
        private void SitecoreItems_DrawItem(object sender, DrawItemEventArgs e)
        {
            // Index is -1 when the list has no items; then only the background and the focus
            // rectangle are drawn.
            if (e.Index != -1)
            {
                try
                {
                    ItemsFoundInSitecore record = SitecoreItems.Items[e.Index] as ItemsFoundInSitecore;

                    System.Drawing.Color foreColor;
                    // Items already in the project are filled with the plain list background
                    // instead of DrawBackground, so they never show the selection highlight, and
                    // their text colour gets alpha 128, about half opacity.
                    if (record != null && record.ExistsInProject)
                    {
                        foreColor = System.Drawing.Color.FromArgb(128, SitecoreItems.ForeColor);
                        using (System.Drawing.SolidBrush backgroundBrush = new System.Drawing.SolidBrush(SitecoreItems.BackColor))
                        {
                            e.Graphics.FillRectangle(backgroundBrush, e.Bounds);
                        }
                    }
                    else
                    {
                        e.DrawBackground();
                        foreColor = e.ForeColor;
                    }

                    using (System.Drawing.SolidBrush foreBrush = new System.Drawing.SolidBrush(foreColor))
                    {
                        if (record == null)
                        {
                            e.Graphics.DrawString("Invalid Item", e.Font, foreBrush, e.Bounds, System.Drawing.StringFormat.GenericDefault);
                        }
                        else
                        {
                            System.Drawing.Rectangle rectangle = e.Bounds;
                            rectangle.Width = 16;
                            rectangle.Height = 16;
                            rectangle.Y += 1;
                            // The icon bitmap is fetched from the icon cache on every paint and
                            // disposed right after it is drawn.
                            using (System.Drawing.Bitmap icon = Utils.SitecoreIconCache.GetIcon(_project, null, _project.SitecoreWebUrl, record.Item.Icon))
                            {
                                e.Graphics.DrawImage(icon, rectangle);
                            }

                            // Covering the icon with the list background at alpha 128 fades it to
                            // match the faded text.
                            if (record.ExistsInProject)
                            {
                                using (System.Drawing.Brush backgroundBrush = new System.Drawing.SolidBrush(System.Drawing.Color.FromArgb(128, SitecoreItems.BackColor)))
                                {
                                    e.Graphics.FillRectangle(backgroundBrush, rectangle);
                                }
                            }

                            // draw the name bold
                            {
                                System.Drawing.Rectangle boundsRectangle = e.Bounds;
                                boundsRectangle.X = 18;
                                // The name box runs from 18 to 20 plus the name width, so with a
                                // 120-pixel name it ends at 140, short of the template text at 142
                                // or beyond.
                                boundsRectangle.Width = (int)e.Graphics.MeasureString(record.Item.Name, this._boldFont).Width + 2;
                                e.Graphics.DrawString(record.Item.Name, this._boldFont, foreBrush, boundsRectangle, System.Drawing.StringFormat.GenericDefault);
                            }
                            // draw the template in plain text
                            {
                                System.Drawing.Rectangle boundsRectangle = e.Bounds;
                                boundsRectangle.X = _largestItemNameWidth;
                                e.Graphics.DrawString(string.Format("({0})", record.Item.TemplateName), e.Font, foreBrush, boundsRectangle, System.Drawing.StringFormat.GenericDefault);
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A row that fails to draw shows the exception message in red instead; only
                    // the first failure since the last reload is written to the output window.
                    e.DrawBackground();
                    e.Graphics.DrawString(ex.Message, e.Font, System.Drawing.Brushes.Red, e.Bounds, System.Drawing.StringFormat.GenericDefault);
                    if (!_exceptionWritten)
                    {
                        Utils.Support.WriteExceptionToOutputWindow(ex);
                        _exceptionWritten = true;
                    }
                }
            }
            else
            {
                e.DrawBackground();
            }
            e.DrawFocusRectangle();
        }

        /// <summary>
        /// Ok starts disabled in the designer and is enabled only while at least one row is
        /// selected.
        /// </summary>
        private void SitecoreItems_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (SitecoreItems.SelectedIndices.Count > 0)
            {
                this.Ok.Enabled = true;
            }
            else
            {
                this.Ok.Enabled = false;
            }
        }

        /// <summary>
        /// Closing keeps the current selection, which the caller reads back through
        /// SelectedSitecoreItems; Enter also lands here while Ok is enabled, because Ok is the
        /// AcceptButton.
        /// </summary>
        private void Ok_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void Cancel_Click(object sender, EventArgs e)
        {
            SitecoreItems.SelectedItems.Clear(); // clear the list of selected items incase the user has already selected items
            Close();
        }

        /// <summary>
        /// Runs after a click has changed the selection and removes any selected rows already in
        /// the project, so they can be seen but never returned. The rows are collected first
        /// because SelectedItems can't be changed while it is being enumerated.
        /// </summary>
        private void SitecoreItems_MouseClick(object sender, MouseEventArgs e)
        {
            List<ItemsFoundInSitecore> toBeRemoved = new List<ItemsFoundInSitecore>();
            foreach (ItemsFoundInSitecore item in SitecoreItems.SelectedItems)
            {
                if (item.ExistsInProject)
                {
                    toBeRemoved.Add(item);
                }
            }
            foreach (ItemsFoundInSitecore item in toBeRemoved)
            {
                SitecoreItems.SelectedItems.Remove(item);
            }
        }
    }
}
