<%@ Page Language="C#" MasterPageFile="~/SiteMaster.Master" Inherits="System.Web.UI.Page" %>
<asp:Content ID="Content1" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-container">
        <a class="layui-btn" href="edoc/docs.aspx">进入文档中心</a>
    </div>
</asp:Content>
