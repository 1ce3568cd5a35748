<%@ Page Language="C#" Inherits="edoc.Admin.Folder_Gen" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>导出文件夹</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <div class="layui-form-item">
            <label class="layui-form-label">文件夹</label>
            <div class="layui-form-mid"><asp:Label ID="lbl_folder" runat="server" /></div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block">
                <asp:Button ID="gen_folder" runat="server" Text="导出到 temp/root" CssClass="layui-btn" OnClick="gen_folder_Click" OnClientClick="return confirm('把该文件夹下的文档导出到 temp/root？');" />
            </div>
        </div>
    </form>
</body>
</html>
