<%@ Page Language="C#" Inherits="edoc.edoc.FolderSecrityAdd" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>添加权限</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <div class="layui-form-item"><label class="layui-form-label">类型</label>
        <div class="layui-input-block">
            <asp:RadioButtonList ID="rpt_roletype" runat="server" RepeatDirection="Horizontal" RepeatLayout="Flow">
                <asp:ListItem Text="用户" Value="user" Selected="True" />
                <asp:ListItem Text="组" Value="group" />
            </asp:RadioButtonList>
        </div></div>
    <div class="layui-form-item"><label class="layui-form-label">用户/组</label>
        <div class="layui-input-block">
            <asp:TextBox ID="txt_user" runat="server" CssClass="layui-input" placeholder="多个用 ; 分隔" />
            <button type="button" class="layui-btn layui-btn-sm layui-btn-normal" onclick="pick()">选择</button>
        </div></div>
    <div class="layui-form-item"><div class="layui-input-block">
        <asp:CheckBox ID="cb_allowsub" runat="server" Text="应用到子文件夹" />
        <asp:CheckBox ID="cb_down" runat="server" Text="允许下载" />
    </div></div>
    <div class="layui-form-item"><div class="layui-input-block">
        <asp:LinkButton ID="Add" runat="server" CssClass="layui-btn" OnClick="Add_Click">添加</asp:LinkButton>
    </div></div>
</div>
</form>
<script>
    // user or group picker (../Portals/Popup.aspx); it calls SetUser("a#b#") on this page
    function pick() {
        var r = document.querySelector('input[name="<%= rpt_roletype.UniqueID %>"]:checked');
        layer.open({ type: 2, title: '选择', content: '../Portals/Popup.aspx?type=' + (r ? r.value : 'user'),
            area: [Math.min(650, window.innerWidth) + 'px', Math.min(480, window.innerHeight) + 'px'] });
    }
    function SetUser(items) {
        document.getElementById('<%= txt_user.ClientID %>').value = items.split('#').filter(function (s) { return s; }).join(';');
    }
</script>
</body>
</html>
