<%@ Page Language="C#" Inherits="edoc.edoc.PreviewRar" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>压缩包预览</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <a class="layui-btn layui-btn-sm layui-btn-primary" href="javascript:history.back()">返回上一级</a>
        <asp:GridView ID="gvFolderItems" runat="server" AutoGenerateColumns="false" CssClass="layui-table" GridLines="None" OnRowDataBound="GvFolderItems_RowDataBound">
            <Columns>
                <asp:TemplateField HeaderText="名称">
                    <ItemTemplate><%# GetUrl(((edoc.edoc.ScanInfo)Container.DataItem).Types, ((edoc.edoc.ScanInfo)Container.DataItem).FullName, ((edoc.edoc.ScanInfo)Container.DataItem).Name) %></ItemTemplate>
                </asp:TemplateField>
            </Columns>
            <EmptyDataTemplate>此文件夹为空</EmptyDataTemplate>
        </asp:GridView>
    </form>
</body>
</html>
