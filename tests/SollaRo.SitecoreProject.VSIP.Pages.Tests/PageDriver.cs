using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Microsoft.VisualStudio.OLE.Interop;
using Microsoft.VisualStudio.Project;

namespace SollaRo.SitecoreProject.VSIP.Pages.Tests
{
    /// <summary>
    /// Does the property-page frame's part: hands the page the project's configuration, activates it in a
    /// window of its own, and closes the message boxes the page shows (keeping their text).
    /// </summary>
    public sealed class PageDriver : IDisposable
    {
        private readonly Timer _closer;

        public PageDriver(SettingsPage page, ScprojHost project, params string[] configs)
        {
            Page = page;
            Frame = new Form { Width = 900, Height = 720, Text = page.GetType().Name };
            Frame.Show();
            _closer = new Timer { Interval = 100 };
            _closer.Tick += (s, e) => CloseDialogs();
            _closer.Start();
            if (configs.Length == 0)
                configs = new[] { "Debug" };
            try
            {
                page.SetObjects((uint)configs.Length, configs.Select(c => (object)project.Node.ConfigProvider.GetProjectConfiguration(c)).ToArray());
                page.Activate(Frame.Handle, new[] { new RECT { left = 0, top = 0, right = 880, bottom = 680 } }, 0);
            }
            catch
            {
                _closer.Dispose();
                Frame.Dispose();
                throw;
            }
            Control = Frame.Controls.Cast<Control>().Single().Controls.Cast<Control>().Single();
            Application.DoEvents();
        }

        public SettingsPage Page { get; private set; }
        public Form Frame { get; private set; }
        public Control Control { get; private set; }
        public List<string> Shown { get; } = new List<string>();

        /// <summary>The answer given to the next message boxes.</summary>
        public DialogResult Answer { get; set; } = DialogResult.OK;

        public T Find<T>(string name) where T : Control
        {
            return (T)All(Control).Single(c => c.Name == name);
        }

        public static IEnumerable<Control> All(Control control)
        {
            foreach (Control child in control.Controls)
            {
                yield return child;
                foreach (var c in All(child))
                    yield return c;
            }
        }

        /// <summary>Answers a dialog itself (e.g. presses one of its buttons); true when it did.</summary>
        public Func<Form, bool> Handle { get; set; }

        private readonly HashSet<Form> _seen = new HashSet<Form>();

        public void CloseDialogs()
        {
            foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && _seen.Add(f)).ToList())
            {
                Shown.Add(string.Join(" ", new[] { form.Text }.Concat(All(form).Select(c => c.Text))));
                if (Handle == null || !Handle(form))
                    form.DialogResult = Answer;
            }
        }

        public int Apply()
        {
            Application.DoEvents();
            return Page.Apply();
        }

        public void Dispose()
        {
            _closer.Dispose();
            Page.Deactivate();
            Frame.Dispose();
        }
    
        /// <summary>Closes the modal dialogs shown while it lives, keeping their text.</summary>
        public sealed class DialogCloser : IDisposable
        {
            private readonly Timer _timer = new Timer { Interval = 100 };

            private readonly HashSet<Form> _seen = new HashSet<Form>();

            public DialogCloser(DialogResult answer = DialogResult.OK, Func<Form, bool> handle = null)
            {
                _timer.Tick += (s, e) =>
                {
                    foreach (var form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && _seen.Add(f)).ToList())
                    {
                        Shown.Add(string.Join(" ", new[] { form.Text }.Concat(All(form).Select(c => c.Text))));
                        if (handle == null || !handle(form))
                            form.DialogResult = answer;
                    }
                };
                _timer.Start();
            }

            /// <summary>Presses the dialog's OK button (named Ok) when the dialog is of the type.</summary>
            public static Func<Form, bool> PressOk<T>() where T : Form
            {
                return form =>
                {
                    if (!(form is T))
                        return false;
                    // pressed from the dialog's own message loop, so the closer sees the messages the press shows
                    var ok = form.Controls.Find("Ok", true).Cast<Button>().Single();
                    form.BeginInvoke((Action)(() => ok.PerformClick()));
                    return true;
                };
            }

            public List<string> Shown { get; } = new List<string>();

            public void Dispose()
            {
                _timer.Dispose();
            }
        }
    }
}
