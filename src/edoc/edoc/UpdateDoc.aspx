<%@ Page Language="C#" Inherits="edoc.edoc.UpdateDoc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>更新文档</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server" enctype="multipart/form-data">
        <div class="layui-form-item">
            <label class="layui-form-label">文件</label>
            <div class="layui-input-block"><asp:FileUpload ID="UploadFile" runat="server" /></div>
        </div>
        <div class="layui-form-item">
            <label class="layui-form-label">允许类型</label>
            <div class="layui-input-block"><asp:Label ID="lbl_allow" runat="server" /></div>
        </div>
        <div class="layui-form-item">
            <label class="layui-form-label">历史</label>
            <div class="layui-input-block"><asp:CheckBox ID="cb_genhis" runat="server" Checked="true" Text="保留历史版本" /></div>
        </div>
        <div class="layui-form-item">
            <label class="layui-form-label">说明</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_comm" runat="server" TextMode="MultiLine" CssClass="layui-textarea" /></div>
        </div>
        <div class="layui-form-item">
            <div class="layui-input-block"><asp:Button ID="Button1" runat="server" Text="更新" CssClass="layui-btn" OnClick="Button1_Click" /></div>
        </div>
    </form>
</body>
</html>
