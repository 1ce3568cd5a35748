<%@ Page Language="C#" Inherits="edoc.admin.SendNotice" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>邮件通知</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer; if (!layer) { layui.use("layer", function () { layer = layui.layer; }); }</script>
</head>
<body>
    <form id="form1" runat="server">
        <ul class="layui-nav">
            <li class="layui-nav-item"><a href="Doc_Mgr.aspx">返回管理后台</a></li>
            <li class="layui-nav-item layui-this"><a href="SendNotice.aspx">邮件通知</a></li>
            <li class="layui-nav-item"><a href="sendlog.aspx">发送日志</a></li>
        </ul>
        <div class="layui-fluid">
            <div class="layui-form-item">
                <div class="layui-inline">日期 <asp:TextBox ID="txt_dt" runat="server" CssClass="layui-input" placeholder="yyyy-MM-dd" /></div>
                <div class="layui-inline">
                    <asp:Button ID="Button1" runat="server" Text="查看" CssClass="layui-btn layui-btn-normal" OnClick="Button1_Click" />
                    <asp:Button ID="send" runat="server" Text="发送" CssClass="layui-btn" OnClick="send_Click" OnClientClick="return confirm('确定把当天上传的文档通知发送给各文件夹的用户？');" />
                </div>
            </div>
            <table class="layui-table">
                <thead>
                    <tr><th>文件夹ID</th><th>收件人</th><th>文件</th></tr>
                </thead>
                <tbody>
                    <asp:Literal ID="cnt" runat="server" />
                </tbody>
            </table>
        </div>
    </form>
</body>
</html>
