// Stand-in for the Nevron diagram command bars: commander, commands and the builders of toolbars, main menu and context menu, shown as WinForms tool strips.
using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using Nevron.UI.WinForm.Commands;
using Nevron.UI.WinForm.Controls;

namespace Nevron.Diagram.WinForm.Commands
{
    public enum DiagramCommandRange
    {
        Custom = 1000
    }

    public abstract class NDiagramButtonCommand
    {
        bool enabled = true;

        protected NDiagramButtonCommand(int range, int id, string text, string tooltipText)
        {
            Range = range;
            Id = id;
            Text = text;
            TooltipText = tooltipText;
        }

        public int Range { get; private set; }
        public int Id { get; private set; }
        public string Text { get; private set; }
        public string TooltipText { get; private set; }
        public NDiagramCommander Commander { get; internal set; }

        public virtual bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public abstract void Execute();

        public virtual bool GetImageInfo(out ImageList imageList, out int imageIndex)
        {
            imageList = null;
            imageIndex = -1;
            return false;
        }
    }

    public class NDiagramCommandCollection : IEnumerable<NDiagramButtonCommand>
    {
        readonly NDiagramCommander commander;
        readonly List<NDiagramButtonCommand> commands = new List<NDiagramButtonCommand>();

        internal NDiagramCommandCollection(NDiagramCommander commander)
        {
            this.commander = commander;
        }

        public void Add(NDiagramButtonCommand command)
        {
            command.Commander = commander;
            commands.Add(command);
        }

        internal NDiagramButtonCommand Find(int id)
        {
            return commands.FirstOrDefault(c => c.Id == id);
        }

        public IEnumerator<NDiagramButtonCommand> GetEnumerator()
        {
            return commands.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }

    public class NDiagramCommander
    {
        readonly NDiagramCommandBarsManager manager;

        internal NDiagramCommander(NDiagramCommandBarsManager manager)
        {
            this.manager = manager;
            Commands = new NDiagramCommandCollection(this);
        }

        public NDiagramCommandCollection Commands { get; private set; }

        public NDrawingDocument Document
        {
            get { return manager.View != null ? manager.View.Document : null; }
        }

        public NStatusBar StatusBar
        {
            get { return manager.StatusBar; }
        }

        public NView GetFocusedView()
        {
            return manager.View;
        }
    }

    /// <summary>
    /// Common part of the builders: a user interface command for a commander command id. Ids with
    /// no command registered (the library's own standard commands) give an inert command.
    /// </summary>
    public abstract class NDiagramCommandsBuilder
    {
        public NDiagramCommandBarsManager Manager { get; internal set; }

        public NCommand CreateCommand(int id, bool beginGroup)
        {
            var target = Manager != null ? Manager.Commander.Commands.Find(id) : null;
            var command = new NCommand(target != null ? (Action)target.Execute : null, () => target == null || target.Enabled);
            command.Properties.Text = target != null ? target.Text : id.ToString();
            command.Properties.TooltipText = target != null ? target.TooltipText : "Library command " + id;
            command.Properties.BeginGroup = beginGroup;
            ImageList imageList;
            int imageIndex;
            if (target != null && target.GetImageInfo(out imageList, out imageIndex))
            {
                command.Properties.ImageList = imageList;
                command.Properties.ImageIndex = imageIndex;
            }
            return command;
        }

        internal NCommand CreateGroup(string text, int[] ids, int[] beginGroupIds)
        {
            var group = new NCommand(null, () => true);
            group.Properties.Text = text;
            foreach (var id in ids ?? new int[0])
            {
                group.Commands.Add(CreateCommand(id, beginGroupIds != null && beginGroupIds.Contains(id)));
            }
            return group;
        }
    }

    public class NDiagramToolbarsBuilder : NDiagramCommandsBuilder
    {
        public int[] StandardCommandIds { get; set; }
        public int[] FormatCommandIds { get; set; }
        public int[] ViewCommandIds { get; set; }
        public int[] ActionCommandIds { get; set; }
        public int[] LayoutCommandIds { get; set; }
        public int[] ToolsCommandIds { get; set; }
        public int[] LibraryCommandIds { get; set; }
        public int[] BeginGroupCommandIds { get; set; }

        /// <summary>
        /// The standard toolbar always comes first; the others only when they have commands.
        /// </summary>
        public virtual NDockingToolbar[] BuildToolbars()
        {
            var toolbars = new List<NDockingToolbar>();
            var groups = new[]
            {
                Tuple.Create("Standard", StandardCommandIds), Tuple.Create("Format", FormatCommandIds),
                Tuple.Create("View", ViewCommandIds), Tuple.Create("Action", ActionCommandIds),
                Tuple.Create("Layout", LayoutCommandIds), Tuple.Create("Tools", ToolsCommandIds),
                Tuple.Create("Library", LibraryCommandIds)
            };
            foreach (var group in groups)
            {
                if (toolbars.Count > 0 && (group.Item2 == null || group.Item2.Length == 0)) continue;
                var toolbar = new NDockingToolbar { Text = group.Item1 };
                foreach (var command in CreateGroup(group.Item1, group.Item2, BeginGroupCommandIds).Commands)
                {
                    toolbar.Commands.Add(command);
                }
                toolbars.Add(toolbar);
            }
            return toolbars.ToArray();
        }
    }

    public class NDiagramMainMenuBuilder : NDiagramCommandsBuilder
    {
        public int[] FileCommandIds { get; set; }
        public int[] EditCommandIds { get; set; }
        public int[] ViewCommandIds { get; set; }
        public int[] InsertCommandIds { get; set; }
        public int[] FormatCommandIds { get; set; }
        public int[] ToolsCommandIds { get; set; }
        public int[] LayoutCommandIds { get; set; }
        public int[] ActionCommandIds { get; set; }
        public int[] HelpCommandIds { get; set; }

        public virtual NMenuBar BuildMainMenu()
        {
            var menu = new NMenuBar();
            menu.Commands.Add(CreateGroup("File", FileCommandIds, null));
            menu.Commands.Add(CreateGroup("Edit", EditCommandIds, null));
            menu.Commands.Add(CreateGroup("View", ViewCommandIds, null));
            menu.Commands.Add(CreateGroup("Insert", InsertCommandIds, null));
            menu.Commands.Add(CreateGroup("Format", FormatCommandIds, null));
            menu.Commands.Add(CreateGroup("Tools", ToolsCommandIds, null));
            menu.Commands.Add(CreateGroup("Layout", LayoutCommandIds, null));
            menu.Commands.Add(CreateGroup("Action", ActionCommandIds, null));
            menu.Commands.Add(CreateGroup("Help", HelpCommandIds, null));
            return menu;
        }
    }

    public class NDiagramContextMenuBuilder : NDiagramCommandsBuilder
    {
        public virtual NContextMenu BuildContextMenu(object obj)
        {
            var menu = new NContextMenu(Manager);
            AddSpecificCommands(obj, menu);
            return menu;
        }

        protected virtual void AddSpecificCommands(object obj, NContextMenu menu)
        {
        }
    }

    public class NDiagramCommandBarsManager : Component, ISupportInitialize
    {
        NDrawingView view;
        NDiagramToolbarsBuilder toolbarsBuilder;
        NDiagramMainMenuBuilder mainMenuBuilder;
        NDiagramContextMenuBuilder contextMenuBuilder;
        readonly List<Control> bars = new List<Control>();
        readonly List<KeyValuePair<ToolStripItem, NCommand>> items = new List<KeyValuePair<ToolStripItem, NCommand>>();
        Timer refreshTimer;

        public NDiagramCommandBarsManager()
        {
            Commander = new NDiagramCommander(this);
            ToolbarsBuilder = new NDiagramToolbarsBuilder();
            ContextMenuBuilder = new NDiagramContextMenuBuilder();
            RefreshInterval = 300;
        }

        public NDiagramCommander Commander { get; private set; }
        public bool AutoRefresh { get; set; }
        public int RefreshInterval { get; set; }
        public bool AllowCustomize { get; set; }
        public object LibraryBrowser { get; set; }
        public object PropertyBrowser { get; set; }
        public NPanAndZoomControl PanAndZoomControl { get; set; }
        public Control ParentControl { get; set; }
        public NStatusBar StatusBar { get; set; }

        public NDrawingView View
        {
            get { return view; }
            set
            {
                if (view != null) view.CommandBarsManager = null;
                view = value;
                if (view != null) view.CommandBarsManager = this;
            }
        }

        public NDiagramToolbarsBuilder ToolbarsBuilder
        {
            get { return toolbarsBuilder; }
            set { toolbarsBuilder = value; if (value != null) value.Manager = this; }
        }

        public NDiagramMainMenuBuilder MainMenuBuilder
        {
            get { return mainMenuBuilder; }
            set { mainMenuBuilder = value; if (value != null) value.Manager = this; }
        }

        public NDiagramContextMenuBuilder ContextMenuBuilder
        {
            get { return contextMenuBuilder; }
            set { contextMenuBuilder = value; if (value != null) value.Manager = this; }
        }

        /// <summary>
        /// Rebuilds the main menu and the toolbars and docks them at the top of the parent control.
        /// </summary>
        public void Recreate()
        {
            foreach (var bar in bars)
            {
                bar.Parent = null;
                bar.Dispose();
            }
            bars.Clear();
            items.Clear();
            if (ParentControl == null) return;

            if (ToolbarsBuilder != null)
            {
                foreach (var toolbar in ToolbarsBuilder.BuildToolbars().Reverse())
                {
                    var strip = new ToolStrip { Dock = DockStyle.Top, Text = toolbar.Text, GripStyle = toolbar.HasGripper ? ToolStripGripStyle.Visible : ToolStripGripStyle.Hidden };
                    AddItems(strip.Items, toolbar.Commands, true);
                    bars.Add(strip);
                }
            }
            if (MainMenuBuilder != null)
            {
                var strip = new MenuStrip { Dock = DockStyle.Top };
                AddItems(strip.Items, MainMenuBuilder.BuildMainMenu().Commands, false);
                bars.Add(strip);
            }
            foreach (var bar in bars)
            {
                ParentControl.Controls.Add(bar);
            }
            RefreshCommands();

            if (AutoRefresh && refreshTimer == null)
            {
                refreshTimer = new Timer { Interval = Math.Max(RefreshInterval, 1) };
                refreshTimer.Tick += (sender, e) => RefreshCommands();
                refreshTimer.Start();
            }
        }

        void AddItems(ToolStripItemCollection target, NCommandCollection commands, bool toolbar)
        {
            foreach (var command in commands)
            {
                if (command.Properties.BeginGroup && target.Count > 0) target.Add(new ToolStripSeparator());
                var item = command.CreateItem(toolbar);
                var menuItem = item as ToolStripMenuItem;
                if (menuItem != null) AddItems(menuItem.DropDownItems, command.Commands, false);
                target.Add(item);
                items.Add(new KeyValuePair<ToolStripItem, NCommand>(item, command));
            }
        }

        void RefreshCommands()
        {
            foreach (var pair in items)
            {
                pair.Key.Enabled = pair.Value.Enabled && pair.Value.Properties.Selectable;
            }
        }

        void ISupportInitialize.BeginInit()
        {
        }

        void ISupportInitialize.EndInit()
        {
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && refreshTimer != null)
            {
                refreshTimer.Dispose();
                refreshTimer = null;
            }
            base.Dispose(disposing);
        }
    }
}
