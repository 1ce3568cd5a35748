<%@ Page Language="C#" Inherits="edoc.Admin.Doc_History" MasterPageFile="~/edoc/Admin.Master" Title="历史版本" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <div class="layui-inline">历史文件名 <asp:TextBox ID="txt_filename" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">主文件名 <asp:TextBox ID="txt_ofilename" runat="server" CssClass="layui-input" placeholder="输入 主文件已删除 可查孤立的历史版本" /></div>
        <div class="layui-inline">每页
            <asp:DropDownList ID="ddl_pagesize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_pagesize_SelectedIndexChanged">
                <asp:ListItem Value="10">10</asp:ListItem>
                <asp:ListItem Value="20">20</asp:ListItem>
                <asp:ListItem Value="50">50</asp:ListItem>
            </asp:DropDownList>
        </div>
        <div class="layui-inline">
            <asp:Button ID="btn_search" runat="server" Text="查询" CssClass="layui-btn" OnClick="btn_search_Click" />
            <asp:Button ID="btn_del" runat="server" Text="删除选中" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_Click" OnClientClick="return confirm('确定删除选中的历史版本？');" />
            <asp:Button ID="btn_del_90" runat="server" Text="删除90天前" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_90_Click" OnClientClick="return confirm('确定删除90天前的历史版本？');" />
        </div>
        <div class="layui-form-mid layui-word-aux">主文件名填 “主文件已删除” 可查出主文件已不存在的历史版本。</div>
    </div>

    <asp:ListView ID="lv_lists" runat="server" OnPagePropertiesChanging="lv_lists_PagePropertiesChanging">
        <LayoutTemplate>
            <table class="layui-table">
                <thead>
                    <tr><th></th><th>历史文件名</th><th>主文件名</th><th>时间</th><th></th></tr>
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
                <td><%# HttpUtility.HtmlEncode(Eval("ofilename")) %></td>
                <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><a href="../edoc/binn.aspx?id=<%# Eval("id") %>&table=docs_logs&guid=<%# Eval("guid") %>" target="_blank">下载</a></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate>
            <div class="layui-text">没有历史版本</div>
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
