<%@ Page Language="C#" MasterPageFile="~/edoc/Edoc.Master" Inherits="edoc.edoc.pop_tag" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-card">
        <div class="layui-card-header">热门标签</div>
        <div class="layui-card-body">
            <asp:Repeater ID="rpt_tag" runat="server">
                <ItemTemplate>
                    <a class="layui-btn layui-btn-primary layui-btn-sm" href="taglist.aspx?tagname=<%# Server.UrlEncode(Eval("tagname").ToString()) %>"><%# HttpUtility.HtmlEncode(Eval("tagname")) %> (<%# Eval("count") %>)</a>
                </ItemTemplate>
            </asp:Repeater>
        </div>
    </div>
</asp:Content>
