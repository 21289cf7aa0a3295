// Stand-in for the Visual Studio IDE: its automation object (DTE) with the solution, the main window, the output window, the status bar and the commands the package runs.
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace VisualStudioHost
{
    [ComVisible(true)]
    public class Dte : EnvDTE80.DTE2
    {
        private readonly HostSolution solution;
        private readonly OutputWindow outputWindow;
        private readonly HostStatusBar statusBar;
        private readonly HostWindows windows;
        private readonly HostWindow mainWindow = new HostWindow();

        public Dte(HostSolution solution)
        {
            this.solution = solution;
            this.outputWindow = new OutputWindow();
            this.statusBar = new HostStatusBar();
            this.windows = new HostWindows(this.outputWindow);
        }

        public OutputWindow OutputWindow { get { return this.outputWindow; } }

        public EnvDTE.Solution Solution { get { return this.solution; } }

        public EnvDTE.Windows Windows { get { return this.windows; } }

        public EnvDTE.StatusBar StatusBar { get { return this.statusBar; } }

        public EnvDTE.Window MainWindow { get { return this.mainWindow; } }

        /// <summary>Runs the IDE commands the package calls: saving all.</summary>
        public void ExecuteCommand(string CommandName, string CommandArgs = "")
        {
            switch (CommandName)
            {
                case "File.SaveAll":
                case "SaveAll":
                    this.solution.SaveAll();
                    break;
                default:
                    throw new COMException("Command \"" + CommandName + "\" is not available.", unchecked((int)0x80004005));
            }
        }

        string EnvDTE80.DTE2.Name { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.FileName { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.Version { get { throw new NotImplementedException(); } }
        object EnvDTE80.DTE2.CommandBars { get { throw new NotImplementedException(); } }
        EnvDTE.Events EnvDTE80.DTE2.Events { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE80.DTE2.AddIns { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE80.DTE2.ActiveWindow { get { throw new NotImplementedException(); } }
        EnvDTE.vsDisplay EnvDTE80.DTE2.DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Commands EnvDTE80.DTE2.Commands { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE80.DTE2.get_Properties(string Category, string Page) { throw new NotImplementedException(); }
        EnvDTE.SelectedItems EnvDTE80.DTE2.SelectedItems { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.CommandLineArguments { get { throw new NotImplementedException(); } }
        bool EnvDTE80.DTE2.get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE80.DTE2.DTE { get { throw new NotImplementedException(); } }
        int EnvDTE80.DTE2.LocaleID { get { throw new NotImplementedException(); } }
        EnvDTE.WindowConfigurations EnvDTE80.DTE2.WindowConfigurations { get { throw new NotImplementedException(); } }
        EnvDTE.Documents EnvDTE80.DTE2.Documents { get { throw new NotImplementedException(); } }
        EnvDTE.Document EnvDTE80.DTE2.ActiveDocument { get { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE80.DTE2.Globals { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.FullName { get { throw new NotImplementedException(); } }
        bool EnvDTE80.DTE2.UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ObjectExtenders EnvDTE80.DTE2.ObjectExtenders { get { throw new NotImplementedException(); } }
        EnvDTE.Find EnvDTE80.DTE2.Find { get { throw new NotImplementedException(); } }
        EnvDTE.vsIDEMode EnvDTE80.DTE2.Mode { get { throw new NotImplementedException(); } }
        EnvDTE.ItemOperations EnvDTE80.DTE2.ItemOperations { get { throw new NotImplementedException(); } }
        EnvDTE.UndoContext EnvDTE80.DTE2.UndoContext { get { throw new NotImplementedException(); } }
        EnvDTE.Macros EnvDTE80.DTE2.Macros { get { throw new NotImplementedException(); } }
        object EnvDTE80.DTE2.ActiveSolutionProjects { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE80.DTE2.MacrosIDE { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.RegistryRoot { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE80.DTE2.Application { get { throw new NotImplementedException(); } }
        EnvDTE.ContextAttributes EnvDTE80.DTE2.ContextAttributes { get { throw new NotImplementedException(); } }
        EnvDTE.SourceControl EnvDTE80.DTE2.SourceControl { get { throw new NotImplementedException(); } }
        bool EnvDTE80.DTE2.SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Debugger EnvDTE80.DTE2.Debugger { get { throw new NotImplementedException(); } }
        string EnvDTE80.DTE2.Edition { get { throw new NotImplementedException(); } }
        EnvDTE80.ToolWindows EnvDTE80.DTE2.ToolWindows { get { throw new NotImplementedException(); } }
        void EnvDTE80.DTE2.Quit() { throw new NotImplementedException(); }
        object EnvDTE80.DTE2.GetObject(string Name) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE80.DTE2.OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.wizardResult EnvDTE80.DTE2.LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }
        string EnvDTE80.DTE2.SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
        uint EnvDTE80.DTE2.GetThemeColor(EnvDTE80.vsThemeColors Element) { throw new NotImplementedException(); }
        string EnvDTE.DTE.Name { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.FileName { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.Version { get { throw new NotImplementedException(); } }
        object EnvDTE.DTE.CommandBars { get { throw new NotImplementedException(); } }
        EnvDTE.Events EnvDTE.DTE.Events { get { throw new NotImplementedException(); } }
        EnvDTE.AddIns EnvDTE.DTE.AddIns { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.DTE.ActiveWindow { get { throw new NotImplementedException(); } }
        EnvDTE.vsDisplay EnvDTE.DTE.DisplayMode { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Commands EnvDTE.DTE.Commands { get { throw new NotImplementedException(); } }
        EnvDTE.Properties EnvDTE.DTE.get_Properties(string Category, string Page) { throw new NotImplementedException(); }
        EnvDTE.SelectedItems EnvDTE.DTE.SelectedItems { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.CommandLineArguments { get { throw new NotImplementedException(); } }
        bool EnvDTE.DTE.get_IsOpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.DTE EnvDTE.DTE.DTE { get { throw new NotImplementedException(); } }
        int EnvDTE.DTE.LocaleID { get { throw new NotImplementedException(); } }
        EnvDTE.WindowConfigurations EnvDTE.DTE.WindowConfigurations { get { throw new NotImplementedException(); } }
        EnvDTE.Documents EnvDTE.DTE.Documents { get { throw new NotImplementedException(); } }
        EnvDTE.Document EnvDTE.DTE.ActiveDocument { get { throw new NotImplementedException(); } }
        EnvDTE.Globals EnvDTE.DTE.Globals { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.FullName { get { throw new NotImplementedException(); } }
        bool EnvDTE.DTE.UserControl { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ObjectExtenders EnvDTE.DTE.ObjectExtenders { get { throw new NotImplementedException(); } }
        EnvDTE.Find EnvDTE.DTE.Find { get { throw new NotImplementedException(); } }
        EnvDTE.vsIDEMode EnvDTE.DTE.Mode { get { throw new NotImplementedException(); } }
        EnvDTE.ItemOperations EnvDTE.DTE.ItemOperations { get { throw new NotImplementedException(); } }
        EnvDTE.UndoContext EnvDTE.DTE.UndoContext { get { throw new NotImplementedException(); } }
        EnvDTE.Macros EnvDTE.DTE.Macros { get { throw new NotImplementedException(); } }
        object EnvDTE.DTE.ActiveSolutionProjects { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.DTE.MacrosIDE { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.RegistryRoot { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.DTE.Application { get { throw new NotImplementedException(); } }
        EnvDTE.ContextAttributes EnvDTE.DTE.ContextAttributes { get { throw new NotImplementedException(); } }
        EnvDTE.SourceControl EnvDTE.DTE.SourceControl { get { throw new NotImplementedException(); } }
        bool EnvDTE.DTE.SuppressUI { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.Debugger EnvDTE.DTE.Debugger { get { throw new NotImplementedException(); } }
        string EnvDTE.DTE.Edition { get { throw new NotImplementedException(); } }
        void EnvDTE.DTE.Quit() { throw new NotImplementedException(); }
        object EnvDTE.DTE.GetObject(string Name) { throw new NotImplementedException(); }
        EnvDTE.Window EnvDTE.DTE.OpenFile(string ViewKind, string FileName) { throw new NotImplementedException(); }
        EnvDTE.wizardResult EnvDTE.DTE.LaunchWizard(string VSZFile, ref object[] ContextParams) { throw new NotImplementedException(); }
        string EnvDTE.DTE.SatelliteDllPath(string Path, string Name) { throw new NotImplementedException(); }
    }

    [ComVisible(true)]
    public class Extensibility : EnvDTE.IVsExtensibility
    {
        private readonly Dte dte;

        public Extensibility(Dte dte)
        {
            this.dte = dte;
        }

        public EnvDTE.Globals GetGlobalsObject(object ExtractFrom)
        {
            return new DteGlobals(this.dte);
        }

        void EnvDTE.IVsExtensibility.get_Properties(EnvDTE.ISupportVSProperties pParent, object pdispPropObj, out EnvDTE.Properties ppProperties) { throw new NotImplementedException(); }
        EnvDTE.wizardResult EnvDTE.IVsExtensibility.RunWizardFile(string bstrWizFilename, System.IntPtr hwndOwner, ref object[] vContextParams) { throw new NotImplementedException(); }
        EnvDTE.TextBuffer EnvDTE.IVsExtensibility.Get_TextBuffer(object pVsTextStream, EnvDTE.IExtensibleObjectSite pParent) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.EnterAutomationFunction() { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.ExitAutomationFunction() { throw new NotImplementedException(); }
        int EnvDTE.IVsExtensibility.IsInAutomationFunction() { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.GetUserControl(out bool fUserControl) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.SetUserControl(bool fUserControl) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.SetUserControlUnlatched(bool fUserControl) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.LockServer(bool __MIDL_0010) { throw new NotImplementedException(); }
        int EnvDTE.IVsExtensibility.GetLockCount() { throw new NotImplementedException(); }
        bool EnvDTE.IVsExtensibility.TestForShutdown() { throw new NotImplementedException(); }
        EnvDTE.ConfigurationManager EnvDTE.IVsExtensibility.GetConfigMgr(object pIVsProject, uint itemid) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.FireMacroReset() { throw new NotImplementedException(); }
        EnvDTE.Document EnvDTE.IVsExtensibility.GetDocumentFromDocCookie(int lDocCookie) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.IsMethodDisabled(ref System.Guid pGUID, int dispid) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.SetSuppressUI(bool In) { throw new NotImplementedException(); }
        void EnvDTE.IVsExtensibility.GetSuppressUI(ref bool pOut) { throw new NotImplementedException(); }
    }

    [ComVisible(true)]
    public class DteGlobals : EnvDTE.Globals
    {
        private readonly Dte dte;

        public DteGlobals(Dte dte)
        {
            this.dte = dte;
        }

        public EnvDTE.DTE DTE { get { return this.dte; } }

        object EnvDTE.Globals.Parent { get { throw new NotImplementedException(); } }
        object EnvDTE.Globals.get_VariableValue(string VariableName) { throw new NotImplementedException(); }
        void EnvDTE.Globals.set_VariableValue(string VariableName, object value) { throw new NotImplementedException(); }
        bool EnvDTE.Globals.get_VariablePersists(string VariableName) { throw new NotImplementedException(); }
        void EnvDTE.Globals.set_VariablePersists(string VariableName, bool value) { throw new NotImplementedException(); }
        bool EnvDTE.Globals.get_VariableExists(string Name) { throw new NotImplementedException(); }
        object EnvDTE.Globals.VariableNames { get { throw new NotImplementedException(); } }
    }

    [ComVisible(true)]
    public class HostStatusBar : EnvDTE.StatusBar
    {
        public string Text { get; set; }

        public string ProgressLabel { get; private set; }

        public void Clear()
        {
            this.Text = string.Empty;
        }

        public void Progress(bool InProgress, string Label = "", int AmountCompleted = 0, int Total = 0)
        {
            this.ProgressLabel = InProgress ? string.Format("{0} {1}/{2}", Label, AmountCompleted, Total) : null;
        }

        EnvDTE.DTE EnvDTE.StatusBar.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.StatusBar.Parent { get { throw new NotImplementedException(); } }
        void EnvDTE.StatusBar.Animate(bool On, object AnimationType) { throw new NotImplementedException(); }
        void EnvDTE.StatusBar.SetXYWidthHeight(int X, int Y, int Width, int Height) { throw new NotImplementedException(); }
        void EnvDTE.StatusBar.SetLineColumnCharacter(int Line, int Column, int Character) { throw new NotImplementedException(); }
        void EnvDTE.StatusBar.Highlight(bool Highlight) { throw new NotImplementedException(); }
        bool EnvDTE.StatusBar.ShowTextUpdates(bool TextUpdates) { throw new NotImplementedException(); }
    }

    /// <summary>A window of the IDE (the main window, the Output window's frame): none is on screen here, so its handle is zero and the package's dialogs open without an owner.</summary>
    [ComVisible(true)]
    public class HostWindow : EnvDTE.Window
    {
        public IntPtr HWnd { get { return IntPtr.Zero; } }

        EnvDTE.Windows EnvDTE.Window.Collection { get { throw new NotImplementedException(); } }
        bool EnvDTE.Window.Visible { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        int EnvDTE.Window.Left { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        int EnvDTE.Window.Top { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        int EnvDTE.Window.Width { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        int EnvDTE.Window.Height { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.vsWindowState EnvDTE.Window.WindowState { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.vsWindowType EnvDTE.Window.Type { get { throw new NotImplementedException(); } }
        EnvDTE.LinkedWindows EnvDTE.Window.LinkedWindows { get { throw new NotImplementedException(); } }
        EnvDTE.Window EnvDTE.Window.LinkedWindowFrame { get { throw new NotImplementedException(); } }
        string EnvDTE.Window.Kind { get { throw new NotImplementedException(); } }
        string EnvDTE.Window.ObjectKind { get { throw new NotImplementedException(); } }
        object EnvDTE.Window.Object { get { throw new NotImplementedException(); } }
        object EnvDTE.Window.get_DocumentData(string bstrWhichData) { throw new NotImplementedException(); }
        EnvDTE.ProjectItem EnvDTE.Window.ProjectItem { get { throw new NotImplementedException(); } }
        EnvDTE.Project EnvDTE.Window.Project { get { throw new NotImplementedException(); } }
        EnvDTE.DTE EnvDTE.Window.DTE { get { throw new NotImplementedException(); } }
        EnvDTE.Document EnvDTE.Window.Document { get { throw new NotImplementedException(); } }
        object EnvDTE.Window.Selection { get { throw new NotImplementedException(); } }
        bool EnvDTE.Window.Linkable { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        string EnvDTE.Window.Caption { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        bool EnvDTE.Window.IsFloating { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        bool EnvDTE.Window.AutoHides { get { throw new NotImplementedException(); } set { throw new NotImplementedException(); } }
        EnvDTE.ContextAttributes EnvDTE.Window.ContextAttributes { get { throw new NotImplementedException(); } }
        void EnvDTE.Window.SetFocus() { throw new NotImplementedException(); }
        void EnvDTE.Window.SetKind(EnvDTE.vsWindowType eKind) { throw new NotImplementedException(); }
        void EnvDTE.Window.Detach() { throw new NotImplementedException(); }
        void EnvDTE.Window.Attach(System.IntPtr lWindowHandle) { throw new NotImplementedException(); }
        void EnvDTE.Window.Activate() { throw new NotImplementedException(); }
        void EnvDTE.Window.Close(EnvDTE.vsSaveChanges SaveChanges) { throw new NotImplementedException(); }
        void EnvDTE.Window.SetSelectionContainer(ref object[] Objects) { throw new NotImplementedException(); }
        void EnvDTE.Window.SetTabPicture(object Picture) { throw new NotImplementedException(); }
    }
}
