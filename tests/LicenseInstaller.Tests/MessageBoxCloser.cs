using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;

namespace Tests.Support
{
    /// <summary>
    /// Closes each message box shown while it lives, from a pool thread, and keeps its text.
    /// </summary>
    public sealed class MessageBoxCloser : IDisposable
    {
        readonly List<Form> _closed = new List<Form>();
        readonly System.Threading.Timer _timer;

        public List<string> Texts { get; } = new List<string>();

        public MessageBoxCloser()
        {
            _timer = new System.Threading.Timer(Poll, null, 200, 200);
        }

        void Poll(object state)
        {
            Form[] forms;
            try
            {
                forms = Application.OpenForms.Cast<Form>().ToArray();
            }
            catch (InvalidOperationException)
            {
                return;
            }

            foreach (Form form in forms.Where(f => f.GetType().Name == "MessageBoxForm" && f.IsHandleCreated && f.Visible))
            {
                lock (_closed)
                {
                    if (_closed.Contains(form))
                        continue;
                    _closed.Add(form);
                    FieldInfo text = form.GetType().GetField("msgbox_text", BindingFlags.NonPublic | BindingFlags.Instance);
                    Texts.Add(text == null ? form.Text : (string)text.GetValue(form));
                }
                form.BeginInvoke(new MethodInvoker(form.Close));
            }
        }

        public void Dispose()
        {
            using (var done = new ManualResetEvent(false))
            {
                _timer.Dispose(done);
                done.WaitOne();
            }
        }
    }
}
