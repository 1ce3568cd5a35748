<%@ Page Language="C#" Inherits="edoc.m._default" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <meta name="viewport" content="width=device-width, initial-scale=1" />
    <title>文档</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <a class="layui-btn layui-btn-primary layui-btn-sm" href="default.aspx">首页</a>
    <asp:PlaceHolder ID="ph_new" runat="server" Visible="false">
        <a class="layui-btn layui-btn-sm" href="../edoc/upload_large_file.aspx?treeid=<%= Request.QueryString["id"] %>">上传文件</a>
    </asp:PlaceHolder>
    <asp:PlaceHolder ID="ph_newfolder" runat="server" Visible="false">
        <a class="layui-btn layui-btn-sm" href="../edoc/new.aspx?action=add&amp;f=m&amp;treeid=<%= Request.QueryString["id"] %>">新建文件夹</a>
    </asp:PlaceHolder>

    <div id="mlist" data-download="<%= download %>" data-write="<%= ph_new.Visible ? "1" : "0" %>" data-design="<%= ph_newfolder.Visible ? "1" : "0" %>">
        <asp:PlaceHolder ID="ph_home" runat="server">
            <blockquote class="layui-elem-quote">首页：请选择文件夹</blockquote>
        </asp:PlaceHolder>
        <asp:ListView ID="lv_lists" runat="server">
            <LayoutTemplate>
                <table class="layui-table">
                    <thead><tr><th></th><th>文件夹</th><th></th></tr></thead>
                    <tbody><asp:PlaceHolder ID="itemPlaceholder" runat="server" /></tbody>
                </table>
            </LayoutTemplate>
            <ItemTemplate>
                <tr data-id="<%# Eval("id") %>" data-name="<%# Server.HtmlEncode(Eval("foldername") + "") %>" data-folder="1">
                    <td><input type="checkbox" name="folderids" value="<%# Eval("id") %>" /></td>
                    <td><i class="layui-icon layui-icon-folder"></i> <a class="folder" href="default.aspx?id=<%# Eval("id") %>"><%# Server.HtmlEncode(Eval("foldername") + "") %></a></td>
                    <td class="acts"></td>
                </tr>
            </ItemTemplate>
        </asp:ListView>
        <asp:PlaceHolder ID="ph_list" runat="server" Visible="false">
            <table class="layui-table">
                <thead><tr><th></th><th>文件名</th><th>大小(KB)</th><th>上传人</th><th>上传时间</th><th>点击</th><th></th></tr></thead>
                <tbody>
                <asp:Repeater ID="rpt_list" runat="server">
                    <ItemTemplate>
                        <tr data-id="<%# Eval("id") %>" data-guid="<%# Eval("guid") %>" data-ext="<%# Server.HtmlEncode(Eval("ext") + "") %>" data-treeid="<%# Eval("treeid") %>" data-name="<%# Server.HtmlEncode(Eval("filename") + "") %>">
                            <td><input type="checkbox" name="fileids" value="<%# Eval("id") %>" /></td>
                            <td><%# GetPreview(Eval("ext"), Eval("id"), Eval("guid"), Eval("treeid"), Eval("filename")) %></td>
                            <td><%# Eval("size") %></td>
                            <td><%# Eval("username") %></td>
                            <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                            <td><%# Eval("click") %></td>
                            <td class="acts"><%# download == "1" ? "<a href=\"../edoc/binn.aspx?id=" + Eval("id") + "&amp;guid=" + Eval("guid") + "&amp;down=1\">下载</a>" : "" %></td>
                        </tr>
                    </ItemTemplate>
                </asp:Repeater>
                </tbody>
            </table>
            <div class="pager"><asp:Literal ID="lbl_pagesize" runat="server" /></div>
        </asp:PlaceHolder>
    </div>
</div>
</form>
</body>
</html>
