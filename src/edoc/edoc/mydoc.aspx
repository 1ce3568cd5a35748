<%@ Page Language="C#" MasterPageFile="~/edoc/Edoc.Master" Inherits="edoc.edoc.mydoc" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-card">
        <div class="layui-card-header">我的文档</div>
        <div class="layui-card-body">
            <div class="layui-inline"><asp:TextBox ID="txt_key" runat="server" CssClass="layui-input" placeholder="文件名" onkeydown="if (event.keyCode == 13) { mydocSearch(); return false; }" /></div>
            <div class="layui-inline"><button type="button" class="layui-btn" onclick="mydocSearch()">搜索</button></div>
            <asp:HiddenField ID="hf_pagesize" runat="server" Value="10" />
            <table class="layui-table">
                <thead>
                    <tr><th>文件名</th><th>大小</th><th>上传人</th><th>日期</th><th>点击</th></tr>
                </thead>
                <tbody>
                    <asp:Repeater ID="rpt_list" runat="server" OnItemDataBound="rpt_list_ItemDataBound">
                        <ItemTemplate>
                            <tr>
                                <td><a target="_blank" href="preview.aspx?id=<%# Eval("id") %>&guid=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("guid"))) %>"><%# HttpUtility.HtmlEncode(Eval("filename")) %></a></td>
                                <td><asp:Label ID="lbl_size" runat="server" /></td>
                                <td><asp:Label ID="lblusername" runat="server" /></td>
                                <td><asp:Label ID="lbl_createdate" runat="server" /></td>
                                <td><%# Eval("click") %></td>
                            </tr>
                        </ItemTemplate>
                    </asp:Repeater>
                </tbody>
            </table>
            <div><asp:Literal ID="lbl_pagesize" runat="server" /></div>
        </div>
    </div>
    <script>
        function mydocSearch() {
            var k = document.getElementById('<%= txt_key.ClientID %>').value;
            location.href = 'mydoc.aspx?key=' + encodeURIComponent(k);
        }
        (function () {
            var m = /[?&]key=([^&]*)/.exec(location.search);
            if (m) {
                try { document.getElementById('<%= txt_key.ClientID %>').value = decodeURIComponent(m[1].replace(/\+/g, ' ')); } catch (e) { }
            }
        })();
    </script>
</asp:Content>
