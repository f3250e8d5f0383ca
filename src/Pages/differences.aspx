<%@ Page Language="C#" MasterPageFile="../masterpages/umbracoPage.Master" Inherits="ExtendedWorkFlow.Pages.Differences" %>
<asp:Content ContentPlaceHolderID="body" runat="server">
    <table>
        <tr><th>Property</th><th>Published</th><th>Saved</th></tr>
        <asp:Repeater ID="rptProperties" runat="server">
            <ItemTemplate>
                <tr>
                    <td><%# Server.HtmlEncode((string)Eval("Property.PropertyType.Name")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Published")) %></td>
                    <td><%# Server.HtmlEncode((string)Eval("Design")) %></td>
                </tr>
            </ItemTemplate>
        </asp:Repeater>
    </table>
</asp:Content>
