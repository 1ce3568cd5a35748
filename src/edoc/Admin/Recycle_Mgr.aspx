<%@ Page Language="C#" Inherits="edoc.Admin.Recycle_Mgr" MasterPageFile="~/edoc/Admin.Master" Title="回收站" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <div class="layui-inline">文件名 <asp:TextBox ID="txt_filename" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">删除人 <asp:TextBox ID="txt_deleteuser" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">删除日期从 <asp:TextBox ID="dt_from" runat="server" CssClass="layui-input" placeholder="yyyy-MM-dd" /></div>
        <div class="layui-inline">到 <asp:TextBox ID="dt_to" runat="server" CssClass="layui-input" placeholder="yyyy-MM-dd" /></div>
        <div class="layui-inline">每页
            <asp:DropDownList ID="ddl_pagesize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_pagesize_SelectedIndexChanged">
                <asp:ListItem Value="10">10</asp:ListItem>
                <asp:ListItem Value="20">20</asp:ListItem>
                <asp:ListItem Value="50">50</asp:ListItem>
            </asp:DropDownList>
        </div>
        <div class="layui-inline">
            <asp:Button ID="btn_search" runat="server" Text="查询" CssClass="layui-btn" OnClick="btn_search_Click" />
            <asp:Button ID="btn_restore" runat="server" Text="还原选中" CssClass="layui-btn layui-btn-normal" OnClick="btn_restore_Click" />
            <asp:Button ID="btn_del" runat="server" Text="清空回收站" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_Click" OnClientClick="return confirm('确定清空回收站？文档将被彻底删除。');" />
        </div>
    </div>

    <asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
        <LayoutTemplate>
            <table class="layui-table">
                <thead>
                    <tr><th></th><th>文件名</th><th>上传人</th><th>上传时间</th><th>删除时间</th><th>删除人</th></tr>
                </thead>
                <tbody>
                    <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                </tbody>
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><input type="checkbox" name="hf_ids" value="<%# Eval("id") %>" /></td>
                <td><%# HttpUtility.HtmlEncode(Eval("filename")) %></td>
                <td><%# Eval("username") %></td>
                <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("deletedate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("deleteuser") %></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate>
            <div class="layui-text">回收站是空的</div>
        </EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="10">
        <Fields>
            <asp:NextPreviousPagerField ButtonType="Link" ShowFirstPageButton="true" ShowNextPageButton="false" FirstPageText="首页" PreviousPageText="上一页" />
            <asp:NumericPagerField ButtonCount="10" />
            <asp:NextPreviousPagerField ButtonType="Link" ShowLastPageButton="true" ShowPreviousPageButton="false" LastPageText="末页" NextPageText="下一页" />
        </Fields>
    </asp:DataPager>
</asp:Content>
