/*
 * Base for property-page user controls that sets context help on focus, rebinds its settings page
 * when global property files are reloaded, and marks controls whose value comes from a global
 * property. OnLoad wires all of this only when a settings page was passed in. Derived forms
 * register control–property pairs with AddToControlPropertyMap, then on each reload call
 * ResetControlsInGlobalProperties before setting values and HighliteControlsInGlobalProperties
 * after, which shows an icon beside each control whose project value equals the global one and
 * locks it.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Reflection;
using System.Windows.Forms;
using Microsoft.Build.Evaluation;
using SollaRo.SitecoreProject.VSIP.Utils;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages.Controls
{
  public class TDSPropertyControlPageBase : System.Windows.Forms.UserControl
  {
    SitecoreProjectNode _project;
    Microsoft.VisualStudio.Project.SettingsPage _propertyPage;

    /// <summary>
    /// Loaded once for all instances by the static constructor; the first marks a value from the
    /// Sitecore global file, the second a value from any other location.
    /// </summary>
    static Image _worldImage, _worldPersonImage;

    static TDSPropertyControlPageBase()
    {
      _worldImage = Support.GetImage("SollaRo.SitecoreProject.VSIP.Resources.World.png");
      _worldPersonImage = Support.GetImage("SollaRo.SitecoreProject.VSIP.Resources.WorldPerson.png");
    }

    public TDSPropertyControlPageBase(Microsoft.VisualStudio.Project.SettingsPage propertyPage)
    {
      _propertyPage = propertyPage;
    }
    public TDSPropertyControlPageBase()
      : base()
    {

    }

    protected virtual string HelpKey
    {
      get { return null; }
    }

    protected override void OnLoad(EventArgs e)
    {
      base.OnLoad(e);
      if (_propertyPage == null) return;

      _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;
      this.Parent.GotFocus += new EventHandler(Parent_GotFocus);
      this.Parent.LostFocus += new EventHandler(Parent_LostFocus);

      _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;

      var package = _project.Package as SitecoreProjectPackage;
      if (package != null && package.GlobalFileListener != null)
      {
        package.GlobalFileListener.ReloadProjects += GlobalFileListener_ReloadProjects;
      }

      // Unsubscribing on dispose keeps the package-wide listener from calling into this control
      // after it is gone.
      this.Disposed += TDSPropertyControlPageBase_Disposed;

      HookupControlEvents(this.Controls);
    }

    void TDSPropertyControlPageBase_Disposed(object sender, EventArgs e)
    {
      _project = (SitecoreProjectNode)_propertyPage.ProjectMgr;

      var package = _project.Package as SitecoreProjectPackage;
      if (package != null && package.GlobalFileListener != null)
      {
        package.GlobalFileListener.ReloadProjects -= GlobalFileListener_ReloadProjects;
      }

    }

    void GlobalFileListener_ReloadProjects(object sender, EventArgs e)
    {
      // BeginInvoke queues the rebind on the parent's UI thread instead of running it inside the
      // listener's event; with no parent, nothing is rebound.
      if (this.Parent != null)
        this.Parent.BeginInvoke((Action)(() =>
       {
         _propertyPage.RebindProperties();
       }));    
    }

    private void HookupControlEvents(Control.ControlCollection Controls)
    {
      foreach (Control c in Controls)
      {
        // Only tab stops report their name as help context, but every control is still walked so
        // that tab-stop children of containers get hooked.
        if (c.TabStop)
        {
          c.GotFocus += new EventHandler(ctrl_GotFocus);
          c.LostFocus += new EventHandler(ctrl_LostFocus);
        }
        HookupControlEvents(c.Controls);
      }
    }

    private void ctrl_LostFocus(object sender, EventArgs e)
    {
      Support.SetHelpContext(null, null);
    }

    private void ctrl_GotFocus(object sender, EventArgs e)
    {
      Support.SetHelpContext(this.HelpKey, ((Control)sender).Name);
    }

    void Parent_LostFocus(object sender, EventArgs e)
    {
      Support.SetHelpContext(null, null);
    }

    void Parent_GotFocus(object sender, EventArgs e)
    {
      Support.SetHelpContext(this.HelpKey, null);
    }

    /// <summary>
    /// One entry per AddToControlPropertyMap call, in registration order; a control registered
    /// twice gets two entries.
    /// </summary>
    private List<ControlPropertySourceInfo> _controlPropertyMap = new List<ControlPropertySourceInfo>();
    private class ControlPropertySourceInfo
    {
      public Control EditControl { get; set; }

      public string PropertyName { get; set; }
      /// <summary>
      /// Created lazily by HighliteControlsInGlobalProperties and reused on later calls.
      /// </summary>
      public Control IconControl { get; set; }
      public int LeftOffset { get; set; }
    }

    /// <summary>
    /// This method adds information for the controls that will be linked to the global properties
    /// </summary>
    protected void AddToControlPropertyMap(Control editControl, string propertyName, int leftOffset = 0)
    {
      _controlPropertyMap.Add(new ControlPropertySourceInfo()
      {
        EditControl = editControl,
        PropertyName = propertyName,
        IconControl = null,
        LeftOffset = leftOffset
      });
    }
    protected void ResetControlsInGlobalProperties()
    {
      foreach (var property in _controlPropertyMap)
      {
        MakeControlReadOnly(property.EditControl, false);
      }
    }

    protected void HighliteControlsInGlobalProperties(ToolTip toolTip)
    {
      try
      {
        foreach (var property in _controlPropertyMap)
        {
          // A property counts as global only when the global file has a value and it equals the
          // project's evaluated value as an exact string.
          ProjectProperty projectProperty = _propertyPage.GetBuildProperty(property.PropertyName);
          var info = GlobalPropertyFileManager.GetGlobalPropertyValue(_propertyPage.GetActiveConfig(), property.PropertyName);
          if (info != null && projectProperty != null && info.Value == projectProperty.EvaluatedValue)
          {
            if (property.IconControl == null)
            {
              var pb = new PictureBox();
              pb.Size = new Size(16, 16);
              // The 16-pixel icon sits 1 pixel above short controls and 2 pixels below the top of
              // taller ones, and 2 pixels plus LeftOffset past the right edge; Left 156 and Width
              // 258 with offset 0 give Left 416.
              if (property.EditControl.Height < 18)
              {
                pb.Top = property.EditControl.Top - 1;
              }
              else
              {
                pb.Top = property.EditControl.Top + 2;
              }

              pb.Left = property.EditControl.Left + property.EditControl.Width + 2 + property.LeftOffset;
              property.EditControl.Parent.Controls.Add(pb);
              if (toolTip != null)
              {
                if (info.PropertyLocation == GlobalPropertyFileManager.GlobalFileLocation.Sitecore)
                {
                  toolTip.SetToolTip(pb, string.Format(Resources.ToolTipGlobalPropertyIcon, property.PropertyName));
                }
                else
                {
                  toolTip.SetToolTip(pb, string.Format(Resources.ToolTipGlobalUserPropertyIcon, property.PropertyName));
                }
              }

              property.IconControl = pb;
            }

            // The image is set on every call, not only at creation, so it follows a change of
            // location between reloads; the tooltip text is set only when the icon is created.
            if (info.PropertyLocation == GlobalPropertyFileManager.GlobalFileLocation.Sitecore)
              property.IconControl.BackgroundImage = _worldImage;
            else
              property.IconControl.BackgroundImage = _worldPersonImage;

            property.IconControl.Visible = true;
            MakeControlReadOnly(property.EditControl, true);
          }
          else if (property.IconControl != null)
          {
            // The icon is hidden, but the control stays locked until
            // ResetControlsInGlobalProperties runs.
            property.IconControl.Visible = false;
          }
        }
      }
      catch (Exception ex)
      {
        // Any failure is written to the output window and ends the loop, leaving later entries
        // unmarked.
        ExtensibilitySupport.WriteExceptionToOutputWindow(ex);
      }
    }

    void MakeControlReadOnly(Control control, bool readOnly)
    {
      // Controls with a ReadOnly property, such as text boxes, stay enabled; those without one,
      // such as checkboxes and combo boxes, are disabled instead.
      var property = control.GetType().GetProperty("ReadOnly");
      if (property != null)
      {
        property.GetSetMethod().Invoke(control, new object[] { readOnly });
      }
      else
      {
        control.Enabled = !readOnly;
      }
    }
  }
}
