<%@ Page Language="C#" Inherits="edoc.Admin.Preview_Setting" MasterPageFile="~/edoc/Admin.Master" Title="预览设置" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <label class="layui-form-label">预览方式</label>
        <div class="layui-input-block">
            <label><input type="radio" name="preview_type" value="builtin" <%= preview_type == "builtin" ? "checked" : "" %> /> 内置预览</label>
            <label><input type="radio" name="preview_type" value="kkfileview" <%= preview_type == "kkfileview" ? "checked" : "" %> /> kkFileView</label>
            <label><input type="radio" name="preview_type" value="officeweb365" <%= preview_type == "officeweb365" ? "checked" : "" %> /> OfficeWeb365</label>
        </div>
    </div>
    <div class="layui-form-item">
        <label class="layui-form-label">kkFileView</label>
        <div class="layui-input-block"><asp:TextBox ID="kk_url" runat="server" ClientIDMode="Static" CssClass="layui-input" placeholder="kkFileView 地址，如 http://127.0.0.1:8012/" /></div>
    </div>
    <div class="layui-form-item">
        <label class="layui-form-label">OfficeWeb365</label>
        <div class="layui-input-block"><asp:TextBox ID="officeweb365_id" runat="server" ClientIDMode="Static" CssClass="layui-input" placeholder="OfficeWeb365 的 ID" /></div>
    </div>
    <div class="layui-form-item">
        <div class="layui-input-block"><button type="button" class="layui-btn" onclick="savePreviewSetting()">保存</button></div>
    </div>
</asp:Content>
<asp:Content ContentPlaceHolderID="footer" runat="server">
    <script>
        function savePreviewSetting() {
            // the page UrlDecodes kk_url and officeweb365_id once more after ASP.NET has decoded the query string: encode twice
            var enc = function (v) { return encodeURIComponent(encodeURIComponent(v || '')); };
            var type = $('input[name=preview_type]:checked').val() || '';
            var url = 'preview_setting.aspx?t=set&preview_type=' + encodeURIComponent(type)
                + '&kk_url=' + enc($('#kk_url').val())
                + '&officeweb365_id=' + enc($('#officeweb365_id').val())
                + '&_=' + new Date().getTime();
            $.get(url, function () { alert('保存成功'); }).fail(function () { alert('保存失败'); });
        }
    </script>
</asp:Content>
