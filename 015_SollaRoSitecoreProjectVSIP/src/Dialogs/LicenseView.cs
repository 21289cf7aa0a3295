/*
 * Shows the stored license in a fixed tool window and lets the user type a new owner name and key.
 * InitialiseControl must be called with the package before the user edits the boxes, because
 * LicenseTextChanged and btnUpdate_Click read _package. Each edit enables Update only while the
 * typed pair differs from the stored license. Update trims the input, validates it against the
 * product name string, replaces the stored license through SyreVanLicenseProvider, assigns it to
 * the package and then runs TDSLicenseSupport.ValidateTDSLicense. Ctrl+Shift+M stores the typed
 * pair and opens ManualLicenseActivation.
 */
#region

using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Reflection;
using System.Security;
using System.Windows.Forms;
using SyreVan.Library.LicenseManager;
using SollaRo.SitecoreProject.VSIP.Licensing;
using SollaRo.SitecoreProject.VSIP.Utils;
using Hedgehog.LicensingV3.Client;

#endregion

namespace SollaRo.SitecoreProject.VSIP.Dialogs
{
    public class LicenseView : Form
    {
        #region Properties

        #region FormsCode

        /// <summary>
        /// Assigned by InitialiseControl and read by both handlers; btnUpdate_Click also writes the
        /// new license back into it.
        /// </summary>
        private SitecoreProjectPackage _package;

        #endregion

        private IContainer components;
        private Button btnUpdate;
        private TextBox txtProductLicensedTo;
        private Label lblProductLicensedTo;
        private TextBox txtLicenseNumber;
        private Label lblExpiryIntro;
        private Label lblLicenseNumber;
        private Button btnClose;
        private Label label2;
        private PictureBox HedgehogLogo;
        private Label versionNumber;

        #endregion

        #region Constructors

        #region FormsCode

        /// <summary>
        /// Layout comes from InitializeComponent, and the constructor then replaces its texts with
        /// resource strings. The expiry label stays hidden and Update stays disabled until
        /// InitialiseControl or an edit changes them.
        /// </summary>
        public LicenseView()
        {
            InitializeComponent();

            Text = Resources.LicenseViewer;
            HedgehogLogo.Image = ProjectImages.HHLogoSmall;
            // The picture box takes the image's own pixel size, replacing the 200x66 set in the
            // layout.
            HedgehogLogo.Width = HedgehogLogo.Image.Width;
            HedgehogLogo.Height = HedgehogLogo.Image.Height;

            lblLicenseNumber.Text = Resources.LicenseViewCurrentLicenseNumber;
            lblProductLicensedTo.Text = Resources.LicenseViewCurrentLicenseName;
            lblExpiryIntro.Text = Resources.LicenseViewTrialLicense;
            lblExpiryIntro.Visible = false;

            btnUpdate.Enabled = false;
        }

        #endregion

        #endregion

        #region Methods

        #region PublicMethods

        #endregion

        #region PrivateMethods

        #region FormsCode

        /// <summary>
        /// With a license present, the trial label is shown only for trial licenses and carries
        /// TrialExpires as a long date. Filling the boxes fires LicenseTextChanged, which finds
        /// them equal to the stored values and leaves Update disabled. A null package or license
        /// shows the invalid-license text in red instead.
        /// </summary>
        public void InitialiseControl(SitecoreProjectPackage package)
        {
            _package = package;

            if (_package != null && _package.License != null)
            {
                lblExpiryIntro.Visible = _package.License.Trial;
                lblExpiryIntro.Text = string.Format(Resources.LicenseViewTrialLicense,
                    _package.License.TrialExpires.ToLongDateString());
                txtLicenseNumber.Text = _package.License.LicenseKey;
                txtProductLicensedTo.Text = _package.License.ProductOwner;
            }
            else
            {
                lblExpiryIntro.Text = Resources.LicenseViewInvalid;
                lblExpiryIntro.ForeColor = Color.Red;
                lblExpiryIntro.Visible = true;
            }
            // The version shown is the file version of the assembly that contains this form.
            Assembly executingAssembly = Assembly.GetExecutingAssembly();
            FileVersionInfo version = FileVersionInfo.GetVersionInfo(executingAssembly.Location);
            versionNumber.Text = string.Format("Version: {0}", version.FileVersion);
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void btnUpdate_Click(object sender, EventArgs e)
        {
            // Writing the trimmed text back fires LicenseTextChanged again; the trimmed values are
            // the ones validated and stored.
            txtProductLicensedTo.Text = txtProductLicensedTo.Text.Trim();
            txtLicenseNumber.Text = txtLicenseNumber.Text.Trim();

            SyreVanLicense license = new SyreVanLicense(txtProductLicensedTo.Text, txtLicenseNumber.Text);
            try
            {
                // On failure nothing is stored, and the early return skips the final disable, so
                // Update stays enabled for another try.
                if (!Validator.IsValid(license, "Sitecore Visual Studio Integration 2.0"))
                {
                    MessageBox.Show(this, "Invalid License Key", Resources.SollaRoTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                    return;
                }

                // Any license stored under the product name is removed first, then the trimmed
                // pair is added under the same name.
                SyreVanLicenseProvider.RemoveLicense("Sitecore Visual Studio Integration 2.0");
                SyreVanLicenseProvider.AddLicense(txtProductLicensedTo.Text, txtLicenseNumber.Text,
                    "Sitecore Visual Studio Integration 2.0");
                // The package gets the new license before ValidateTDSLicense so that check sees
                // it. If the check fails, the license stays stored and assigned, the label is not
                // refreshed and Update stays enabled.
                _package.License = license;

                if (!TDSLicenseSupport.ValidateTDSLicense(_package, _package))
                {
                    return;
                }

                lblExpiryIntro.Visible = license.Trial;
                lblExpiryIntro.Text = string.Format(Resources.LicenseViewTrialLicense,
                    _package.License.TrialExpires.ToLongDateString());
                // Resets the colour in case InitialiseControl turned the label red for a missing
                // license.
                lblExpiryIntro.ForeColor = Color.Black;

                MessageBox.Show(this, Resources.LicenseInstalled, Resources.SollaRoTitle,
                    MessageBoxButtons.OK, MessageBoxIcon.Information);
            }
            catch (HedgehogLicenseException licenseException)
            {
                // A SecurityException wrapped in the licensing exception is shown through the
                // security resource text with the inner message inserted; any other licensing
                // exception shows its own message. Other exception types are not caught here.
                if (licenseException.InnerException != null &&
                    licenseException.InnerException is SecurityException)
                {
                    MessageBox.Show(this,
                        string.Format(Resources.LicenseSecurityException, licenseException.InnerException.Message),
                        Resources.SollaRoTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
                else
                {
                    MessageBox.Show(this, licenseException.Message, Resources.SollaRoTitle,
                        MessageBoxButtons.OK, MessageBoxIcon.Error);
                }
            }

            // Reached after success or after a caught licensing exception; both early returns skip
            // it.
            btnUpdate.Enabled = false;
        }

        /// <summary>
        /// With no stored license, any edit enables Update. Otherwise Update is enabled only while
        /// owner or key differs from the stored values, so undoing a change disables it again. The
        /// comparison is exact, so a trailing space counts as a difference.
        /// </summary>
        private void LicenseTextChanged(object sender, EventArgs e)
        {
            if (_package.License == null)
            {
                btnUpdate.Enabled = true;
                return;
            }

            if (txtProductLicensedTo.Text == _package.License.ProductOwner &&
                txtLicenseNumber.Text == _package.License.LicenseKey)
            {
                btnUpdate.Enabled = false;
            }
            else
            {
                btnUpdate.Enabled = true;
            }
        }

        /// <summary>
        /// KeyPreview lets Ctrl+Shift+M reach the form even when a text box has focus. Both boxes
        /// must be non-empty. The untrimmed pair is then stored under the product name without
        /// validation, and the activation dialog opens modally.
        /// </summary>
        private void LicenseView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Shift && e.Control && e.KeyCode == Keys.M)
            {
                if (string.IsNullOrEmpty(txtLicenseNumber.Text) || string.IsNullOrEmpty(txtProductLicensedTo.Text))
                {
                    Support.ShowMessage(Resources.FillInLicenseInformation, MessageBoxButtons.OK,
                        MessageBoxIcon.Error);
                    return;
                }
                SyreVanLicenseProvider.AddLicense(txtProductLicensedTo.Text, txtLicenseNumber.Text,
                    "Sitecore Visual Studio Integration 2.0");
                ManualLicenseActivation activation = new ManualLicenseActivation();
                activation.ShowDialog();
            }
        }

        #endregion

        #endregion

        #endregion

        protected override void Dispose(bool disposing)
        {
            // The null check covers the case where the components container was never created.
            if (disposing && components != null)
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary>
        /// Places every control at a fixed pixel position in a 544x239 client area. It routes
        /// TextChanged from both boxes to LicenseTextChanged and hooks KeyDown with KeyPreview on.
        /// The title, label and version texts set here are later replaced by the constructor and
        /// InitialiseControl.
        /// </summary>
        private void InitializeComponent()
        {
            this.btnUpdate = new Button();
            this.txtProductLicensedTo = new TextBox();
            this.lblProductLicensedTo = new Label();
            this.txtLicenseNumber = new TextBox();
            this.lblExpiryIntro = new Label();
            this.lblLicenseNumber = new Label();
            this.btnClose = new Button();
            this.label2 = new Label();
            this.HedgehogLogo = new PictureBox();
            this.versionNumber = new Label();
            ((ISupportInitialize) this.HedgehogLogo).BeginInit();
            this.SuspendLayout();
            // 
            // btnUpdate
            // 
            this.btnUpdate.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.btnUpdate.Location = new Point(350, 205);
            this.btnUpdate.Name = "btnUpdate";
            this.btnUpdate.Size = new Size(88, 30);
            this.btnUpdate.TabIndex = 21;
            this.btnUpdate.Text = "Update";
            this.btnUpdate.UseVisualStyleBackColor = true;
            this.btnUpdate.Click += new EventHandler(this.btnUpdate_Click);
            // 
            // txtProductLicensedTo
            // 
            this.txtProductLicensedTo.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.txtProductLicensedTo.Location = new Point(242, 93);
            this.txtProductLicensedTo.Name = "txtProductLicensedTo";
            this.txtProductLicensedTo.Size = new Size(290, 26);
            this.txtProductLicensedTo.TabIndex = 19;
            this.txtProductLicensedTo.TextChanged += new EventHandler(this.LicenseTextChanged);
            // 
            // lblProductLicensedTo
            // 
            this.lblProductLicensedTo.AutoSize = true;
            this.lblProductLicensedTo.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.lblProductLicensedTo.Location = new Point(7, 96);
            this.lblProductLicensedTo.Name = "lblProductLicensedTo";
            this.lblProductLicensedTo.Size = new Size(195, 20);
            this.lblProductLicensedTo.TabIndex = 18;
            this.lblProductLicensedTo.Text = "This product is licensed to:";
            // 
            // txtLicenseNumber
            // 
            this.txtLicenseNumber.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.txtLicenseNumber.Location = new Point(242, 123);
            this.txtLicenseNumber.Name = "txtLicenseNumber";
            this.txtLicenseNumber.Size = new Size(190, 26);
            this.txtLicenseNumber.TabIndex = 20;
            this.txtLicenseNumber.TextChanged += new EventHandler(this.LicenseTextChanged);
            // 
            // lblExpiryIntro
            // 
            this.lblExpiryIntro.AutoSize = true;
            this.lblExpiryIntro.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.lblExpiryIntro.Location = new Point(7, 155);
            this.lblExpiryIntro.Name = "lblExpiryIntro";
            this.lblExpiryIntro.Size = new Size(228, 20);
            this.lblExpiryIntro.TabIndex = 16;
            this.lblExpiryIntro.Text = "Your trial license expires on the";
            // 
            // lblLicenseNumber
            // 
            this.lblLicenseNumber.AutoSize = true;
            this.lblLicenseNumber.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.lblLicenseNumber.Location = new Point(7, 126);
            this.lblLicenseNumber.Name = "lblLicenseNumber";
            this.lblLicenseNumber.Size = new Size(227, 20);
            this.lblLicenseNumber.TabIndex = 15;
            this.lblLicenseNumber.Text = "Your current license number is:";
            // 
            // btnClose
            // 
            this.btnClose.Font = new Font("Microsoft Sans Serif", 12F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.btnClose.Location = new Point(444, 205);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new Size(88, 30);
            this.btnClose.TabIndex = 22;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new EventHandler(this.btnClose_Click);
            // 
            // label2
            // 
            this.label2.Font = new Font("Trebuchet MS", 18F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.label2.ForeColor = Color.SteelBlue;
            this.label2.Location = new Point(302, 9);
            this.label2.Name = "label2";
            this.label2.Size = new Size(230, 81);
            this.label2.TabIndex = 13;
            this.label2.Text = "Team Development for Sitecore";
            this.label2.TextAlign = ContentAlignment.TopCenter;
            // 
            // HedgehogLogo
            // 
            this.HedgehogLogo.Location = new Point(11, 9);
            this.HedgehogLogo.Name = "HedgehogLogo";
            this.HedgehogLogo.Size = new Size(200, 66);
            this.HedgehogLogo.TabIndex = 11;
            this.HedgehogLogo.TabStop = false;
            // 
            // versionNumber
            // 
            this.versionNumber.AutoSize = true;
            this.versionNumber.Font = new Font("Microsoft Sans Serif", 8.25F, FontStyle.Regular, GraphicsUnit.Point, ((byte) (0)));
            this.versionNumber.Location = new Point(8, 215);
            this.versionNumber.Name = "versionNumber";
            this.versionNumber.Size = new Size(78, 13);
            this.versionNumber.TabIndex = 23;
            this.versionNumber.Text = "Version 1.2.4.5";
            // 
            // LicenseView
            // 
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(544, 239);
            this.Controls.Add(this.versionNumber);
            this.Controls.Add(this.btnUpdate);
            this.Controls.Add(this.txtProductLicensedTo);
            this.Controls.Add(this.lblProductLicensedTo);
            this.Controls.Add(this.txtLicenseNumber);
            this.Controls.Add(this.lblExpiryIntro);
            this.Controls.Add(this.lblLicenseNumber);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.label2);
            this.Controls.Add(this.HedgehogLogo);
            this.FormBorderStyle = FormBorderStyle.FixedToolWindow;
            this.KeyPreview = true;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "LicenseView";
            this.StartPosition = FormStartPosition.CenterParent;
            this.Text = "TDS License Viewer";
            this.KeyDown += new KeyEventHandler(this.LicenseView_KeyDown);
            ((ISupportInitialize) this.HedgehogLogo).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();
        }
    }
}
