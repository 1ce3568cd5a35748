<%@ Page Language="C#" Inherits="edoc.edoc.FolderSecurity" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件夹权限</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>
        var layer = layui.layer;
        function Pop(url, w, h, title) {
            var px = function (v, max) { return Math.min(v || max, max) + 'px'; };
            return layer.open({ type: 2, title: title || ' ', content: url, maxmin: true, area: [px(w, window.innerWidth), px(h, window.innerHeight)] });
        }
    </script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <asp:HiddenField ID="hf_menuid" runat="server" />
    <asp:HyperLink ID="hl_addright" runat="server" CssClass="layui-btn layui-btn-sm" Text="添加权限" />
    <asp:GridView ID="GridView1" runat="server" DataSourceID="SqlDataSource1" DataKeyNames="id" AutoGenerateColumns="false"
        CssClass="layui-table" GridLines="None" EmptyDataText="暂无权限设置">
        <Columns>
            <asp:BoundField DataField="attribute" HeaderText="类型" />
            <asp:BoundField DataField="name" HeaderText="用户/组" />
            <asp:TemplateField HeaderText="权限"><ItemTemplate><%# GetRightName(Eval("roletype")) %></ItemTemplate></asp:TemplateField>
            <asp:TemplateField HeaderText="下载"><ItemTemplate><%# GetDownName(Eval("roletype"), Eval("sectype")) %></ItemTemplate></asp:TemplateField>
            <asp:CommandField ShowDeleteButton="true" DeleteText="删除" HeaderText="操作" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        SelectCommand="select id, attribute, name, roletype, sectype from edoc_foldersecurity where treeid=@treeid and (@roletype is null or roletype=@roletype) order by id"
        DeleteCommand="delete from edoc_foldersecurity where id=@id" CancelSelectOnNullParameter="false">
        <SelectParameters>
            <asp:QueryStringParameter Name="treeid" QueryStringField="treeid" Type="Int32" />
            <asp:QueryStringParameter Name="roletype" QueryStringField="roletype" Type="Int32" ConvertEmptyStringToNull="true" />
        </SelectParameters>
        <DeleteParameters>
            <asp:Parameter Name="id" Type="Int32" />
        </DeleteParameters>
    </asp:SqlDataSource>
</div>
</form>
</body>
</html>
