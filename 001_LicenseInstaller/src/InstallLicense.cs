/*
 * Shows a license dialog: once the form is shown its inputs are enabled, and the owner and key are
 * typed in or loaded from an XML key file. On Install, the pair is checked against a fixed product
 * name and, if valid, added through the license provider. An XML settings document is read from a
 * .cfg file beside the executable on load and written back on close. GetConfigRoot guarantees a
 * Config root element in between.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using System.Xml;

using SyreVan.Library.LicenseManager;

namespace LicenseInstaller
{
    public class InstallLicense : Form
    {
        private Label label2;
        private Label label3;
        private Button installKey;
        private TextBox ProductOwner;
        private TextBox LicenseKey;
        private RichTextBox richTextBox1;
        /// <summary>
        /// Placed off-screen and set as the form's CancelButton, so pressing Esc closes the dialog
        /// without a visible button.
        /// </summary>
        private Button cancel;
        private Button LoadKey;
        private System.Windows.Forms.OpenFileDialog LoadKeyFileDialog;
        private System.Windows.Forms.OpenFileDialog AddProductDialog;
        
        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose( bool disposing )
        {
            if( disposing && ( components != null ) )
            {
                components.Dispose();
            }
            base.Dispose( disposing );
        }
        #region Windows Form Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(InstallLicense));
            this.label2 = new System.Windows.Forms.Label();
            this.label3 = new System.Windows.Forms.Label();
            this.installKey = new System.Windows.Forms.Button();
            this.ProductOwner = new System.Windows.Forms.TextBox();
            this.LicenseKey = new System.Windows.Forms.TextBox();
            this.richTextBox1 = new System.Windows.Forms.RichTextBox();
            this.cancel = new System.Windows.Forms.Button();
            this.LoadKey = new System.Windows.Forms.Button();
            this.LoadKeyFileDialog = new System.Windows.Forms.OpenFileDialog();
            this.AddProductDialog = new System.Windows.Forms.OpenFileDialog();
            this.SuspendLayout();
            // 
            // label2
            // 
            this.label2.AutoSize = true;
            this.label2.Location = new System.Drawing.Point(12, 130);
            this.label2.Name = "label2";
            this.label2.Size = new System.Drawing.Size(68, 13);
            this.label2.TabIndex = 6;
            this.label2.Text = "&License Key:";
            // 
            // label3
            // 
            this.label3.AutoSize = true;
            this.label3.Location = new System.Drawing.Point(12, 104);
            this.label3.Name = "label3";
            this.label3.Size = new System.Drawing.Size(81, 13);
            this.label3.TabIndex = 1;
            this.label3.Text = "Product &Owner:";
            // 
            // installKey
            // 
            this.installKey.Enabled = false;
            this.installKey.Location = new System.Drawing.Point(426, 153);
            this.installKey.Name = "installKey";
            this.installKey.Size = new System.Drawing.Size(75, 23);
            this.installKey.TabIndex = 9;
            this.installKey.Text = "&Install Key";
            this.installKey.UseVisualStyleBackColor = true;
            this.installKey.Click += new System.EventHandler(this.installKey_Click);
            // 
            // ProductOwner
            // 
            this.ProductOwner.Enabled = false;
            this.ProductOwner.Location = new System.Drawing.Point(120, 101);
            this.ProductOwner.Name = "ProductOwner";
            this.ProductOwner.Size = new System.Drawing.Size(381, 20);
            this.ProductOwner.TabIndex = 2;
            // 
            // LicenseKey
            // 
            this.LicenseKey.Enabled = false;
            this.LicenseKey.Location = new System.Drawing.Point(120, 127);
            this.LicenseKey.Name = "LicenseKey";
            this.LicenseKey.Size = new System.Drawing.Size(140, 20);
            this.LicenseKey.TabIndex = 7;
            // 
            // richTextBox1
            // 
            this.richTextBox1.BackColor = System.Drawing.SystemColors.ButtonFace;
            this.richTextBox1.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.richTextBox1.Location = new System.Drawing.Point(12, 12);
            this.richTextBox1.Name = "richTextBox1";
            this.richTextBox1.ReadOnly = true;
            this.richTextBox1.ScrollBars = System.Windows.Forms.RichTextBoxScrollBars.None;
            this.richTextBox1.Size = new System.Drawing.Size(489, 83);
            this.richTextBox1.TabIndex = 0;
            this.richTextBox1.TabStop = false;
            this.richTextBox1.Text = resources.GetString("richTextBox1.Text");
            // 
            // cancel
            // 
            this.cancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
            this.cancel.Location = new System.Drawing.Point(-50, -50);
            this.cancel.Name = "cancel";
            this.cancel.Size = new System.Drawing.Size(75, 23);
            this.cancel.TabIndex = 8;
            this.cancel.TabStop = false;
            this.cancel.Text = "Cancel";
            this.cancel.UseVisualStyleBackColor = true;
            this.cancel.Click += new System.EventHandler(this.cancel_Click);
            // 
            // LoadKey
            // 
            this.LoadKey.Enabled = false;
            this.LoadKey.Location = new System.Drawing.Point(333, 153);
            this.LoadKey.Name = "LoadKey";
            this.LoadKey.Size = new System.Drawing.Size(87, 23);
            this.LoadKey.TabIndex = 8;
            this.LoadKey.Text = "L&oad Key File";
            this.LoadKey.UseVisualStyleBackColor = true;
            this.LoadKey.Click += new System.EventHandler(this.LoadKey_Click);
            // 
            // LoadKeyFileDialog
            // 
            this.LoadKeyFileDialog.DefaultExt = "hhkey";
            this.LoadKeyFileDialog.Filter = "Key file|*.hhkey|All files|*.*";
            this.LoadKeyFileDialog.Title = "Load a key file";
            // 
            // AddProductDialog
            // 
            this.AddProductDialog.Filter = "Dll Assembly|*.dll|Exe Assembly|*.exe|All Files|*.*";
            this.AddProductDialog.Title = "Select a licensed assembly";
            // 
            // InstallLicense
            // 
            this.AcceptButton = this.installKey;
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.CancelButton = this.cancel;
            this.ClientSize = new System.Drawing.Size(513, 185);
            this.Controls.Add(this.LoadKey);
            this.Controls.Add(this.cancel);
            this.Controls.Add(this.richTextBox1);
            this.Controls.Add(this.LicenseKey);
            this.Controls.Add(this.ProductOwner);
            this.Controls.Add(this.installKey);
            this.Controls.Add(this.label3);
            this.Controls.Add(this.label2);
            this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.Fixed3D;
            this.Icon = ((System.Drawing.Icon)(resources.GetObject("$this.Icon")));
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "InstallLicense";
            this.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
            this.Text = "Fabrikam Software TDS License Installer";
            this.Load += new System.EventHandler(this.InstallLicense_Load);
            this.Shown += new System.EventHandler(this.InstallLicense_Shown);
            this.FormClosing += new System.Windows.Forms.FormClosingEventHandler(this.InstallLicense_FormClosing);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
        #endregion

        System.ComponentModel.IContainer components = null;
        
        /// <summary>
        /// Shared by the load and closing handlers, so it holds whatever was read from the .cfg
        /// file until it is saved again.
        /// </summary>
        XmlDocument _configuration = new XmlDocument();
        
        public InstallLicense()
        {
            //
            // Required for Windows Form Designer support
            //
            InitializeComponent();

        }

        /// <summary>
        /// The same owner, key and product-name string go to both the check and the install. Only
        /// HedgehogLicenseException is caught and shown. Any other exception from either call
        /// propagates.
        /// </summary>
        private void installKey_Click(object sender, System.EventArgs e)
        {
            SyreVanLicense license = new SyreVanLicense(ProductOwner.Text, 
                LicenseKey.Text);

            try
            {
                if (Validator.IsValid(license, 
                    "Sitecore Visual Studio Integration 2.0") == false)
                {
                    MessageBox.Show(this, "Invalid License Key", 
                        "Fabrikam Software TDS", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Error);

                    // An invalid key stops here, so nothing is installed.
                    return;
                }
                    SyreVanLicenseProvider.AddLicense(ProductOwner.Text, 
                        LicenseKey.Text, "Sitecore Visual Studio Integration 2.0");

                    MessageBox.Show(this, "License installed successfully.", 
                        "Fabrikam Software TDS", 
                        MessageBoxButtons.OK, 
                        MessageBoxIcon.Information);
            }
            catch (HedgehogLicenseException hlEx)
            {
                MessageBox.Show(this, hlEx.Message, 
                    "Fabrikam Software TDS", 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
                
            }
        }

        void cancel_Click(object sender, System.EventArgs e)
        {
            this.Close();
        }

        /// <summary>
        /// The inputs and buttons start disabled, so nothing can be entered or clicked until the
        /// form has been painted once.
        /// </summary>
        private void InstallLicense_Shown(object sender, EventArgs e)
        {
            this.Refresh();

            this.ProductOwner.Enabled = true;
            this.LoadKey.Enabled = true;
            this.installKey.Enabled = true;
            this.LicenseKey.Enabled = true;

            this.ProductOwner.Focus();
        }

        void LoadKey_Click(object sender, System.EventArgs e)
        {
            if (LoadKeyFileDialog.ShowDialog() == DialogResult.OK)
            {
                // The using block disposes the stream after LoadKeyFile returns or throws.
                using (Stream keyFileStream = LoadKeyFileDialog.OpenFile())
                    LoadKeyFile(keyFileStream);
            }
        }
        /// <summary>
        /// Expects a Key root with ProductOwner and LicenseKey children. If a node is missing,
        /// SelectSingleNode returns null and the dereference throws, which the catch reports. If
        /// only LicenseKey is missing, the owner box has already been overwritten.
        /// </summary>
        private void LoadKeyFile(Stream keyFileStream)
        {
            XmlDocument keyFile = new XmlDocument();
            // With no resolver, external DTDs and entities in the key file are not fetched.
            keyFile.XmlResolver = null;
            // This call is outside the try, so a file that is not well-formed XML throws past this
            // method.
            keyFile.Load(keyFileStream);

            try
            {
                ProductOwner.Text = keyFile.SelectSingleNode("/Key/ProductOwner").InnerText;
                LicenseKey.Text = keyFile.SelectSingleNode("/Key/LicenseKey").InnerText;
            }
            catch (Exception)
            {
                MessageBox.Show(this, "Invalid key file", 
                    this.Text, 
                    MessageBoxButtons.OK, 
                    MessageBoxIcon.Error);
            }
        }
        /// <summary>
        /// Returns the existing Config element or creates and appends one. This leaves the document
        /// with a root element before it is saved.
        /// </summary>
        private XmlElement GetConfigRoot()
        {
            XmlElement configRoot = _configuration.SelectSingleNode("Config") as XmlElement;
            if (configRoot == null)
            {
                configRoot = _configuration.CreateElement("Config");
                _configuration.AppendChild(configRoot);
            }
            
            return configRoot;
        }
        private void InstallLicense_Load(object sender, EventArgs e)
        {
            // The settings path is the executable's full path plus ".cfg", so Installer.exe
            // becomes Installer.exe.cfg.
            string configPath = Assembly.GetExecutingAssembly().Location + ".cfg";
            if (File.Exists(configPath))
            {
                _configuration.Load(configPath);
            }
            this.GetConfigRoot();
        }

        private void InstallLicense_FormClosing(object sender, FormClosingEventArgs e)
        {
            string configPath = Assembly.GetExecutingAssembly().Location + ".cfg";
            // Always written on close, even if no file existed at load, in which case it holds
            // only an empty Config element.
            _configuration.Save(configPath);
        }

    }
}
