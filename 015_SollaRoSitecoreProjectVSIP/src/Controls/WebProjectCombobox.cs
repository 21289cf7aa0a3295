namespace SollaRo.SitecoreProject.VSIP.Controls
{
  using System.Collections.Generic;
  using System.Linq;
  using System.Windows.Forms;
  using SollaRo.SitecoreProject.VSIP.Utils;

  public class WebProjectCombobox : System.Windows.Forms.ComboBox
  {
    public class WebProjectDetails
    {
      public string DisplayName;
      public string PropertyValue;

      public override string ToString()
      {
        return DisplayName ?? string.Empty;
      }
    }

    public WebProjectCombobox()
    {
      this.LoadProjects();
    }

    /// <summary>
    /// One static instance, shared by every combo box, is put first on each load; its PropertyValue
    /// is empty.
    /// </summary>
    public static readonly WebProjectDetails NONE = new WebProjectDetails() { DisplayName = "<none>", PropertyValue = "" };
    private bool _webProjectsOnly = true;

    public bool WebProjectsOnly
    {
      get
      {
        return this._webProjectsOnly;
      }
      set
      {
        this._webProjectsOnly = value;
        // Reloads at once so the entries match the new filter; the constructor's load sees true
        // from the field initializer.
        this.LoadProjects();
      }
    }

    protected void LoadProjects()
    {
      this.Items.Clear();

      this._projects = new List<WebProjectDetails>();
      this._projects.Clear();

      var projects = SitecoreProject.VSIP.Utils.Support.GetWebProjects(this.WebProjectsOnly);

      this._projects.Add(NONE);
      this.Items.Add(NONE);

      foreach (var kvp in projects.OrderBy(kvp => kvp.Key))
      {
        var project = new WebProjectDetails();

        project.DisplayName = kvp.Key;
        // Joins the project id in braced GUID form and the unique name with a pipe.
        project.PropertyValue = string.Format("{0}|{1}", kvp.Value.ProjectId.ToString("B"), kvp.Value.UniqueName);

        this._projects.Add(project);
        this.Items.Add(project);
      }

      // Makes the drop-down tall enough to show every entry without scrolling.
      this.DropDownHeight = this.ItemHeight * this.Items.Count;
    }

    private IList<WebProjectDetails> _projects;
    
    public IEnumerable<WebProjectDetails> Projects
    {
      get
      {
        return this._projects;
      }
    }
  }
}
