<%@ Page Language="C#" Inherits="edoc.edoc.Clean_Db" MasterPageFile="~/edoc/Admin.Master" Title="数据清理" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <table class="layui-table">
        <tbody>
            <tr>
                <td><asp:CheckBox ID="cb_file" runat="server" Text="删除垃圾文档（回收站中的文档和已删除文件夹中的文档）" /></td>
                <td><asp:Label ID="lbl_size1" runat="server" Text="0" /> MB</td>
            </tr>
            <tr>
                <td><asp:CheckBox ID="cb_history" runat="server" Text="删除历史版本：" />
                    <asp:TextBox ID="txt_day" runat="server" Text="90" Columns="4" /> 天前</td>
                <td><asp:Label ID="lbl_size2" runat="server" Text="0" /> MB</td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="cb_temp" runat="server" Text="清空临时文件夹（temp）" /></td>
            </tr>
            <tr>
                <td colspan="2"><asp:CheckBox ID="cb_shrikdb" runat="server" Text="收缩数据库" /></td>
            </tr>
        </tbody>
    </table>
    <asp:Button ID="btn_check" runat="server" Text="统计大小" CssClass="layui-btn layui-btn-normal" OnClick="btn_check_Click" />
    <asp:Button ID="btn_del" runat="server" Text="清理" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_Click" OnClientClick="return confirm('确定清理选中的项目？清理后不能恢复。');" />
</asp:Content>
