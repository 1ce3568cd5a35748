<%@ Page Language="C#" Inherits="Portal.Portals.Popup" %>
<%@ Register TagPrefix="dnc" Namespace="Dotnetcms.Controls" Assembly="edoc" %>
<!DOCTYPE html>
<html>
<head id="Head1" runat="server">
    <meta charset="utf-8" />
    <title>选择</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <asp:HiddenField ID="hf_types" runat="server" />
    <div class="layui-form-item">
        <div class="layui-inline"><asp:TextBox ID="txtAD" runat="server" CssClass="layui-input" placeholder="名称关键字" /></div>
        <div class="layui-inline"><asp:Button ID="Search" runat="server" Text="搜索" CssClass="layui-btn layui-btn-sm" OnClick="Search_Click" /></div>
    </div>
    <dnc:xMover ID="BhMover1" runat="server" />
    <div class="layui-form-item">
        <asp:Button ID="btn_add" runat="server" Text="确定" CssClass="layui-btn" OnClick="btn_add_Click" />
    </div>
</div>
</form>
</body>
</html>
