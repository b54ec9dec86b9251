<%@ Page Language="C#" Inherits="Telerik.Cms.Web.PreviewPage" MasterPageFile="~/Admin/Fallback.master" %>
