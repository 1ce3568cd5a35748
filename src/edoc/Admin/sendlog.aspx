<%@ Page Language="C#" Inherits="edoc.Admin.SendLog" MasterPageFile="~/edoc/Admin.Master" Title="发送日志" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <asp:Button ID="btn" runat="server" Text="清空日志" CssClass="layui-btn layui-btn-danger" OnClick="btn_Click" OnClientClick="return confirm('确定清空发送日志？');" />
    </div>
    <asp:GridView ID="gv_lists" runat="server" DataSourceID="sds" AutoGenerateColumns="false" CssClass="layui-table"
        AllowPaging="true" PageSize="20" GridLines="None" EmptyDataText="没有发送记录">
        <Columns>
            <asp:BoundField DataField="senddate" HeaderText="发送时间" DataFormatString="{0:yyyy-MM-dd HH:mm:ss}" />
            <asp:BoundField DataField="sendto" HeaderText="收件人" />
            <asp:BoundField DataField="mailtitle" HeaderText="标题" />
        </Columns>
    </asp:GridView>
    <asp:SqlDataSource ID="sds" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        SelectCommand="select id, senddate, sendto, mailtitle from send_log order by id desc" />
</asp:Content>
