/*
 * TextBox that sends itself WM_COPY on key-up of Ctrl+C or Ctrl+Insert, then lets normal key
 * handling go on.
 */
using System;
using System.Windows.Forms;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP.Controls
{
    public class CutCopyPasteTextBox : TextBox
    {
        protected override bool ProcessKeyMessage(ref Message m)
        {
            // The key code from WParam is OR-ed with the current modifier state, so the test
            // matches only while Control is held at key-up.
            if (m.Msg == WM_KEYUP)
            {
                Keys k = (Keys)m.WParam.ToInt32() | Control.ModifierKeys;

                if (k == (Keys.Control | Keys.C) || k == (Keys.Control | Keys.Insert))
                {
                    SendMessage(new HandleRef(this, this.Handle), WM_COPY, 0, 0);
                }
            }

            // Base processing always runs, including after the copy message is sent.
            return base.ProcessKeyMessage(ref m);
        }

        //-------------------------------------------------------------
        // DllImport
        //-------------------------------------------------------------
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern IntPtr SendMessage(HandleRef hWnd, uint Msg, IntPtr wParam, string lParam);
        /// <summary>
        /// This int overload is the one used for WM_COPY, with both parameters zero.
        /// </summary>
        [DllImport("user32.dll", CharSet = CharSet.Auto)]
        protected static extern IntPtr SendMessage(HandleRef hWnd, uint Msg, int wParam, int lParam);

        //-------------------------------------------------------------
        // private member
        //-------------------------------------------------------------
        private const int WM_KEYUP = 0x0101;
        private static uint WM_COPY = 0x0301;
    }
}
