// Stand-in for the online licensing client's manual activation dialog (Hedgehog.LicensingV3): it takes an activation key, which no licence server here can confirm, so it is refused.
using System;
using System.Windows.Forms;

namespace Hedgehog.LicensingV3.Client
{
    public class ManualLicenseActivation : Form
    {
        private TextBox txtActivationKey;

        public ManualLicenseActivation()
        {
            var lblActivationKey = new Label { Text = "Activation key:", AutoSize = true, Left = 10, Top = 15 };
            txtActivationKey = new TextBox { Left = 110, Top = 12, Width = 300 };
            var btnActivate = new Button { Text = "Activate", Left = 254, Top = 45 };
            var btnCancel = new Button { Text = "Cancel", Left = 335, Top = 45, DialogResult = DialogResult.Cancel };
            btnActivate.Click += btnActivate_Click;

            Text = "Manual License Activation";
            ClientSize = new System.Drawing.Size(425, 80);
            FormBorderStyle = FormBorderStyle.FixedDialog;
            AcceptButton = btnActivate;
            CancelButton = btnCancel;
            Controls.AddRange(new Control[] { lblActivationKey, txtActivationKey, btnActivate, btnCancel });
        }

        private void btnActivate_Click(object sender, EventArgs e)
        {
            MessageBox.Show(this, "The activation key could not be confirmed by the license server.", Text, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
