/*
 * Static helpers for a Visual Studio package. They build SOAP clients for the connector web
 * service, check the connector's version, unlock it with keys from Locking.GetKey and cache the
 * results in static fields. They also list solution projects through IVsSolution and DTE, convert
 * between Sitecore item paths and project file paths, show message dialogs and move work onto the
 * WPF UI thread. A service call usually goes through GetTdsServiceSoapClient, then
 * CheckClientVersion, which asks to install the connector through InstallSitecoreConnector when it
 * is missing or on the wrong version, and then CallServiceWrapper, which passes the cached unlock
 * key. Every caller shares the same static flags and caches, and their values carry over from one
 * call to the next.
 */
namespace SollaRo.SitecoreProject.VSIP.Utils;

using EnvDTE;
using EnvDTE80;

using SollaRo.Padlock;
using SollaRo.SitecoreCommon.Data.Fields;
using SollaRo.SitecoreProject.VSIP.Dialogs;
using SollaRo.SitecoreProject.VSIP.Hierarchy;
using SollaRo.SitecoreProject.VSIP.SitecoreConnector;
using Microsoft.VisualStudio;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Project.Automation;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio.Shell.Interop;

using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Runtime.InteropServices;
using System.ServiceModel;
using System.ServiceModel.Channels;
using System.Text;
using System.Threading;
using Process = System.Diagnostics.Process;
using Thread = System.Threading.Thread;
using System.Web;
using System.Windows;
using System.Windows.Forms;
using System.Windows.Threading;
using System.Xml;

using Application = System.Windows.Application;
using CheckBox = System.Windows.Forms.CheckBox;
using Control = System.Windows.Forms.Control;
using Image = System.Drawing.Image;
using ImageList = System.Windows.Forms.ImageList;
using MessageBox = System.Windows.Forms.MessageBox;
using Project = EnvDTE.Project;
using File = System.IO.File;
using Size = System.Drawing.Size;

using Interlocked = System.Threading.Interlocked;

internal static class Support
{
    #region Private Fields

    /// <summary>
    /// Version of this assembly, filled on first use by GetFileVersionInfo and compared against the
    /// version the connector reports.
    /// </summary>
    private static FileVersionInfo _fvi;
    /// <summary>
    /// Reset for each checked client in GetTdsServiceSoapClient. It is set the first time the
    /// endpoint is missing, so a second EndpointNotFoundException is rethrown instead of asking to
    /// install the connector again.
    /// </summary>
    private static bool _connectorNotFound;
    /// <summary>
    /// Limits the protocol error dialog in DisplayProtocolException to one showing for each
    /// GetTdsServiceSoapClient call, which clears it.
    /// </summary>
    private static bool _protocolExceptionShown;
    /// <summary>
    /// Keeps the incompatible NuGet package dialog to one showing until ResetNugetPackageMessages
    /// clears it; the output window message is still written each time.
    /// </summary>
    private static bool _nugetIncompatibleMessageShown;
    /// <summary>
    /// Set together by SetHelpContext and formatted into the help URL by ShowHelp. Both are null
    /// until the first SetHelpContext call.
    /// </summary>
    private static string _helpKey;
    private static string _helpSubKey;
    /// <summary>
    /// Holds web URL plus access guid strings whose version and guid checks have passed, so those
    /// checks run once per server. It is cleared by ClearConnectorVersionCache and
    /// InstallSitecoreConnector.
    /// </summary>
    private static readonly HashSet<string> _correctVersionUrl = new HashSet<string>();
    private static readonly Dictionary<string, string> _projectKeys = new Dictionary<string, string>();

    #endregion

    #region Internal Methods

    /// <summary>
    /// Win32 SendMessage, called in this class from SetState.
    /// </summary>
    [DllImport("user32.dll", CharSet = CharSet.Auto)]
    private static extern IntPtr SendMessage(IntPtr hWnd, uint Msg, IntPtr w, IntPtr l);

    /// <summary>
    /// Sends message 1040 to the bar's window with the state's integer value as wParam and zero as
    /// lParam. Reading Handle creates the window handle if it does not exist yet.
    /// </summary>
    public static void SetState(this ProgressBar pBar, ProgressBarState state) => SendMessage(pBar.Handle, 1040, (IntPtr)((int)state), IntPtr.Zero);

    #endregion

    #region Sitecore Related

    /// <summary>
    /// Forces the next checked GetTdsServiceSoapClient call for any URL to query the connector
    /// version and access guid again.
    /// </summary>
    internal static void ClearConnectorVersionCache()
    {
        _correctVersionUrl.Clear();
    }

    internal static TdsServiceSoapClient GetTdsServiceSoapClient(this SitecoreProjectNode project, bool checkVersion = true)
    {
        return GetTdsServiceSoapClient(project.SitecoreWebUrl, project.SitecoreAccessGuid, project, checkVersion);
    }

    /// <summary>
    /// Builds a client for sitecoreWebUrl and, when checkVersion is true, checks the connector's
    /// version and access guid once per URL and guid pair. Missing or mismatched connectors can
    /// bring up install prompts, which may throw AbortConnectionException.
    /// </summary>
    internal static TdsServiceSoapClient GetTdsServiceSoapClient(string sitecoreWebUrl, string sitecoreAccessGuid, SitecoreProjectNode project, bool checkVersion = true)
    {
        // A blank URL fails before any binding or client is built.
        if (String.IsNullOrWhiteSpace(sitecoreWebUrl))
        {
            throw new ApplicationException(Resources.PleaseSetTheSitecoreUrl);
        }

        // Lets a protocol error dialog appear once during this connection attempt.
        _protocolExceptionShown = false;
        string assemblyLocation = Assembly.GetExecutingAssembly().Location;
        CustomConfigChannelFactory<TdsServiceSoapChannel> factory = new CustomConfigChannelFactory<TdsServiceSoapChannel>(string.Format("{0}.config", assemblyLocation), new Uri(string.Format("{0}/_DEV/TdsService.asmx", sitecoreWebUrl)));

        // The cast expects the configured binding to be a BasicHttpBinding. An https URL, matched
        // without regard to case, switches it to transport security.
        if (sitecoreWebUrl.StartsWith("https://", StringComparison.OrdinalIgnoreCase))
        {
            ((BasicHttpBinding)factory.Endpoint.Binding).Security.Mode = BasicHttpSecurityMode.Transport;
        }

        TdsServiceSoapClient client = new TdsServiceSoapClient(factory.Endpoint.Binding, factory.Endpoint.Address);
        // Sends the Windows credentials of the user running the process.
        client.ClientCredentials.Windows.ClientCredential = CredentialCache.DefaultNetworkCredentials;

        // With checkVersion false the client is returned without contacting the server.
        if (checkVersion)
        {
            // Allows CheckClientVersion to offer the connector install once during this call.
            _connectorNotFound = false;
            string urlKey = sitecoreWebUrl + sitecoreAccessGuid;
            if (!_correctVersionUrl.Contains(urlKey))
            {
                try
                {
                    // Passing retry true lets a failed check offer a connector upgrade.
                    if (CheckClientVersion(client, project, true))
                    {
                        // The guid is checked only after the version matches. The prompt either
                        // reinstalls the connector or throws AbortConnectionException.
                        if (client.CheckAccessGuid(sitecoreAccessGuid) == false)
                        {
                            // The access guid doesn't match the installed connector. Ask that it be reinstalled.
                            ShowInvalidSitecoreAccessGuid(project);
                        }

                        // Added after a reinstall as well, because InstallSitecoreConnector clears
                        // the set before this line runs.
                        _correctVersionUrl.Add(urlKey);
                    }
                    else
                    {
                        // A false result becomes an ApplicationException, which the next catch
                        // rethrows as it is.
                        throw new ApplicationException(Resources.ExceptionGettingServiceVersion);
                    }
                }
                catch (ApplicationException)
                {
                    // Application and abort exceptions pass through without the network warning
                    // below.
                    throw;
                }
                catch (AbortConnectionException)
                {
                    throw;
                }
                catch (Exception ex)
                {
                    // Any other failure, including a second EndpointNotFoundException from
                    // CheckClientVersion, shows the network warning before it is rethrown.
                    ShowMessage(Resources.NetworkErrorDuringSync, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    throw ex;
                }
            }
        }

        return client;
    }

    public static bool CompareConnectorVersions(VersionInfo connectorVersion, FileVersionInfo localVersion)
    {
        if (connectorVersion.MajorVersion == localVersion.FileMajorPart &&
            connectorVersion.MinorVersion == localVersion.FileMinorPart &&
            connectorVersion.FileBuild == localVersion.FileBuildPart)
        {
            return true;
        }

        return false;
    }

    /// <summary>
    /// Returns true when the connector's version matches this assembly's, unlocking the connector
    /// first when the service answers with a fault that carries a Code. When retry is true and the
    /// check fails, the upgrade dialog's result is returned. The catch order runs from the most
    /// specific type to CommunicationException, because EndpointNotFoundException,
    /// ProtocolException and FaultException all derive from it.
    /// </summary>
    private static bool CheckClientVersion(TdsServiceSoapClient client, SitecoreProjectNode project, bool retry)
    {
        bool result = false;

        try
        {
            // If this first Version call succeeds, no unlock key is stored, and CallServiceWrapper
            // will later pass a null key.
            VersionInfo connector = client.Version();
            FileVersionInfo vsVersion = GetFileVersionInfo();
            result = CompareConnectorVersions(connector, vsVersion);
        }
        catch (EndpointNotFoundException)
        {
            // The connector could not be found. Ask that it be installed.
            if (_connectorNotFound)
            {
                // If we have already given them the opportunity to install the connector,
                // don't loop around.
                throw;
            }

            // Set before the prompt so that, if the endpoint is still missing after the install,
            // the recursive call below rethrows instead of prompting again.
            _connectorNotFound = true;
            if (ShowMessage(string.Format(Resources.ConnectorNotFound, client.Endpoint.Address.Uri), MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
            {
                InstallSitecoreConnector(project);
            }
            else
            {
                // Cancel ends the whole connection attempt.
                throw new AbortConnectionException();
            }

            // After installing the connector, try the client version.
            return CheckClientVersion(client, project, true);
        }
        catch (ProtocolException ex)
        {
            // Unable to connect via VS.Net.
            DisplayProtocolException(ex);
            // A protocol error returns false without offering a connector upgrade.
            retry = false;
        }
        catch (FaultException ex)
        {
            // The connector requires an access code. Try to unlock the connector.
            MessageFault f = ex.CreateMessageFault();
            // A fault with no detail leaves result false, which leads to the upgrade dialog when
            // retry is true.
            if (f != null && f.HasDetail)
            {
                // Only the "Code" entry of the fault detail is used here.
                Dictionary<string, string> d = ExtractCodeFromException(f);
                if (d.ContainsKey("Code"))
                {
                    string key = d["Code"];

                    try
                    {
                        // Turns the connector's code into the key that Unlock accepts, then asks
                        // for the version again through the now unlocked client.
                        string ackKey = Locking.GetKey(key);
                        client.Unlock(ackKey);
                        VersionInfo connector = client.Version();
                        FileVersionInfo vsVersion = GetFileVersionInfo();

                        if (CompareConnectorVersions(connector, vsVersion))
                        {
                            result = true;
                            // The key is stored only when the versions match. On a mismatch the
                            // warning below is written and result stays false, so the upgrade
                            // dialog follows when retry is true.
                            _projectKeys[client.Endpoint.Address.Uri.AbsolutePath] = ackKey;
                        }
                        else
                        {
                            // The connector is on the wrong version. Upgrade the connector.
                            ExtensibilitySupport.WriteMessageToOutputWindow(Resources.WarningVersionMismatchInConnector, connector.MajorVersion, connector.MinorVersion, connector.FileBuild, connector.FileRevision, vsVersion.FileMajorPart, vsVersion.FileMinorPart, vsVersion.FileBuildPart, vsVersion.FilePrivatePart);
                        }
                    }
                    catch (FaultException ex2)
                    {
                        // The unlock code may have changed in the meantime, so retry once with the new code.
                        if (retry)
                        {
                            // The numbered "Unlock failed" messages tell apart three cases: retry
                            // already used, no Code in the second fault, or the same code returned
                            // again.
                            f = ex2.CreateMessageFault();
                            ExtensibilitySupport.WriteMessageToOutputWindow("Retrying lock because code didn't match.");
                            d = ExtractCodeFromException(f);
                            if (d.ContainsKey("Code"))
                            {
                                string key2 = d["Code"];
                                // A repeated identical code means the computed key was rejected,
                                // so there is no second unlock attempt.
                                if (key2 != key)
                                {
                                    // The new key is stored before the recursive check, because
                                    // that check may succeed through its first Version call, which
                                    // stores nothing.
                                    _projectKeys[client.Endpoint.Address.Uri.AbsolutePath] = Locking.GetKey(key2);
                                    client.Unlock(_projectKeys[client.Endpoint.Address.Uri.AbsolutePath]);
                                    // retry false stops the recursion after this one attempt.
                                    return CheckClientVersion(client, project, false);
                                }

                                ExtensibilitySupport.WriteMessageToOutputWindow("Unlock failed 3");
                                ExtensibilitySupport.WriteExceptionToOutputWindow(ex2);
                            }
                            else
                            {
                                ExtensibilitySupport.WriteMessageToOutputWindow("Unlock failed 2");
                                ExtensibilitySupport.WriteExceptionToOutputWindow(ex2);
                            }
                        }
                        else
                        {
                            ExtensibilitySupport.WriteMessageToOutputWindow("Unlock failed 1");
                            ExtensibilitySupport.WriteExceptionToOutputWindow(ex2);
                        }
                    }
                    catch (Exception ex2)
                    {
                        // Any other failure during the unlock is logged, and result stays false.
                        ExtensibilitySupport.WriteExceptionToOutputWindow(ex2);
                    }
                }
                else
                {
                    ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
                }
            }
        }
        catch (CommunicationException ex)
        {
            // Some other communication error occurred. Display the message.
            ShowMessage(ex.Message, MessageBoxButtons.OK, MessageBoxIcon.Error);
            // Catches communication failures not covered by the more specific catches above. The
            // error dialog is shown and no upgrade is offered.
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            retry = false;
        }
        catch (TimeoutException ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            // A timeout returns false at once, skipping the upgrade prompt even when retry is
            // true.
            return false;
        }
        catch (Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

        // Reached on a version mismatch, a fault without a usable code, or a logged general
        // exception.
        if (!result && retry)
        {
            // The connector is on the wrong version or otherwise needs to be upgraded.
            return ShowUpgradeConnectorDialog(client, project);
        }

        return result;
    }

    internal static void ResetNugetPackageMessages() => _nugetIncompatibleMessageShown = false;

    /// <summary>
    /// A project on a NuGet package of the wrong version cannot be fixed by installing the
    /// connector, so it warns and aborts. Otherwise it offers the install, then checks again once
    /// with retry false. Cancel throws AbortConnectionException in both branches.
    /// </summary>
    private static bool ShowUpgradeConnectorDialog(TdsServiceSoapClient client, SitecoreProjectNode project)
    {
        if (project.IsUsingNuGetPackage() && project.IsNuGetPackageVersionCorrect() == false)
        {
            string warning = string.Format(Resources.WarningIncompatibleProjectNuGetPackage, project.Caption);
            ExtensibilitySupport.WriteMessageToOutputWindow(warning);

            if (_nugetIncompatibleMessageShown == false)
            {
                ShowMessage(warning, MessageBoxButtons.OK, MessageBoxIcon.Warning);
                _nugetIncompatibleMessageShown = true;
            }

            // Thrown even when the dialog is suppressed, so each later connection attempt stops
            // here too.
            throw new AbortConnectionException();
        }

        if (ShowMessage(Resources.ConnectorWrongVersion, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
        {
            InstallSitecoreConnector(project);

            // After installing the connector, try the client version. Turn off retry to avoid a loop.
            return CheckClientVersion(client, project, false);
        }
        else
        {
            throw new AbortConnectionException();
        }
    }
    #endregion

    #region Project Methods

    /// <summary>
    /// sourceWebProject is expected as "&lt;guid&gt;|…". The text before the first '|' must parse
    /// as a Guid; otherwise the constructor throws. If the solution has no project with that Guid,
    /// ThrowOnFailure throws. With no '|' or no solution service, only WebProject is set.
    /// </summary>
    internal static ProjectPaths GetProjectPaths(ProjectNode node, string sourceWebProject)
    {
        ProjectPaths result = new ProjectPaths();
        result.WebProject = sourceWebProject;
        if (!String.IsNullOrEmpty(sourceWebProject))
        {
            IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;
            if (solution != null)
            {
                int i = sourceWebProject.IndexOf("|");
                if (i != -1)
                {
                    Guid tempGuid = new Guid(sourceWebProject.Substring(0, i));
                    result.ProjectId = tempGuid;

                    IVsHierarchy hierarchyItem = null;
                    ErrorHandler.ThrowOnFailure(solution.GetProjectOfGuid(ref tempGuid, out hierarchyItem));

                    object tempProjectObject = null;
                    // Gets the DTE Project behind the hierarchy; if there is none, only ProjectId
                    // is filled.
                    hierarchyItem.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out tempProjectObject);
                    Project tempProject = tempProjectObject as Project;

                    if (tempProject != null)
                    {
                        string projectPath = tempProject.Properties.Item("FullPath").Value as string;
                        if (projectPath != null)
                        {
                            // For a project file "Web.csproj" this gives VirtualPath
                            // "/Web.csproj".
                            result.VirtualPath = string.Format("/{0}", Path.GetFileName(tempProject.FileName));

                            // Both folders get a trailing backslash so that MakeRelativeUri treats
                            // them as directories rather than files.
                            string solutionFolder = node.ProjectFolder;
                            if (!solutionFolder.EndsWith("\\"))
                            {
                                solutionFolder = string.Format("{0}\\", solutionFolder);
                            }

                            if (!projectPath.EndsWith("\\"))
                            {
                                projectPath = string.Format("{0}\\", projectPath);
                            }

                            Uri solutionFolderUri = new Uri(string.Format("file://{0}", solutionFolder));
                            Uri projectPathUri = new Uri(string.Format("file://{0}", projectPath));
                            // For example, with ProjectFolder C:\src\Tds and FullPath C:\src\Web,
                            // the relative URI is "../Web/", which becomes the PhysicalPath
                            // "..\Web" after the slashes are swapped and the trailing one is
                            // trimmed.
                            Uri relativePath = solutionFolderUri.MakeRelativeUri(projectPathUri);

                            result.PhysicalPath = relativePath.OriginalString.Replace("/", "\\");
                            if (result.PhysicalPath.EndsWith("\\"))
                            {
                                result.PhysicalPath = result.PhysicalPath.Substring(0, result.PhysicalPath.Length - 1);
                            }
                        }
                    }
                }
            }
        }

        return result;
    }

    /// <summary>
    /// The factory GUID is formatted with braces ("b"), matching the form compared against
    /// dteProject.Kind without regard to case.
    /// </summary>
    internal static Dictionary<string, ProjectInfo> GetAllTdsProjects() => GetAllProjects(GuidList.guidSitecoreProjectFactory.ToString("b"));

    internal static Dictionary<string, ProjectInfo> GetAllProjects(Guid kindId) => GetAllProjects(kindId.ToString("b"));

    /// <summary>
    /// Lists every project in the solution, one hierarchy at a time, optionally keeping only those
    /// whose Kind equals kindFilter without regard to case. Keys are project names. On a name clash
    /// the later project is keyed by its UniqueName. If that key is also taken, Add throws and the
    /// catch logs and skips the project.
    /// </summary>
    internal static Dictionary<String, ProjectInfo> GetAllProjects(string kindFilter = null)
    {
        Dictionary<String, ProjectInfo> result = new Dictionary<string, ProjectInfo>();
        IVsSolution solution = Package.GetGlobalService(typeof(SVsSolution)) as IVsSolution;

        if (solution != null)
        {
            uint grfEnumFlags = (uint)__VSENUMPROJFLAGS.EPF_ALLPROJECTS;

            Guid rguidEnumOnlyThisType = Guid.Empty;

            IEnumHierarchies enumerator = null;
            // Guid.Empty here means no filter by type; filtering is done on Kind below.
            ErrorHandler.ThrowOnFailure(solution.GetProjectEnum(grfEnumFlags, ref rguidEnumOnlyThisType, out enumerator));

            IVsHierarchy[] rgelt = new IVsHierarchy[1];
            uint actualFetched;

            int hr = 0;
            do
            {
                hr = enumerator.Next(1, rgelt, out actualFetched);
                // The loop ends when Next returns anything other than S_OK or fetches no item.
                if (hr == VSConstants.S_OK && actualFetched == 1)
                {
                    try
                    {
                        Guid projectId;
                        solution.GetGuidOfProject(rgelt[0], out projectId);

                        object project = null;
                        rgelt[0].GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out project);
                        EnvDTE.Project dteProject = project as EnvDTE.Project;
                        // Hierarchies with no DTE Project automation object are skipped.
                        if (dteProject != null)
                        {
                            string key = dteProject.UniqueName;
                            string caption = dteProject.Name;
                            if (string.IsNullOrEmpty(kindFilter) || dteProject.Kind.ToUpper() == kindFilter.ToUpper())
                            {
                                Guid type;
                                // An unparsable Kind leaves Type as Guid.Empty.
                                Guid.TryParse(dteProject.Kind, out type);

                                if (result.ContainsKey(caption))
                                {
                                    caption = key;
                                }

                                result.Add(caption, new ProjectInfo() { UniqueName = key, ProjectId = projectId, Project = dteProject, Type = type });
                            }
                        }
                    }
                    catch (Exception ex)
                    {
                        ExtensibilitySupport.WriteMessageToOutputWindow("Exception {0}({1}) getting project list.", ex.Message, ex.GetType().Name);
                    }
                }
            }
            while (hr == VSConstants.S_OK && actualFetched == 1);
        }

        return result;
    }

    /// <summary>
    /// With onlyWebProjects true, keeps projects that list the extender "WebApplication"; a project
    /// whose extender names throw is logged and left out. With false, keeps projects whose Kind
    /// equals one of the two GUIDs compared below, without regard to case. The returned dictionary
    /// uses the same keys as GetAllProjects.
    /// </summary>
    internal static Dictionary<string, ProjectInfo> GetWebProjects(bool onlyWebProjects)
    {
        Dictionary<string, ProjectInfo> allProjects = GetAllProjects((string)null);
        Dictionary<string, ProjectInfo> webProjects = new Dictionary<string, ProjectInfo>();
        foreach (KeyValuePair<string, ProjectInfo> pair in allProjects)
        {
            Project p = pair.Value.Project;

            if (onlyWebProjects)
            {
                try
                {
                    if (p.ExtenderNames is string[])
                    {
                        foreach (string n in (string[])p.ExtenderNames)
                        {
                            if (n == "WebApplication")
                            {
                                if (onlyWebProjects)
                                {
                                    webProjects.Add(pair.Key, pair.Value);
                                    break;
                                }
                            }
                        }
                    }
                }
                catch (Exception ex)
                {
                    ExtensibilitySupport.WriteMessageToOutputWindow("Project {0} threw exception {1} getting externder names", p.Name, ex.Message);
                }
            }
            else if (p.Kind.ToUpper() == "{FAE04EC0-301F-11D3-BF4B-00C04F79EFBC}" || p.Kind.ToUpper() == "{F184B08F-C81C-45F6-A57F-5ABD9991F28F}")
            {
                webProjects.Add(pair.Key, pair.Value);
            }
        }

        return webProjects;
    }

    #endregion

    #region Fault Methods

    /// <summary>
    /// Reads the fault detail as a flat run of simple elements and maps each element's local name
    /// to its text; for example, &lt;Code&gt;abc&lt;/Code&gt; gives {"Code": "abc"}.
    /// ReadElementString moves the reader past each element. A repeated element name makes
    /// Dictionary.Add throw.
    /// </summary>
    private static Dictionary<string, string> ExtractCodeFromException(MessageFault fault)
    {
        Dictionary<string, string> dict = new Dictionary<string, string>();

        using (XmlDictionaryReader reader = fault.GetReaderAtDetailContents())
        {
            while (!reader.EOF)
            {
                if (reader.NodeType != XmlNodeType.EndElement)
                {
                    dict.Add(reader.LocalName, reader.ReadElementString());
                }
                else
                {
                    reader.ReadEndElement();
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Runs the MSBuild target "InstallConnector" on the UI thread, using config as the build
    /// configuration when one is given. On failure with displayMessage true, it shows the error
    /// with help code 10011 and throws AbortConnectionException; otherwise it returns whether the
    /// build did not fail.
    /// </summary>
    internal static bool InstallSitecoreConnector(SitecoreProjectNode project, bool displayMessage = true, string config = "")
    {
        // Reset our object cache, because the connector version may have changed.
        _correctVersionUrl.Clear();

        // Stays Failed if the build throws while running from another thread, because
        // InvokeOnUIThread logs that exception instead of passing it on.
        MSBuildResult result = MSBuildResult.Failed;
        DispatchToUIThread(() =>
        {
            IVsOutputWindowPane outputWindow = ExtensibilitySupport.GetVsBuildOutputWindow();
            if (string.IsNullOrEmpty(config))
            {
                result = project.Build("InstallConnector", outputWindow);
            }
            else
            {
                result = project.Build(config, outputWindow, "InstallConnector");
            }
        });

        if (result == MSBuildResult.Failed)
        {
            if (displayMessage)
            {
                // Display an error message to the user.
                ShowErrorMessage(Resources.ConnectorInstallFailure, MessageBoxButtons.OK, 10011);
                throw new AbortConnectionException();
            }
        }

        return result != MSBuildResult.Failed;
    }

    /// <summary>
    /// Cached after the first call; later calls return the same instance.
    /// </summary>
    internal static FileVersionInfo GetFileVersionInfo()
    {
        if (_fvi == null)
        {
            _fvi = FileVersionInfo.GetVersionInfo(Assembly.GetExecutingAssembly().Location);
        }

        return _fvi;
    }

    /// <summary>
    /// OK reinstalls the connector, which throws AbortConnectionException if that build fails;
    /// Cancel throws it directly.
    /// </summary>
    internal static void ShowInvalidSitecoreAccessGuid(SitecoreProjectNode project)
    {
        if (ShowMessage(Resources.WarningInvalidAccessGuid, MessageBoxButtons.OKCancel, MessageBoxIcon.Warning) == DialogResult.OK)
        {
            InstallSitecoreConnector(project);
        }
        else
        {
            throw new AbortConnectionException();
        }
    }

    /// <summary>
    /// Adapts an action to the generic wrapper by returning null as a string result.
    /// </summary>
    internal static void CallServiceWrapper(TdsServiceSoapClient client, SitecoreProjectNode project, Action<string> clientCall)
    {
        CallServiceWrapper<string>(client, project, (key) =>
        {
            clientCall(key);

            // Return a null.
            return null;
        });
    }

    /// <summary>
    /// Runs clientCall with the stored unlock key for this endpoint path. If no key is stored, the
    /// client key is reset and the connector is checked first; the check's result is ignored, but
    /// its exceptions propagate. A fault that carries a Code yields a new key, an unlock and one
    /// more call; a second fault propagates.
    /// </summary>
    internal static T CallServiceWrapper<T>(TdsServiceSoapClient client, SitecoreProjectNode project, Func<string, T> clientCall)
    {
        if (!_projectKeys.ContainsKey(client.Endpoint.Address.Uri.AbsolutePath))
        {
            client.ResetKey();
            CheckClientVersion(client, project, true);
        }

        // A connector that asked for no unlock (CheckClientVersion stored no key) takes calls without one.
        string key;
        _projectKeys.TryGetValue(client.Endpoint.Address.Uri.AbsolutePath, out key);
        try
        {
            // key is null when the connector did not ask to be unlocked.
            return clientCall(key);
        }
        catch (FaultException ex)
        {
            // We may get a fault if the Sitecore connector has been upgraded since the last time we called it.
            MessageFault f = ex.CreateMessageFault();
            if (f != null && f.HasDetail)
            {
                Dictionary<string, string> d = ExtractCodeFromException(f);
                if (d.ContainsKey("Code"))
                {
                    key = Locking.GetKey(d["Code"]);
                    _projectKeys[client.Endpoint.Address.Uri.AbsolutePath] = key;
                    client.Unlock(key);
                    // Only one repeat is made; a fault from this call reaches the caller.
                    return clientCall(key);
                }
                else
                {
                    throw;
                }
            }
            else
            {
                throw;
            }
        }
    }

    /// <summary>
    /// Cuts at the last backslash or slash. "/sitecore/content/Home" gives "/sitecore/content",
    /// while "Home" and "/sitecore" both give "".
    /// </summary>
    internal static String GetParentPath(this String itemPath)
    {
        int index = Math.Max(itemPath.LastIndexOf("\\"), itemPath.LastIndexOf("/"));

        if (index == -1)
        {
            return "";
        }
        else
        {
            return itemPath.Remove(index);
        }
    }

    #endregion

    #region Item Methods

    /// <summary>
    /// Walks the Sitecore tree below parentNode depth first. New children are created with the
    /// parent's deployment settings and full child synchronization; existing nodes are refreshed.
    /// Consecutive children with the same name are handled once. A FaultException while creating a
    /// node clears the version cache, warns, and skips that child and everything below it.
    /// </summary>
    internal static void RecursiveGetSitecoreItems(IVsUIHierarchyWindow uiWindow, SitecoreProjectNode project, SitecoreItemNode parentNode, TdsServiceSoapClient client, string sitecoreAccessGuid)
    {
        // Converts the node's project path back into the path the server expects.
        string path = MakeSitecorePath(parentNode.SitecorePath);

        string lastName = null;
        foreach (ChildItem childItem in client.GetChildren(project.SitecoreDatabase, sitecoreAccessGuid, path))
        {
            // Compares only with the previous child, so a repeated name that is not adjacent is
            // processed again and matches the existing node.
            if (childItem.Name != lastName)
            {
                lastName = childItem.Name;
                SitecoreItemNode result = FindChildByCaption(parentNode, childItem.Name) as SitecoreItemNode;
                if (result == null)
                {
                    // Need to add it
                    try
                    {
                        string projectPath = BuildProjectPath(parentNode, childItem.Name);
                        result = project.CreateSitecoreItemNode(projectPath, childItem.Icon, parentNode);
                    }
                    catch (FaultException fex)
                    {
                        ClearConnectorVersionCache();
                        ExtensibilitySupport.WriteExceptionToOutputWindow(fex);
                        MessageFault f = fex.CreateMessageFault();
                        // Uses the fault's Actor when it has one, and the exception message
                        // otherwise.
                        ShowMessage(string.Format(Resources.ExceptionGettingSitecoreItems, string.IsNullOrEmpty(f.Actor) ? fex.Message : f.Actor, parentNode.SitecorePath + "/" + childItem.Name), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                        continue;
                    }

                    result.ChildItemSynchronization = ChildItemSynchronizationOptions.KeepAllChildrenSynchronized;
                    result.ItemDeployment = parentNode.ItemDeployment;
                    result.ExcludeItemFrom = parentNode.ExcludeItemFrom;
                }
                else
                {
                    result.RefreshSitecoreInfo();
                }

                // Get any children.
                RecursiveGetSitecoreItems(uiWindow, project, result, client, sitecoreAccessGuid);
                uiWindow.ExpandItem(project.ProjectMgr, result.ID, EXPANDFLAGS.EXPF_CollapseFolder);
                result.SetProperty(-2035, false);
            }
        }
    }

    /// <summary>
    /// For an item parent, strips ".item" from its include, turns "%2524" into "%24", appends the
    /// name and converts the result. For example, "sitecore\content.item" plus "Home" gives
    /// "sitecore\content\Home.item". Any other parent is treated as the root, so "Home" gives
    /// "sitecore\Home.item".
    /// </summary>
    internal static string BuildProjectPath(this HierarchyNode parentNode, string itemName)
    {
        if (parentNode is SitecoreItemNode)
        {
            string path = ((SitecoreItemNode)parentNode).ItemNode.Item.EvaluatedInclude;

            // Strip the extension if there is one.
            if (path.EndsWith(".item"))
            {
                path = path.Remove(path.Length - 5);
            }

            // Dollar signs need to be decoded.
            path = path.Replace("%2524", "%24");

            return MakeProjectItemPath(path + "/" + itemName);
        }
        else
        {
            // Sitecore always starts with /sitecore at the root.
            return MakeProjectItemPath("/sitecore/" + itemName);
        }
    }

    /// <summary>
    /// Linear search over the direct children, comparing with ToLower. The first match wins, and
    /// null means no match.
    /// </summary>
    internal static HierarchyNode FindChildByCaption(HierarchyNode node, string caption)
    {
        caption = caption.ToLower();
        for (HierarchyNode child = node.FirstChild; child != null; child = child.NextSibling)
        {
            if (child.Caption.ToLower() == caption)
            {
                return child;
            }
        }

        return null;
    }

    /// <summary>
    /// For example, "sitecore\content\Ho%2524me" has its slashes swapped, URL-decodes to
    /// "/sitecore/content/Ho%24me", and then becomes "/sitecore/content/Ho$me". UrlDecode also
    /// turns '+' into a space. Everything from the first "SitecoreName" onward is removed.
    /// </summary>
    internal static string MakeSitecorePath(this string path)
    {
        path = path.Replace(@"\", "/");
        path = HttpUtility.UrlDecode(path);
        path = MakeSitecoreItemName(path);
        if (!path.StartsWith("/"))
        {
            path = "/" + path;
        }

        // Commonly the name of the item has been appended to the path
        // this method expects the path without the item name, so we will want to trim off the extra portion
        int index = path.IndexOf("SitecoreName");
        if (index != -1)
        {
            path = path.Remove(index);
        }

        return path;
    }

    /// <summary>
    /// Reverses MakeProjectFolderName: "#Asterisk" becomes "*" and "%24" becomes "$".
    /// </summary>
    internal static string MakeSitecoreItemName(string itemName)
    {
        itemName = itemName.Replace("#Asterisk", "*");
        itemName = itemName.Replace("%24", "$");
        return itemName;
    }

    /// <summary>
    /// Order matters: '$' first becomes "%24", and the '%' step then turns it into "%2524", so
    /// "a$b" gives "a%2524b". Any '%' already present becomes "%25".
    /// </summary>
    internal static string MakeBuildEncodedPath(this string itemName)
    {
        itemName = itemName.Replace("*", "#Asterisk");
        itemName = itemName.Replace("$", "%24");
        itemName = itemName.Replace("%", "%25");
        return itemName;
    }

    /// <summary>
    /// Same as MakeBuildEncodedPath without escaping '%': "a$b*" gives "a%24b#Asterisk".
    /// </summary>
    internal static string MakeProjectFolderName(this string itemName)
    {
        itemName = itemName.Replace("*", "#Asterisk");
        itemName = itemName.Replace("$", "%24");
        return itemName;
    }

    /// <summary>
    /// Adds the extension unless the path already ends with it, swaps slashes for backslashes,
    /// encodes '$' and '*', and drops one leading backslash. "/sitecore/content/Ho$me" gives
    /// "sitecore\content\Ho%24me.item".
    /// </summary>
    internal static string MakeProjectItemPath(this string sitecoreItemPath, string fileExtension = ".item")
    {
        if (!sitecoreItemPath.EndsWith(fileExtension))
        {
            sitecoreItemPath += fileExtension;
        }

        sitecoreItemPath = sitecoreItemPath.Replace("/", "\\");
        sitecoreItemPath = sitecoreItemPath.Replace("$", "%24");
        sitecoreItemPath = sitecoreItemPath.Replace("*", "#Asterisk");

        if (sitecoreItemPath.StartsWith("\\"))
        {
            sitecoreItemPath = sitecoreItemPath.Substring(1);
        }

        return sitecoreItemPath;
    }

    /// <summary>
    /// Returns true when the caller may go on: the URL is set and the user is marked as logged in,
    /// or the user declined the prompt. OK opens the login page in the browser, marks the project
    /// as logged in without checking it, and returns false so the user retries the action. A
    /// missing URL returns false after its error dialog.
    /// </summary>
    internal static bool CheckForSitecoreLogin(SitecoreProjectNode project)
    {
        if (CheckForSitecoreWebUrl(project))
        {
            if (!project.HasUserLoggedIntoSitecore)
            {
                // We haven't checked, and these actions require a user based token. Suggest that they log in...
                if (ShowMessage("You may not have logged into sitecore yet. \nPlease click OK and enter your credential into the login screen if you need to login.\nAfter logging in, you will need to retry the your last action", MessageBoxButtons.OKCancel, MessageBoxIcon.Error) == DialogResult.OK)
                {
                    // User clicked OK, so we want then to go to the browser and login by going to the login page.
                    ExtensibilitySupport.GetDTE2().ExecuteCommand("View.WebBrowser", string.Format(@"""{0}/sitecore/login""", project.SitecoreWebUrl));
                    project.HasUserLoggedIntoSitecore = true;
                    return false;
                }
                else
                {
                    return true;
                }
            }

            return true;
        }
        else
        {
            return false;
        }
    }

    internal static bool CheckForSitecoreWebUrl(SitecoreProjectNode project)
    {
        if (String.IsNullOrEmpty(project.SitecoreWebUrl))
        {
            ShowMessage(Resources.PleaseSetTheSitecoreUrl, MessageBoxButtons.OK, MessageBoxIcon.Error);
            return false;
        }

        return true;
    }

    /// <summary>
    /// Builds Name, then ".Language" if Language is not null, then ".Version" if a version is set.
    /// Name "Title", Language "en" and Version 2 give "Title.en.2". An empty Language counts as
    /// present, giving "Title." when there is no version. With includeId, the ID is appended with
    /// no separator.
    /// </summary>
    internal static string CreateFullyQualifiedFieldName(Field field, bool includeId)
    {
        string fqName = null;

        if (field.Language == null && !field.Version.HasValue)
        {
            fqName = field.Name;
        }
        else if (field.Language == null)
        {
            fqName = $"{field.Name}.{field.Version}";
        }
        else if (!field.Version.HasValue)
        {
            fqName = $"{field.Name}.{field.Language}";
        }
        else
        {
            fqName = $"{field.Name}.{field.Language}.{field.Version}";
        }

        if (includeId)
        {
            fqName += field.ID;
        }

        return fqName;
    }

    /// <summary>
    /// Writes "&lt;ProjectFolder&gt;\&lt;ProjectFile&gt;.user" from the embedded default text only
    /// if the file is missing, leaving an existing file untouched, and returns that path either
    /// way.
    /// </summary>
    internal static string CreatePerUserFile(SitecoreProjectNode  project)
    {
        // See if the perUser file exists...
        string userFile = $"{project.ProjectFolder}\\{project.ProjectFile}.user";
        if (!File.Exists(userFile))
        {
            using (var stream = File.CreateText(userFile))
            {
                using (Stream tempStream = Assembly.GetExecutingAssembly().GetManifestResourceStream("SollaRo.SitecoreProject.VSIP.Resources.Default.scproj.user"))
                {
                    using (StreamReader reader = new StreamReader(tempStream))
                    {
                        stream.Write(reader.ReadToEnd());
                    }
                }
            }
        }

        return userFile;
    }

    #endregion


    #region Rocks Integration Methods

    /// <summary>
    /// Looks only among assemblies already loaded in the current AppDomain and matches the exact
    /// full name, so nothing is loaded here.
    /// </summary>
    private static Assembly GetRocksConnectorAssembly()
    {
        return AppDomain.CurrentDomain.GetAssemblies().Where(a => a.FullName == "SollaRo.SitecoreRocks.TdsConnector, Version=1.0.0.0, Culture=neutral, PublicKeyToken=null").FirstOrDefault();
    }

    internal static bool IsRocksConnectorActive() => GetRocksConnectorAssembly() != null;

    /// <summary>
    /// Calls a public static method of CallRocks by name through reflection. Null comes back when
    /// the assembly, type or method is missing, when the call throws (which is logged), and when
    /// the method itself returns null or nothing, so callers cannot tell these cases apart.
    /// Overloaded names make GetMethod throw, which is also logged.
    /// </summary>
    internal static object CallRocksConnectorMethod(string methodName, params object[] parameters)
    {
        try
        {
            Assembly assembly = GetRocksConnectorAssembly();
            if (assembly != null)
            {
                Type type = assembly.GetType("SollaRo.SitecoreRocks.TdsConnector.CallRocks");
                if (type != null)
                {
                    MethodInfo method = type.GetMethod(methodName);
                    if (method != null)
                    {
                        return method.Invoke(null, parameters);
                    }
                }
            }
        }
        catch (Exception ex)
        {
            ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
        }

        return null;
    }

    #endregion

    #region Miscellaneous Methods

    /// <summary>
    /// Prefers the inner exception's message and cuts it to 1000 characters. The dialog, with help
    /// code 10012, appears once until GetTdsServiceSoapClient resets the flag; the exception is
    /// written to the output window every time.
    /// </summary>
    internal static void DisplayProtocolException(ProtocolException ex)
    {
        if (!_protocolExceptionShown)
        {
            string msg;
            if (ex.InnerException != null)
            {
                msg = ex.InnerException.Message;
            }
            else
            {
                msg = ex.Message;
            }

            if (msg.Length > 1000)
            {
                msg = msg.Substring(0, 1000);
            }

            // Unable to connect via VS.Net.
            ShowErrorMessage(string.Format(Resources.ExceptionCommunicatingWithService, msg), MessageBoxButtons.OK, 10012);
            _protocolExceptionShown = true;
        }

        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
    }

    internal static Brush GetMaskedBrush(Brush brush, Brush backgroundBrush)
    {
        // A brush that is not solid is treated as black.
        Color brushColor;
        if (brush is SolidBrush)
        {
            brushColor = ((SolidBrush)brush).Color;
        }
        else
        {
            brushColor = Color.Black;
        }

        return GetMaskedBrush(brushColor, backgroundBrush);
    }

    /// <summary>
    /// Mixes two thirds background with one third brush colour per channel and makes the result
    /// opaque; a background brush that is not solid counts as white. Black on white gives
    /// (255*2+0)/3 = 170 per channel, so grey 170,170,170.
    /// </summary>
    internal static Brush GetMaskedBrush(Color brushColor, Brush backgroundBrush)
    {
        Color backgroundColor;
        if (backgroundBrush is SolidBrush)
        {
            backgroundColor = ((SolidBrush)backgroundBrush).Color;
        }
        else
        {
            backgroundColor = Color.White;
        }

        return new SolidBrush(Color.FromArgb(255, (backgroundColor.R * 2 + brushColor.R) / 3, (backgroundColor.G * 2 + brushColor.G) / 3, (backgroundColor.B * 2 + brushColor.B) / 3));
    }

    /// <summary>
    /// Opens Explorer on the folder that belongs to the node: the project folder, an item's file
    /// path cut at its last '.', or the node URL for roles and code generation folders. Nothing
    /// opens for other node types or when the folder does not exist.
    /// </summary>
    internal static void OpenWindowsExplorer(HierarchyNode node)
    {
        string path = null;
        if (node is SitecoreProjectNode)
        {
            path = ((SitecoreProjectNode)node).ProjectFolder;
        }
        else if (node is SitecoreItemNode)
        {
            // Figure out the local path of the item.
            path = ((SitecoreItemNode)node).Url;
            // "C:\p\sitecore\content.item" becomes "C:\p\sitecore\content", the folder that holds
            // the item's children.
            int i = path.LastIndexOf(".");
            if (i != -1)
            {
                // Got the folder of the item.
                path = path.Substring(0, i);
            }

            // See if the folder still exists...
            if (!Directory.Exists(path))
            {
                // Sometimes there is already a sitecore folder, and our item node incorrectly adds itself
                // path to the matching folder path. So, we want to go up one more folder.
                path = Path.GetDirectoryName(path);
            }
        }
        else if (node is SitecoreRolesFolderNode)
        {
            path = node.Url;
        }
        else if (node is CodeGenerationTemplateFolderNode)
        {
            path = node.Url;
        }

        if (!String.IsNullOrEmpty(path) && Directory.Exists(path))
        {
            ExtensibilitySupport.ShellExecute(IntPtr.Zero, "explore", path, string.Empty, path, ExtensibilitySupport.SW_SHOWNORMAL);
        }
    }

    /// <summary>
    /// Returns true for a null name or one without illegal characters. A name that is exactly "*"
    /// is allowed even if '*' is listed as illegal. Any other illegal name logs a warning with
    /// itemPath and returns false.
    /// </summary>
    internal static bool CheckName(string name, string itemPath)
    {
        if (name?.Any(x => TDSConstants.ILLEGAL_CHARACTERS.Contains(x)) == true)
        {
            if (name == "*")
            {
                return true;
            }

            ExtensibilitySupport.WriteMessageToOutputWindow(string.Format(Resources.WarningIllegalCharacters, itemPath));
            return false;
        }

        return true;
    }

    internal static DialogResult ShowQuestionMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.YesNo, int errorCode = -1)
    {
        string helpUri = null;

        // Only positive codes produce a help URI; the default -1 leaves it null.
        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        // Adds a help button to the standard form.
        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.Question);
        return result;
    }

    internal static DialogResult ShowWarningMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK, int errorCode = -1)
    {
        string helpUri = null;

        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.Warning);
        return result;
    }

    internal static DialogResult ShowWarningMessage(string message, MessageBoxButtons buttons, string checkBoxCaption, ref bool checkboxResult, int errorCode = -1)
    {
        string helpUri = null;

        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        // Adds a help button to the standard form.
        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.Warning, checkBoxCaption, ref checkboxResult);
        return result;
    }

    internal static DialogResult ShowErrorMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK, int errorCode = -1)
    {
        string helpUri = null;

        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        // Adds a help button to the standard form.
        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.Error);
        return result;
    }

    internal static DialogResult ShowNoneMessage(string message, MessageBoxButtons buttons, int errorCode = -1)
    {
        string helpUri = null;

        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        // Adds a help button to the standard form.
        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.None);
        return result;
    }

    /// <summary>
    /// Unlike the errorCode overloads, this one takes a finished help URL as it is.
    /// </summary>
    internal static DialogResult ShowMessage(string message, MessageBoxButtons buttons = MessageBoxButtons.OK, MessageBoxIcon icon = MessageBoxIcon.Information, string helpUrl = null)
    {
        // Adds a help button to the standard form.
        DialogResult result = MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUrl, icon);
        return result;
    }

    /// <summary>
    /// This variant has no help link; checkboxResult carries the check box state through the
    /// dialog.
    /// </summary>
    internal static DialogResult ShowMessage(string message, MessageBoxButtons buttons, MessageBoxIcon icon, string checkBoxCaption, ref bool checkboxResult)
    {
        return MessageDialog.Show(message, Resources.SollaRoTitle, buttons, null, icon, checkBoxCaption, ref checkboxResult);
    }

    internal static DialogResult ShowQuestionMessage(string message, MessageBoxButtons buttons, string checkBoxCaption, ref bool checkboxResult, int errorCode = -1)
    {
        string helpUri = null;

        if (errorCode > 0)
        {
            helpUri = string.Format(TDSConstants.URL_HELP_ERROR, errorCode);
        }

        return MessageDialog.Show(message, Resources.SollaRoTitle, buttons, helpUri, MessageBoxIcon.Question, checkBoxCaption, ref checkboxResult);
    }

    /// <summary>
    /// Runs the project's validators (MSBuild target RunValidators); the results go to the build output and the Error List.
    /// </summary>
    internal static void RunValidators(SitecoreProjectNode project)
    {
        // The MSBuild result is discarded.
        DispatchToUIThread(() =>
        {
            project.Build("RunValidators", ExtensibilitySupport.GetVsBuildOutputWindow());
        });
    }

    /// <summary>
    /// Converts the project's .item files to .yml (the project's serialization format is YML).
    /// </summary>
    internal static void UpgradeProjectToYaml(SitecoreProjectNode project)
    {
        DispatchToUIThread(() =>
        {
            // The dialog is modal, owned by the Visual Studio window, and disposed when it closes.
            using (var dialog = new UpgradeSitecoreItemsToYml(project))
            {
                dialog.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
            }
        });
    }

    /// <summary>
    /// Removes the .yml files left in a project whose serialization format is .item.
    /// </summary>
    internal static void RemoveYmlFiles(SitecoreProjectNode project)
    {
        DispatchToUIThread(() =>
        {
            using (var dialog = new RemoveYmlFiles(project))
            {
                dialog.ShowDialog(ExtensibilitySupport.GetVisualStudioWindow());
            }
        });
    }

    /// <summary>
    /// The project path of an item file for the Sitecore path: in the folder of its parent's item
    /// file when the parent is in the project (the parent may carry an alias), else made from the path.
    /// </summary>
    internal static string MakeAliasedProjectItemPath(this SitecoreProjectNode project, string sitecorePath)
    {
        // For example, "/sitecore/content/Home" whose parent file is "items\content-alias.yml"
        // gives "items\content-alias\Home.yml". If the parent is not in the cache, the path comes
        // from the Sitecore path alone, such as "sitecore\content\Home.yml". The cache lookup uses
        // the lowercased parent path.
        string extension = project.GetSerializationFileExtension();
        string parentPath = sitecorePath.GetParentPath();
        var parentNode = string.IsNullOrEmpty(parentPath) ? null : project.Cache.SitecoreCache.GetItemNode(parentPath.ToLower());
        if (parentNode == null)
        {
            return sitecorePath.MakeProjectItemPath(extension);
        }

        string parentFile = parentNode.ItemNode.Item.EvaluatedInclude;
        // Removes the parent file's extension to get the folder that holds its children.
        string parentFolder = parentFile.Substring(0, parentFile.Length - Path.GetExtension(parentFile).Length);
        string name = sitecorePath.Substring(parentPath.Length + 1);
        return Path.Combine(parentFolder, name.MakeProjectItemPath(extension));
    }

    internal static void SetHelpContext(string helpKey, string helpSubKey)
    {
        _helpKey = helpKey;
        _helpSubKey = helpSubKey;
    }

    internal static void ShowHelp()
    {
        // Uses the key and sub key from the last SetHelpContext call; before any call they are
        // null and format as empty text.
        Process.Start(string.Format(TDSConstants.URL_HELP, _helpKey, _helpSubKey));
    }

    internal static void AppendToToken(ref byte[] token, string str)
    {
        AppendToToken(ref token, System.Text.Encoding.UTF8.GetBytes(str));
    }

    /// <summary>
    /// Appends one length byte and then the bytes: [1,2] plus "ab" gives [1,2,2,97,98]. The length
    /// is cast to a byte, so it matches the data only for lengths under 256; 300 bytes would be
    /// prefixed with 44.
    /// </summary>
    internal static void AppendToToken(ref byte[] token, byte[] bytes)
    {
        byte[] newToken = new byte[token.Length + 1 + bytes.Length];
        token.CopyTo(newToken, 0);
        newToken[token.Length] = (byte)bytes.Length;
        bytes.CopyTo(newToken, token.Length + 1);
        token = newToken;
    }

    /// <summary>
    /// Runs the action inline when there is no WPF application or dispatcher, or when already on
    /// the dispatcher thread; exceptions then reach the caller. From any other thread it waits on
    /// the dispatcher, and exceptions are logged there instead of being thrown.
    /// </summary>
    internal static void DispatchToUIThread(Action action)
    {
        if (Application.Current == null || Application.Current.Dispatcher == null)
        {
            // It's possible the UI is being shut down.
            action();
        }
        else if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
        {
            action();
        }
        else
        {
            InvokeOnUIThread(action);
        }
    }

    // Apart from DispatchToUIThread, which then also runs where WindowsBase lacks this Invoke overload (Mono).
    private static void InvokeOnUIThread(Action action)
    {
        // Called with Normal priority, no cancellation and a ten-second timeout.
        Application.Current.Dispatcher.Invoke(() =>
        {
            try
            {
                action();
            }
            catch (Exception ex)
            {
                ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
            }
        }, DispatcherPriority.Normal, CancellationToken.None, new TimeSpan(0, 0, 10));
    }

    /// <summary>
    /// A null stream gives an empty list with default settings. Otherwise the bitmap is cut into
    /// 16x16 images with 32-bit colour, so a 64x16 strip gives four images.
    /// </summary>
    internal static ImageList GetImageList(Stream imageStream)
    {
        ImageList images = new ImageList();
        if (imageStream == null)
        {
            return images;
        }

        images.ColorDepth = ColorDepth.Depth32Bit;
        images.ImageSize = new Size(16, 16);
        Bitmap bm = new Bitmap(imageStream);
        images.Images.AddStrip(bm);
        images.TransparentColor = Color.Transparent;
        return images;
    }

    internal static Image GetImage(string imagePath)
    {
        Assembly assembly = Assembly.GetExecutingAssembly();
        // imagePath must be the full manifest resource name; a missing resource gives a null
        // stream, and the Bitmap constructor throws.
        Stream stream = assembly.GetManifestResourceStream(imagePath);
        Bitmap img = new Bitmap(stream);
        return img;
    }

    /// <summary>
    /// Returns the TdsGlobal.config path, or TdsGlobal.config.user when userFile is true, in the
    /// solution folder. Null comes back when there is no solution or it has not been saved yet.
    /// </summary>
    internal static string GetGlobalFilePath(bool userFile = false)
    {
        DTE2 env = ExtensibilitySupport.GetDTE2();
        Solution2 sol = env.Solution as Solution2;
        if (sol != null && !string.IsNullOrEmpty(sol.FullName))
        {
            string solutionFolder = Path.GetDirectoryName(sol.FullName);
            return Path.Combine(solutionFolder, userFile ? "TdsGlobal.config.user" : "TdsGlobal.config");
        }

        return null;
    }

    internal static ProjectItem GetGlobalFileProjectItem()
    {
        DTE2 env = ExtensibilitySupport.GetDTE2();
        Solution2 sol = env.Solution as Solution2;

        if (sol != null)
        {
            ProjectItem item = sol.FindProjectItem("TdsGlobal.config");
            return item;
        }

        return null;
    }

    /// <summary>
    /// Gives the same path as GetGlobalFilePath(true).
    /// </summary>
    internal static string GetGlobalUserFilePath()
    {
        DTE2 env = ExtensibilitySupport.GetDTE2();
        Solution2 sol = env.Solution as Solution2;
        if (sol != null && !string.IsNullOrEmpty(sol.FullName))
        {
            string solutionFolder = Path.GetDirectoryName(sol.FullName);
            return Path.Combine(solutionFolder, "TdsGlobal.config.user");
        }

        return null;
    }

    /// <summary>
    /// For each listed project whose automation object is a ProjectNode, selects its node in
    /// Solution Explorer and runs the unload and reload commands, which act on the current
    /// selection. Projects whose DTE object is not an OAProject, or that are not found in the tree,
    /// are skipped.
    /// </summary>
    internal static void ReloadProjects(string kindFilter = null)
    {
        DTE2 env = ExtensibilitySupport.GetDTE2();
        Dictionary<String, ProjectInfo> projects = Support.GetAllProjects(kindFilter);

        foreach (KeyValuePair<string, ProjectInfo> kvp in projects)
        {

            // Have to reload the project.
            ProjectNode oaProj = kvp.Value.Project.Object as ProjectNode;
            if (oaProj != null)
            {
                // Make sure the solution explorer is selected and activated before we refresh. Otherwise it won't work.
                env.Windows.Item(EnvDTE.Constants.vsWindowKindSolutionExplorer).Activate();
                UIHierarchy hierarchy = env.ToolWindows.SolutionExplorer;
                UIHierarchyItem node = FindHierarchyItem(kvp.Value.Project as OAProject, hierarchy.UIHierarchyItems);
                if (node != null)
                {
                    node.Select(vsUISelectionType.vsUISelectionTypeSelect);

                    env.ExecuteCommand("Project.UnloadProject", "");
                    env.ExecuteCommand("Project.ReloadProject", "");
                }
            }
        }
    }

    /// <summary>
    /// Depth-first search of the Solution Explorer tree, matching by UniqueName; the first match is
    /// returned.
    /// </summary>
    private static UIHierarchyItem FindHierarchyItem(OAProject solutionItem, UIHierarchyItems items)
    {
        if (solutionItem == null)
        {
            return null;
        }

        foreach (UIHierarchyItem item in items)
        {
            OAProject project = item.Object as OAProject;
            if (project != null && project.UniqueName == solutionItem.UniqueName)
            {
                return item;
            }

            UIHierarchyItem child = FindHierarchyItem(solutionItem, item.UIHierarchyItems);
            if (child != null)
            {
                return child;
            }
        }

        return null;
    }

    internal static void ClearSourceWebProjectReferences(Microsoft.Build.Evaluation.Project buildProject)
    {
        // Removes every ProjectReference item, not only the web project's.
        ICollection<Microsoft.Build.Evaluation.ProjectItem> projectReferences = buildProject.GetItems("ProjectReference");
        buildProject.RemoveItems(projectReferences.ToList());
    }

    /// <summary>
    /// sourceWebProject is expected as "&lt;guid&gt;|…". The reference include is the physical path
    /// plus the virtual path, so "..\Web" and "/Web.csproj" give "..\Web\Web.csproj". Any existing
    /// reference with that include is replaced by one with Project set to the guid and Name set to
    /// "Web".
    /// </summary>
    internal static void AddSitecoreWebProjectReference(Microsoft.Build.Evaluation.Project buildProject, string sourceWebProject, string swpVirtualPath, string swpPhysicalPath)
    {
        ICollection<Microsoft.Build.Evaluation.ProjectItem> projectReferences = buildProject.GetItems("ProjectReference");
        if (!String.IsNullOrEmpty(sourceWebProject))
        {
            int i = sourceWebProject.IndexOf("|");
            if (i != -1)
            {
                string projectGuid = sourceWebProject.Substring(0, i);
                string projectReference = (swpPhysicalPath + swpVirtualPath).Replace("/", "\\");
                buildProject.RemoveItems(projectReferences.Where(r => r.EvaluatedInclude == projectReference));

                var projectReferenceItem = buildProject.AddItem("ProjectReference", projectReference).Single();
                projectReferenceItem.SetMetadataValue("Project", projectGuid);

                // MSBuild will use the name to load the DLL assembly, so we have to drop the .csproj.
                swpVirtualPath = Path.GetFileNameWithoutExtension(swpVirtualPath);
                projectReferenceItem.SetMetadataValue("Name", swpVirtualPath);
            }
        }
    }

    internal static void DoEvents()
    {
        // Does nothing off the UI thread. On it, this pumps queued work at higher priority than
        // Background until ExitFrame runs and ends the nested frame.
        if (Application.Current.Dispatcher.Thread == Thread.CurrentThread)
        {
            DispatcherFrame frame = new DispatcherFrame();
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Background, new DispatcherOperationCallback(ExitFrame), frame);
            Dispatcher.PushFrame(frame);
        }
    }

    internal static object ExitFrame(object frame)
    {
        ((DispatcherFrame)frame).Continue = false;
        return null;
    }

    /// <summary>
    /// Keeps the text up to the second backslash: "a\b\c" gives "a\b". Fewer than two backslashes
    /// give null.
    /// </summary>
    internal static string GetSitecoreRoleDomainPath(string fqRoleName)
    {
        int firstSeparator = fqRoleName.IndexOf("\\");
        if (firstSeparator == -1)
        {
            return null;
        }

        int secondSeparator = fqRoleName.IndexOf("\\", firstSeparator + 1);
        if (secondSeparator == -1)
        {
            return null;
        }

        return fqRoleName.Substring(0, secondSeparator);
    }

    internal static string GetSitecoreRoleDomainName(string roleName)
    {
        // "sitecore\Author" gives "sitecore"; a name with no backslash gives null.
        int index = roleName.IndexOf("\\");
        if (index == -1)
        {
            return null;
        }

        return roleName.Substring(0, index);
    }

    internal static string GetSitecoreRoleName(string roleName)
    {
        // "sitecore\Author" gives "Author"; text after any further backslash stays, and a name
        // with no backslash gives null.
        int index = roleName.IndexOf("\\");
        if (index == -1)
        {
            return null;
        }

        return roleName.Substring(index + 1);
    }

    /// <summary>
    /// Get the display scaling for Hi-Dpi screens
    /// </summary>
    /// <param name="ctrl"></param>
    /// <returns></returns>
    public static float GetDpiScaling(this Control ctrl)
    {
        // A null control counts as 100%. Otherwise the horizontal DPI is divided by 96, so 144 DPI
        // gives 1.5.
        if (ctrl == null)
        {
            return 1f;
        }

        using (var g = ctrl.CreateGraphics())
        {
            return g.DpiX / 96f;
        }
    }

    internal static int GetInt(string value, int defaultValue)
    {
        if (Int32.TryParse(value, out int result))
        {
            return result;
        }

        return defaultValue;
    }

    internal static bool IsUnderDirectory(string folder, string possibleChildFolder)
    {
        // Comparison uses lowercase text. Trailing separators are trimmed from the parent only,
        // and a separator must follow it, so "C:\a\b" is under "C:\a\" while "C:\ab" is not.
        string parent = folder.ToLower().TrimEnd('\\', '/');
        string child = possibleChildFolder.ToLower();
        return child == parent || child.StartsWith(parent + "\\") || child.StartsWith(parent + "/");
    }

    internal static void ProcessEvents()
    {
        // Pumps Windows Forms messages in 5 ms steps for about 25 ms, at least once.
        DateTime dt = DateTime.Now.AddMilliseconds(25);
        do
        {
            Thread.Sleep(5);
            System.Windows.Forms.Application.DoEvents();
        } while (DateTime.Now < dt);
    }

    internal static List<IVsBuildDependency> GetExistingDependencies(ProjectNode projectMgr)
    {
        List<IVsBuildDependency> existingDependencies = new List<IVsBuildDependency>();

        IVsEnumDependencies projectDependencies;
        ErrorHandler.ThrowOnFailure(projectMgr.EnumDependencies(out projectDependencies));

        IVsDependency[] dependency = new IVsDependency[1];
        uint actual;

        // Dependencies that are not build dependencies are skipped.
        while (projectDependencies.Next(1, dependency, out actual) == VSConstants.S_OK)
        {
            if (actual == 1)
            {
                if (dependency[0] is IVsBuildDependency build)
                {
                    existingDependencies.Add(build);
                }
            }
        }

        return existingDependencies;
    }

    internal static string NormalizeSitecoreWebUrl(this string sitecoreWebUrl)
    {
        if (sitecoreWebUrl.EndsWith("/"))
        {
            sitecoreWebUrl = sitecoreWebUrl.Substring(0, sitecoreWebUrl.Length - 1);
        }

        return sitecoreWebUrl.ToLower();
    }

    internal static Guid GetProjectKind(IVsBuildDependency projectDependency)
    {
        // Guid.Empty is returned when the referred project is not a hierarchy, has no DTE project
        // or Kind, or Kind does not parse.
        Guid projectKind = Guid.Empty;
        object referredProject = null;
        projectDependency.get_ReferredProject(out referredProject);
        if (referredProject is not IVsHierarchy hierarchy)
        {
            return projectKind;
        }

        object extObject;
        hierarchy.GetProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ExtObject, out extObject);
        EnvDTE.Project dteProject = extObject as EnvDTE.Project;
        if (dteProject != null && dteProject.Kind != null)
        {
            Guid.TryParse(dteProject.Kind, out projectKind);
        }

        return projectKind;
    }

    public static IVsDependency[] currentDependency { get; set; }

    /// <summary>
    /// Generates the relative path for a project and a source.
    /// </summary>
    /// <param name="projectMgr"></param>
    /// <param name="solutionPath"></param>
    /// <param name="bundleProjectPath"></param>
    /// <returns></returns>
    public static string MakeRelativePath(ProjectNode projectMgr, string solutionPath, string bundleProjectPath)
    {
        // Figure out the path...
        string absolutePath = Path.Combine(solutionPath, bundleProjectPath);

        string thisProjectFolder = projectMgr.ProjectFolder;
        if (!thisProjectFolder.EndsWith("\\"))
        {
            thisProjectFolder += "\\";
        }

        Uri projectFolderUri = new Uri(string.Format("file://{0}", thisProjectFolder));
        Uri absolutePathUri = new Uri(string.Format("file://{0}", absolutePath));
        // With ProjectFolder C:\sln\Tds and target C:\sln\Bundle\B.scproj, the relative URI is
        // "../Bundle/B.scproj", which becomes "..\Bundle\B.scproj"; a target inside the project
        // folder, such as "Sub\x", gets ".\" in front.
        Uri relativePath = projectFolderUri.MakeRelativeUri(absolutePathUri);
        string physicalPath = relativePath.OriginalString.Replace("/", "\\");
        if (physicalPath.EndsWith("\\"))
        {
            physicalPath = physicalPath.Substring(0, physicalPath.Length - 1);
        }

        // Paths that go up a level are returned as they are; all others are prefixed with ".\".
        if (physicalPath.StartsWith("..\\") && !physicalPath.StartsWith(".\\"))
        {
            return physicalPath;
        }

        return string.Format(".\\{0}", physicalPath);
    }

    /// <summary>
    /// Sorts a collection of projects in the order they should be loaded so that dependent projects are loaded after 
    /// projects they depend on.  If projects are in a cycle, then they may be arbitrarily placed before or after one 
    /// another.
    /// </summary>
    /// <param name="allProjectNodes">All the <see cref="SitecoreProjectNode>"/> projects to sort</param>
    /// <returns>A collection of project nodes sorted in the order they should be loaded</returns>
    internal static IList<SitecoreProjectNode> OrderProjectsInDependencyOrder(IList<SitecoreProjectNode> allProjectNodes)
    {
        // CalculateProjectDependencies runs first so the lists read in AddProjectDependencies are
        // current. ToDictionary throws if two nodes share a project GUID. Each project is visited
        // in input order, and its dependencies are placed before it.
        IVsSolutionBuildManager2 buildManager = Package.GetGlobalService(typeof(SVsSolutionBuildManager)) as IVsSolutionBuildManager2;
        buildManager.CalculateProjectDependencies();
        Dictionary<Guid, SitecoreProjectNode> projectsById = allProjectNodes.ToDictionary(p => p.ProjectIDGuid, p => p);

        List<SitecoreProjectNode> sorted = new List<SitecoreProjectNode>();
        foreach (SitecoreProjectNode p in allProjectNodes)
        {
            AddProjectDependencies(projectsById, buildManager, sorted, p);
        }

        return sorted;
    }

    /// <summary>
    /// Given a project, add any dependencies that exist and that we know about first and then the project itself.  
    /// </summary>
    /// <param name="projectsById">A collection of ALL valid projects indexed by their GUID.</param>
    /// <param name="buildManager">Build manager, provides list of dependencies.  Must not be null.</param>
    /// <param name="projectList">Collection to place projects to.  Provides detection of projects we've already visited/added.  Must not be null.</param>
    /// <param name="project">Current project being visited.  Must not be null.</param>
    private static void AddProjectDependencies(Dictionary<Guid, SitecoreProjectNode> projectsById, IVsSolutionBuildManager2 buildManager, List<SitecoreProjectNode> projectList, SitecoreProjectNode project)
    {
        // If we've already placed the project in the list, there is nothing to do.
        if (projectList.Contains(project))
        {
            return;
        }

        // VS build manager getProjectDependencies methods are 'space-aware' - it lets you specify how much memory
        // it can use for the returned array.  We start by asking it for the size we need.
        uint[] dependencyNumber = new uint[1];
        // First call with size 0 and a null array only fills dependencyNumber with the count.
        if (Microsoft.VisualStudio.ErrorHandler.Succeeded(buildManager.GetProjectDependencies(project, 0, null, dependencyNumber)))
        {
            // dependencyNumber will contain the number of dependencies for the project.  If any was returned, we
            // need to process them next to be sure we place things last.
            if (dependencyNumber[0] > 0)
            {
                // Now that we know how much space we need to allow for the N dependencies, ask for them.
                IVsHierarchy[] dependencies = new IVsHierarchy[dependencyNumber[0]];
                if (Microsoft.VisualStudio.ErrorHandler.Succeeded(buildManager.GetProjectDependencies(project, dependencyNumber[0], dependencies, dependencyNumber)))
                {
                    // We have an array of IVsHierarchy objects.  We need to find the GUID for each one
                    // add any that we know about prior to adding the project.
                    foreach (IVsHierarchy h in dependencies)
                    {
                        h.GetGuidProperty(VSConstants.VSITEMID_ROOT, (int)__VSHPROPID.VSHPROPID_ProjectIDGuid, out Guid depProjectId);
                        // Dependencies outside the given set are not placed in the list.
                        if (projectsById.ContainsKey(depProjectId))
                        {
                            AddProjectDependencies(projectsById, buildManager, projectList, projectsById[depProjectId]);
                        }
                    }
                }
            }
        }

        // Now that all dependencies are taken care of, see about the project itself.
        projectList.Add(project);
    }

    public static IEnumerable<SitecoreProjectNode> DisplayProjectMissingConnector(this IEnumerable<SitecoreProjectNode> projects)
    {
        // Picks projects that have connector install turned off or no access guid. The query is
        // lazy, so Any, the loop and the caller each evaluate it again.
        IEnumerable<SitecoreProjectNode> badProjects = projects.Where(p => !p.InstallSitecoreConnector || string.IsNullOrEmpty(p.SitecoreAccessGuid));
        if (badProjects.Any())
        {
            StringBuilder msgBuilder = new StringBuilder(Resources.WarningSyncSkippingProjects);
            foreach (var p in badProjects)
            {
                // Each skipped project's caption goes on its own line after the resource text.
                msgBuilder.Append("\n" + p.Caption);
            }
            Support.ShowWarningMessage(msgBuilder.ToString(), MessageBoxButtons.OK);
        }

        return badProjects;
    }
    #endregion
}
