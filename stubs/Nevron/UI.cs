// Stand-in for the Nevron UI library: commands, toolbars, menus, the status bar and the control update helper.
using System;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows.Forms;
using Nevron.Diagram.WinForm.Commands;
using Nevron.UI.WinForm.Commands;

namespace Nevron.UI.WinForm
{
    public static class NControlHelper
    {
        public static void BeginUpdate(Control control)
        {
            control.SuspendLayout();
        }

        public static void EndUpdate(Control control, bool refresh)
        {
            control.ResumeLayout(refresh);
            if (refresh) control.Invalidate(true);
        }
    }
}

namespace Nevron.UI.WinForm.Commands
{
    public class NShortcut
    {
        public Keys Keys { get; set; }
    }

    public class NCommandProperties
    {
        public NCommandProperties()
        {
            Selectable = true;
            ImageIndex = -1;
        }

        public string Text { get; set; }
        public string TooltipText { get; set; }
        public NShortcut Shortcut { get; set; }
        public bool FadeImage { get; set; }
        public bool Selectable { get; set; }
        public bool BeginGroup { get; set; }
        public ImageList ImageList { get; set; }
        public int ImageIndex { get; set; }
    }

    public class NCommandCollection : Collection<NCommand>
    {
    }

    /// <summary>
    /// A toolbar, menu or context menu entry; it runs the commander command it was created for.
    /// </summary>
    public class NCommand
    {
        readonly Action execute;
        readonly Func<bool> targetEnabled;
        bool enabled = true;

        internal NCommand(Action execute, Func<bool> targetEnabled)
        {
            this.execute = execute;
            this.targetEnabled = targetEnabled;
            Properties = new NCommandProperties();
            Commands = new NCommandCollection();
        }

        public NCommandProperties Properties { get; private set; }
        public NCommandCollection Commands { get; private set; }

        public bool Enabled
        {
            get { return enabled && targetEnabled(); }
            set { enabled = value; }
        }

        public void Execute()
        {
            if (Enabled && Properties.Selectable && execute != null) execute();
        }

        internal ToolStripItem CreateItem(bool toolbar)
        {
            ToolStripItem item = toolbar && Commands.Count == 0 ? (ToolStripItem)new ToolStripButton() : new ToolStripMenuItem();
            item.Text = Properties.Text;
            item.ToolTipText = Properties.TooltipText;
            if (Properties.ImageList != null && Properties.ImageIndex >= 0 && Properties.ImageIndex < Properties.ImageList.Images.Count)
            {
                item.Image = Properties.ImageList.Images[Properties.ImageIndex];
            }
            item.Enabled = Enabled && Properties.Selectable;
            if (Commands.Count == 0) item.Click += (sender, e) => Execute();
            return item;
        }
    }
}

namespace Nevron.UI.WinForm.Controls
{
    public class NStatusBar : StatusBar
    {
        public NStatusBar()
        {
            ShowPanels = true;
        }
    }

    public class NStatusBarPanel : StatusBarPanel
    {
    }

    public class NDockingToolbar
    {
        public NDockingToolbar()
        {
            Commands = new NCommandCollection();
            AllowHide = true;
            HasGripper = true;
            Moveable = true;
            CanFloat = true;
            AllowReset = true;
            HasPendantCommand = true;
        }

        public string Text { get; set; }
        public NCommandCollection Commands { get; private set; }
        public bool AllowHide { get; set; }
        public bool HasGripper { get; set; }
        public bool Moveable { get; set; }
        public bool CanFloat { get; set; }
        public bool AllowReset { get; set; }
        public bool HasPendantCommand { get; set; }
    }

    public class NMenuBar
    {
        public NMenuBar()
        {
            Commands = new NCommandCollection();
        }

        public NCommandCollection Commands { get; private set; }
    }

    public class NContextMenu
    {
        public NContextMenu(NDiagramCommandBarsManager manager)
        {
            Commands = new NCommandCollection();
        }

        public NCommandCollection Commands { get; private set; }

        internal void Show(Control control, Point location)
        {
            var strip = new ContextMenuStrip();
            foreach (var command in Commands)
            {
                strip.Items.Add(command.CreateItem(false));
            }
            strip.Closed += (sender, e) => control.BeginInvoke(new Action(strip.Dispose));
            strip.Show(control, location);
        }
    }
}
