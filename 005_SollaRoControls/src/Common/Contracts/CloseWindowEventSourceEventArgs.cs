/*
 * Carries the value that the closing window's DialogResult is set to.
 */
using System;

namespace SollaRo.Controls.Common.Contracts
{
    public class CloseWindowEventSourceEventArgs : EventArgs
    {
        public bool DialogResult { get; set; }
    }
}
