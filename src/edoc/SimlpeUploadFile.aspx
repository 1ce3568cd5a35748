<%@ Page Language="C#" Inherits="SimlpeUploadFile" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>上传附件</title>
    <link rel="stylesheet" href="node_modules/layui/dist/css/layui.css" />
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <div class="layui-form-item"><label class="layui-form-label">文件</label>
        <div class="layui-input-block"><asp:FileUpload ID="FileUploader" runat="server" /></div></div>
    <div class="layui-form-item"><label class="layui-form-label">显示名称</label>
        <div class="layui-input-block"><asp:TextBox ID="TextBox1" runat="server" CssClass="layui-input" /></div></div>
    <asp:Button ID="Button1" runat="server" Text="上传" CssClass="layui-btn" OnClick="Button1_Click" />
</div>
</form>
</body>
</html>
