<%@ Page Language="C#" Inherits="Telerik.Cms.Web.EditPage" MasterPageFile="~/Admin/Fallback.master" %>
