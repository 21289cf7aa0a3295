using System;
using SollaRo.SitecoreProject.VSIP.PropertyPages.Controls;
using Microsoft.VisualStudio.Project;
using Microsoft.VisualStudio.Shell;
using Microsoft.VisualStudio;
using System.ComponentModel;
using System.Runtime.InteropServices;

namespace SollaRo.SitecoreProject.VSIP.PropertyPages
{
  /// <summary>
  /// Class for the validations property page.
  /// It inherits from TDSPropertyPageBase
  /// </summary>
  [Guid("23BB6C8B-358B-4B7D-9082-E3B3AB32E36F")]
  [ComVisible(true)]
  public class ValidationsPropertyPage : TDSPropertyPageBase
  {
    #region Constants

    private const string ConfigAll = "ALL";
    #endregion

    /// <summary>
    /// The constructor sets the control type and the name of the property page
    /// </summary>
    public ValidationsPropertyPage()
    {
      // Create the validations settings control
      qv = new ValidationsProperties(this);
      Name = "Validations";
    }

    #region Editors

    /// <summary>
    /// Private field that is assigned the value of the EnableValidations.
    /// </summary>
    private bool _enableValidations;

    /// <summary>
    /// Property that exposes the _enableValidations property.
    /// </summary>
    [Description("If true, the TDS project is validated during the build.")]
    [Category("Validations")]
    [DisplayName("Enable project validations")]
    public bool EnableValidations
    {
      get { return _enableValidations; }
      set { _enableValidations = value; IsDirty = true; }
    }

    /// <summary>
    /// Private field that is assigned the value of the ValidationSettingsFilePath.
    /// </summary>
    private string _validationSettingsFilePath;

    /// <summary>
    /// Property that exposes the _validationSettingsFilePath property.
    /// </summary>
    [DisplayName("Validation Settings File Path")]
    [Description("Path to the file containing the validations to run.")]
    [Category("Validations")]
    public string ValidationSettingsFilePath
    {
      get { return _validationSettingsFilePath; }
      set
      {
        _validationSettingsFilePath = value;
        try
        {
          SkipAutoSave = true;
          IsDirty = true;
        }
        finally
        {
          SkipAutoSave = false;
        }
      }
    }
    #endregion

    public string SelectedConfiguration { get; protected set; }

    public override void SetObjects(uint count, object[] punk)
    {
      if (punk != null && punk.Length > 1)
      {
        SelectedConfiguration = ConfigAll;
      }
      else if (punk != null && punk.Length > 0 && punk[0] is ProjectConfig)
      {
        SelectedConfiguration = ((ProjectConfig)punk[0]).ConfigName;
      }
      base.SetObjects(count, punk);
    }

    protected override void BindProperties()
    {
      try
      {
        _enableValidations = GetBoolean(GetConfigProperty("EnableValidations"), false);
        _validationSettingsFilePath = GetConfigProperty("ValidationSettingsFilePath");

        ((ValidationsProperties)qv).ReloadProperties();
      }
      catch (SystemException)
      {
        throw new ApplicationException("There was an error getting the properties for the project. Please verify that the current configuration exists in the project file.");
      }
    }

    protected override int ApplyChanges()
    {
      ((ValidationsProperties)qv).SaveValidationSettings();

      SetConfigProperty("EnableValidations", _enableValidations.ToString());
      SetConfigProperty("ValidationSettingsFilePath", _validationSettingsFilePath);

      IsDirty = false;

      return VSConstants.S_OK;
    }

    protected override bool EditingPerUserFile
    {
      get { return false; }
    }
  }
}
