<%@ Page Language="C#" Inherits="edoc.javascript.MoveFile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>移动</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <div class="layui-form-item"><label class="layui-form-label">移动到</label>
        <div class="layui-input-block"><asp:DropDownList ID="ddl_parentname" runat="server" /></div></div>
    <asp:Button ID="btn_move" runat="server" Text="移动" CssClass="layui-btn" OnClick="btn_move_Click" />
</div>
</form>
</body>
</html>
