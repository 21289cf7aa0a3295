<%@ Page Language="C#" AutoEventWireup="true" Inherits="Sitecore.Rocks.Server.SollaRo.Diagrammer._DEV.GetTemplatesXml" %>
