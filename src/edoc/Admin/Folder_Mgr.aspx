<%@ Page Language="C#" Inherits="edoc.Admin.Folder_Mgr" MasterPageFile="~/edoc/Admin.Master" Title="文件夹管理" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <span class="layui-word-aux">点击文件夹进行隐藏、删除、恢复操作；括号中为文档数。</span>
        <a class="layui-btn layui-btn-sm" href="javascript:;" onclick="openFolderPop('Folder_Gen2.aspx?treeid=0', '导出全部到 temp/root')">导出全部到 temp/root</a>
    </div>
    <asp:TreeView ID="TreeView1" runat="server" ExpandDepth="2" ShowLines="true" NodeIndent="20" />
</asp:Content>
<asp:Content ContentPlaceHolderID="footer" runat="server">
    <script>
        function openFolderPop(url, title) {
            layer.open({
                type: 2,
                title: title,
                area: ['520px', '360px'],
                content: url,
                end: function () { location.href = location.pathname; }
            });
        }
        document.addEventListener('click', function (e) {
            var a = e.target.closest ? e.target.closest('a') : null;
            if (!a) return;
            // node links are "###<id>"; the expand/collapse links (javascript:TreeView_ToggleExpand(...'###<id>'...)) don't end so
            var m = (a.getAttribute('href') || '').match(/###(\d+)$/);
            if (!m) return;
            e.preventDefault();
            openFolderPop('folder_op.aspx?treeid=' + m[1], '文件夹操作');
        });
    </script>
</asp:Content>
