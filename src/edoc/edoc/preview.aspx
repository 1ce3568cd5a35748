<%@ Page Language="C#" Inherits="edoc.edoc.preview" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>文档预览</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <asp:PlaceHolder ID="ph_kkview" runat="server" Visible="false">
            <iframe src="<%= HttpUtility.HtmlAttributeEncode(kk_url + "onlinePreview?url=" + Uri.EscapeDataString(url)) %>" width="100%" height="800" frameborder="0"></iframe>
        </asp:PlaceHolder>
        <asp:PlaceHolder ID="ph_builtin" runat="server" Visible="false">
            <div class="layui-card">
                <div class="layui-card-header">文档内容（文本）</div>
                <div class="layui-card-body"><pre><asp:Label ID="lbl_txt" runat="server" /></pre></div>
            </div>
        </asp:PlaceHolder>
    </form>
</body>
</html>
