<%@ Page Language="C#" Inherits="edoc.edoc.IsNotice" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>邮件通知</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <div class="layui-form-item"><label class="layui-form-label">新文件</label>
        <div class="layui-input-block">
            <asp:RadioButtonList ID="rbl_to" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                <asp:ListItem Text="新文件邮件通知" Value="1" />
                <asp:ListItem Text="不通知" Value="0" />
            </asp:RadioButtonList>
            <asp:RequiredFieldValidator ID="rfv_to" runat="server" ControlToValidate="rbl_to" Display="Dynamic" ErrorMessage="请选择" />
        </div></div>
    <asp:Button ID="btn_save" runat="server" Text="保存" CssClass="layui-btn" OnClick="btn_save_Click" />
</div>
</form>
</body>
</html>
