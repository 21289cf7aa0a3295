// Stand-in for the Visual Studio IDE: its Output tool window and the text of its panes.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class HostWindows : EnvDTE.Windows
    {
        private readonly OutputWindowFrame outputWindowFrame;

        public HostWindows(OutputWindow outputWindow)
        {
            this.outputWindowFrame = new OutputWindowFrame(outputWindow);
        }

        public EnvDTE.Window Item(object index)
        {
            if (EnvDTE.Constants.vsWindowKindOutput.Equals(index as string, StringComparison.OrdinalIgnoreCase))
                return this.outputWindowFrame;
            throw new ArgumentException("No window of kind " + index);
        }

        int EnvDTE.Windows.Count { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Windows.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Windows.Parent { get { throw new NotImplementedException(); } }
        System.Collections.IEnumerator EnvDTE.Windows.GetEnumerator() { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.Windows.CreateToolWindow(EnvDTE.AddIn AddInInst, string ProgID, string Caption, string GuidPosition, ref object DocObj) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.Windows.CreateLinkedWindowFrame(EnvDTE.Window Window1, EnvDTE.Window Window2, EnvDTE.vsLinkedWindowType Link) { throw new NotImplementedException(); }
        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator() { throw new NotImplementedException(); }
    }

    [ComVisible(true)]
    public class OutputWindowFrame : HostWindow, EnvDTE.Window
    {
        private readonly OutputWindow outputWindow;

        public OutputWindowFrame(OutputWindow outputWindow)
        {
            this.outputWindow = outputWindow;
        }

        public object Object { get { return this.outputWindow; } }
    }

    [ComVisible(true)]
    public class OutputWindow : EnvDTE.OutputWindow, EnvDTE.OutputWindowPanes
    {
        private readonly List<OutputWindowPane> panes = new List<OutputWindowPane>();

        public EnvDTE.OutputWindowPanes OutputWindowPanes { get { return this; } }

        public EnvDTE.OutputWindowPane ActivePane { get; internal set; }

        public EnvDTE.OutputWindowPane Add(string Name)
        {
            var pane = new OutputWindowPane(this, Name);
            this.panes.Add(pane);
            return pane;
        }

        public EnvDTE.OutputWindowPane Item(object index)
        {
            OutputWindowPane pane = index is int ? this.panes[(int)index - 1] : this.panes.FirstOrDefault(p => p.Name == index as string);
            if (pane == null)
                throw new ArgumentException("No output pane named " + index);
            return pane;
        }

        /// <summary>The text written to the named pane so far.</summary>
        public string TextOf(string paneName)
        {
            OutputWindowPane pane = this.panes.FirstOrDefault(p => p.Name == paneName);
            return pane == null ? string.Empty : pane.Text;
        }

        public int Count { get { return this.panes.Count; } }

        public IEnumerator GetEnumerator() { return this.panes.GetEnumerator(); }

        EnvDTE.DTE EnvDTE.OutputWindow.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.OutputWindow.Parent { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.OutputWindowPanes.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.OutputWindow EnvDTE.OutputWindowPanes.Parent { get { throw new NotImplementedException(); } }
    }

    [ComVisible(true)]
    public class OutputWindowPane : EnvDTE.OutputWindowPane
    {
        private readonly OutputWindow outputWindow;
        private readonly StringBuilder text = new StringBuilder();

        public OutputWindowPane(OutputWindow outputWindow, string name)
        {
            this.outputWindow = outputWindow;
            this.Name = name;
        }

        public string Name { get; private set; }

        public string Text
        {
            get { lock (this.text) return this.text.ToString(); }
        }

        public void OutputString(string Text)
        {
            lock (this.text) this.text.Append(Text);
        }

        public void Clear()
        {
            lock (this.text) this.text.Clear();
        }

        public void Activate()
        {
            this.outputWindow.ActivePane = this;
        }

        EnvDTE.DTE EnvDTE.OutputWindowPane.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.OutputWindowPanes EnvDTE.OutputWindowPane.Collection { get { throw new NotImplementedException(); } }
        string EnvDTE.OutputWindowPane.Guid { get { throw new NotImplementedException(); } }
        EnvDTE.TextDocument EnvDTE.OutputWindowPane.TextDocument { get { throw new NotImplementedException(); } }
        void EnvDTE.OutputWindowPane.ForceItemsToTaskList() { throw new NotImplementedException(); }
        void EnvDTE.OutputWindowPane.OutputTaskItemString(string Text, EnvDTE.vsTaskPriority Priority, string SubCategory, EnvDTE.vsTaskIcon Icon, string FileName, int Line, string Description, bool Force) { throw new NotImplementedException(); }
    }
}
