<%@ Page Language="C#" Inherits="edoc.Admin.Folder_Op" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件夹操作</title>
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
                <asp:Button ID="btn_hide" runat="server" Text="隐藏到回收站" CssClass="layui-btn layui-btn-warm" OnClick="btn_hide_Click" />
                <asp:Button ID="btn_delete" runat="server" Text="彻底删除" CssClass="layui-btn layui-btn-danger" OnClick="btn_delete_Click" OnClientClick="return confirm('确定彻底删除该文件夹？删除后不能恢复。');" />
            </div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block">
                <asp:Button ID="btn_restore" runat="server" Text="恢复" CssClass="layui-btn" OnClick="btn_restore_Click" />
                <asp:Button ID="btn_restore_all" runat="server" Text="恢复含子文件夹" CssClass="layui-btn" OnClick="btn_restore_all_click" />
            </div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block">
                <asp:HyperLink ID="a_link" runat="server" Target="_blank" Text="在文档中心打开" CssClass="layui-btn layui-btn-primary" />
                <a class="layui-btn layui-btn-primary" href="Folder_Gen2.aspx?treeid=<%= HttpUtility.UrlEncode(treeid ?? "") %>">导出到 temp/root</a>
            </div>
        </div>
    </form>
</body>
</html>
