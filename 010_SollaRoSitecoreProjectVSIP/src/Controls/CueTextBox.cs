using System;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    /// <summary>
    /// A text box that shows a grey hint (the cue text) while it is empty.
    /// </summary>
    public class CueTextBox : TextBox
    {
        private const int EM_SETCUEBANNER = 0x1501;
        private string _cueText = string.Empty;

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, string lParam);

        public string CueText
        {
            get { return _cueText; }
            set
            {
                _cueText = value ?? string.Empty;
                UpdateCue();
            }
        }

        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            UpdateCue();
        }

        private void UpdateCue()
        {
            if (IsHandleCreated && Environment.OSVersion.Platform == PlatformID.Win32NT)
            {
                SendMessage(Handle, EM_SETCUEBANNER, (IntPtr)1, _cueText);
            }
        }
    }
}
