<%@ Page Language="C#" Inherits="edoc.edoc.NewPage" %>
<!DOCTYPE html>
<html>
<head runat="server">
    <meta charset="utf-8" />
    <title>文件夹</title>
    <link rel="stylesheet" href="../node_modules/layui/dist/css/layui.css" />
    <script src="../node_modules/layui/dist/layui.js"></script>
    <script>var layer = layui.layer;</script>
</head>
<body>
<form id="form1" runat="server">
<div class="layui-container">
    <asp:Panel ID="pnl_new" runat="server" Visible="false">
        <div class="layui-form-item"><label class="layui-form-label">上级文件夹</label>
            <div class="layui-input-block"><asp:Label ID="lbl_parent" runat="server" CssClass="layui-form-mid" /></div></div>
        <div class="layui-form-item"><label class="layui-form-label">文件夹名称</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_foldername" runat="server" CssClass="layui-input" />
            <asp:RequiredFieldValidator ID="RequiredFieldValidator1" runat="server" ControlToValidate="txt_foldername" ValidationGroup="new" Display="Dynamic" ErrorMessage="请输入文件夹名称" /></div></div>
        <div class="layui-form-item"><label class="layui-form-label">备注</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_note" runat="server" TextMode="MultiLine" CssClass="layui-textarea" /></div></div>
        <asp:Button ID="btn_Submit" runat="server" Text="新建" CssClass="layui-btn" ValidationGroup="new" OnClick="btn_Submit_Click" />
    </asp:Panel>

    <asp:Panel ID="pnl_edit" runat="server" Visible="false">
        <div class="layui-form-item"><label class="layui-form-label">原名称</label>
            <div class="layui-input-block"><asp:Label ID="lbl_foldername2" runat="server" CssClass="layui-form-mid" /></div></div>
        <div class="layui-form-item"><label class="layui-form-label">新名称</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_newfoldername2" runat="server" CssClass="layui-input" /></div></div>
        <div class="layui-form-item"><label class="layui-form-label">备注</label>
            <div class="layui-input-block"><asp:TextBox ID="txt_note2" runat="server" TextMode="MultiLine" CssClass="layui-textarea" /></div></div>
        <asp:Button ID="btn_edit" runat="server" Text="保存" CssClass="layui-btn" OnClick="btn_edit_Click" />
    </asp:Panel>

    <asp:Panel ID="pnl_del" runat="server" Visible="false">
        <blockquote class="layui-elem-quote">确定删除文件夹 <asp:Label ID="lbl_foldername" runat="server" /> ？删除后可在回收站恢复。</blockquote>
        <asp:Button ID="btn_del" runat="server" Text="删除" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_Click" />
    </asp:Panel>

    <asp:Panel ID="pnl_move" runat="server" Visible="false">
        <div class="layui-form-item"><label class="layui-form-label">文件夹</label>
            <div class="layui-input-block"><asp:Label ID="lbl_foldername3" runat="server" CssClass="layui-form-mid" /></div></div>
        <div class="layui-form-item"><label class="layui-form-label">移动到</label>
            <div class="layui-input-block"><asp:DropDownList ID="ddl_parentname" runat="server" /></div></div>
        <asp:Button ID="btn_move" runat="server" Text="移动" CssClass="layui-btn" OnClick="btn_move_Click" />
    </asp:Panel>
</div>
</form>
</body>
</html>
