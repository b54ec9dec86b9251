<%@ Page Language="C#" Inherits="Telerik.Cms.Web.InternalPage" MasterPageFile="~/Admin/Fallback.master" %>
