<%@ WebService Language="C#" Class="SollaRo.SitecoreProject.Service.TdsService, SollaRo.SitecoreProject.Service" %>
