<%@ Page Language="C#" Inherits="edoc.edoc.tag" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>标签与备注</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <div class="layui-form-item">
            <label class="layui-form-label">标签</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_tag" runat="server" CssClass="layui-input" placeholder="多个标签用逗号分隔" /></div>
        </div>
        <div class="layui-form-item">
            <label class="layui-form-label">备注</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_note" runat="server" TextMode="MultiLine" CssClass="layui-textarea" /></div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block"><asp:Button ID="update" runat="server" Text="保存" CssClass="layui-btn" OnClick="update_Click" /></div>
        </div>
    </form>
</body>
</html>
