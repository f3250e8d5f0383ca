<%@ Page Language="C#" MasterPageFile="../masterpages/umbracoPage.Master" Inherits="ExtendedWorkFlow.Pages.WorkBox" %>
<%@ Import Namespace="System.Data" %>
<%@ Import Namespace="ExtendedWorkFlow" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <umb:TabView ID="tabContent" runat="server" />
    <asp:Repeater ID="rptWorkFlowStates" runat="server">
        <ItemTemplate>
            <h3><%# Server.HtmlEncode(State.Name) %></h3>
            <asp:Repeater ID="rptDocuments" runat="server" DataSource='<%# GetDocuments((DataRowView)Container.DataItem) %>'>
                <HeaderTemplate><table><tr><th>Document</th><th>Editor</th><th>Created</th><th>Updated</th><th></th><th>Actions</th></tr></HeaderTemplate>
                <ItemTemplate>
                    <tr>
                        <td><%# Server.HtmlEncode((string)((DataRow)Container.DataItem)["name"]) %></td>
                        <td><%# Server.HtmlEncode((string)((DataRow)Container.DataItem)["userName"]) %></td>
                        <td><%# Functions.FormatDate((DateTime)((DataRow)Container.DataItem)["createDate"]) %></td>
                        <td><%# Functions.FormatDate((DateTime)((DataRow)Container.DataItem)["updateDate"]) %></td>
                        <td><a href="<%# Server.HtmlEncode(GetDiffrenceModalWindowUrl((DataRow)Container.DataItem)) %>">Differences</a></td>
                        <td>
                            <asp:Repeater ID="rptActions" runat="server" OnItemCreated="rptActions_ItemCreated" DataSource='<%# GetActions((DataRow)Container.DataItem) %>'>
                                <ItemTemplate>
                                    <asp:LinkButton ID="lnkAction" runat="server" OnClick="btnAction_Click"
                                        Text='<%# Server.HtmlEncode(((umbraco.NodeFactory.Node)Container.DataItem).Name) %>'
                                        CommandName='<%# GetWorkFlowId((Repeater)Container.Parent) %>'
                                        CommandArgument='<%# ((umbraco.NodeFactory.Node)Container.DataItem).Id %>'
                                        ToolTip='<%# GetActionTooltip((umbraco.NodeFactory.Node)Container.DataItem) %>' />
                                </ItemTemplate>
                            </asp:Repeater>
                        </td>
                    </tr>
                </ItemTemplate>
                <FooterTemplate></table></FooterTemplate>
            </asp:Repeater>
        </ItemTemplate>
    </asp:Repeater>
</asp:Content>
