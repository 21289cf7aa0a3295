/*
 * Exports the master database's templates, saves the XML as templates.xml in the site's /_DEV/
 * folder, and writes that file's text back to the response.
 */
using System;
using System.IO;
using System.Web.UI;

namespace Sitecore.Rocks.Server.SollaRo.Diagrammer._DEV
{
  public class GetTemplatesXml : Page
  {
    protected void Page_Load(object sender, EventArgs e)
    {
      Requests.GetTemplatesXml request = new Requests.GetTemplatesXml();
      File.WriteAllText(Server.MapPath("/_DEV/") + "templates.xml", request.Execute("master"));

      Response.Write(File.ReadAllText(Server.MapPath("/_DEV/") + "templates.xml"));
    }
  }
}
