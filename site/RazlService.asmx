<%@ WebService Language="C#" Class="SollaRo.Razl.Service.RazlService, SollaRo.Razl.Service" %>
