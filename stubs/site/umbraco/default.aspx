<%@ Page Language="C#" Inherits="umbraco.cms.presentation.Default" %>
<%-- Stand-in host's back-office shell: see umbraco.cms.presentation.Default in stubs/Pages.cs. --%>
