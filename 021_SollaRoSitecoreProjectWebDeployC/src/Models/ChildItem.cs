using System;

namespace SollaRo.SitecoreProject.WebDeployClient.Models
{
  public class ChildItem
  {
    public Guid ID { get; set; }

    public string Name { get; set; }

    public string TemplateName { get; set; }

    public string Icon { get; set; }

    public bool HasChildren { get; set; }
  }
}
