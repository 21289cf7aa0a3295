using System;
using System.IO;
using System.Web.UI;

namespace Sitecore.Rocks.Server.SollaRo.Diagrammer._DEV
{
  public class GetTemplatesXml : Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      Requests.GetTemplatesXml d = new Requests.GetTemplatesXml();
      File.WriteAllText(Server.MapPath("/_DEV/") + "templates.xml", d.Execute("master"));

      Response.Write(File.ReadAllText(Server.MapPath("/_DEV/") + "templates.xml"));
    }
  }
}
