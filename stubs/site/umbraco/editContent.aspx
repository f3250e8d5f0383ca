<%@ Page Language="C#" MasterPageFile="masterpages/umbracoPage.Master" Inherits="umbraco.cms.presentation.editContent" %>
<%-- Stand-in host's content editor: see umbraco.cms.presentation.editContent in stubs/Pages.cs. --%>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <h2><asp:Literal ID="litName" runat="server" /></h2>
    <asp:PlaceHolder ID="plcProperties" runat="server" />
    <p>
        <asp:Button ID="btnSave" runat="server" Text="Save" OnClick="Save_Click" />
        <asp:Button ID="btnSendToPublish" runat="server" Text="Send to publish" OnClick="SendToPublish_Click" />
        <asp:Button ID="btnPublish" runat="server" Text="Publish" OnClick="Publish_Click" />
    </p>
    <h3>Audit trail</h3>
    <asp:Literal ID="litAudit" runat="server" />
</asp:Content>
