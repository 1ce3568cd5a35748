<%@ Page Language="C#" Inherits="edoc.edoc.rename" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>重命名</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:HiddenField ID="hf_ext" runat="server" />
        <div class="layui-form-item">
            <label class="layui-form-label">原名称</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_oldname" runat="server" ReadOnly="true" CssClass="layui-input" /></div>
        </div>
        <div class="layui-form-item">
            <label class="layui-form-label">新名称</label>
            <div class="layui-input-block">
                <asp:TextBox ID="txt_newname" runat="server" CssClass="layui-input" placeholder="不含扩展名" />
                <asp:RequiredFieldValidator ID="NameValidator" runat="server" ControlToValidate="txt_newname" ErrorMessage="请输入新名称" Display="Dynamic" />
            </div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block"><asp:Button ID="btn_ok" runat="server" Text="确定" CssClass="layui-btn" OnClick="btn_ok_Click" /></div>
        </div>
    </form>
</body>
</html>
