<%@ Page Language="C#" Inherits="edoc.edoc.Doc_viewlog" %>
<%@ Register TagPrefix="su" Namespace="SiteUtils" Assembly="edoc" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>历史版本</title>
    <meta charset="utf-8" />
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <table class="layui-table">
            <thead>
                <tr><th>文件名</th><th>类型</th><th>大小(KB)</th><th>更新人</th><th>日期</th><th>说明</th><th>操作</th></tr>
            </thead>
            <tbody>
                <asp:Repeater ID="rpt_list" runat="server" OnItemDataBound="rpt_list_ItemDataBound">
                    <ItemTemplate>
                        <tr>
                            <td><%# HttpUtility.HtmlEncode(Eval("filename")) %></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("ext")) %></td>
                            <td><asp:Label ID="lblSize" runat="server" /></td>
                            <td><asp:Label ID="lblusername" runat="server" /></td>
                            <td><asp:Label ID="lbl_createdate" runat="server" /></td>
                            <td><%# HttpUtility.HtmlEncode(Eval("note")) %></td>
                            <td><a class="layui-btn layui-btn-xs" target="_blank" href="binn.aspx?id=<%# Eval("id") %>&table=docs_logs&guid=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("guid"))) %>&down=1">下载此版本</a></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
            </tbody>
        </table>
        <su:CollectionPager ID="cp1" runat="server" />
    </form>
</body>
</html>
