<%@ Page Language="C#" Inherits="edoc.Admin.Doc_Mgr" MasterPageFile="~/edoc/Admin.Master" Title="文档管理" %>
<asp:Content ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-form-item">
        <div class="layui-inline">文件名 <asp:TextBox ID="txt_filename" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">文件夹 <asp:TextBox ID="txt_foldername" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">上传人 <asp:TextBox ID="txt_username" runat="server" CssClass="layui-input" /></div>
        <div class="layui-inline">上传日期从 <asp:TextBox ID="txt_from1" runat="server" CssClass="layui-input" placeholder="yyyy-MM-dd" /></div>
        <div class="layui-inline">到 <asp:TextBox ID="txt_to1" runat="server" CssClass="layui-input" placeholder="yyyy-MM-dd" /></div>
        <div class="layui-inline">每页
            <asp:DropDownList ID="ddl_pagesize" runat="server" AutoPostBack="true" OnSelectedIndexChanged="ddl_pagesize_SelectedIndexChanged">
                <asp:ListItem Value="10">10</asp:ListItem>
                <asp:ListItem Value="20">20</asp:ListItem>
                <asp:ListItem Value="50">50</asp:ListItem>
            </asp:DropDownList>
        </div>
        <div class="layui-inline">
            <asp:Button ID="Button1" runat="server" Text="查询" CssClass="layui-btn" />
            <asp:Button ID="btn_del" runat="server" Text="删除选中" CssClass="layui-btn layui-btn-danger" OnClick="btn_del_Click" OnClientClick="return confirm('确定把选中的文档删除到回收站？');" />
        </div>
        <div class="layui-inline">共 <asp:Label ID="lbl_count" runat="server" Text="0" /> 个文档</div>
    </div>

    <asp:ListView ID="lv_lists" runat="server" DataSourceID="SqlDataSource1">
        <LayoutTemplate>
            <table class="layui-table">
                <thead>
                    <tr><th></th><th>文件名</th><th>文件夹</th><th>上传人</th><th>上传时间</th><th>大小(KB)</th></tr>
                </thead>
                <tbody>
                    <asp:PlaceHolder ID="itemPlaceholder" runat="server" />
                </tbody>
            </table>
        </LayoutTemplate>
        <ItemTemplate>
            <tr>
                <td><input type="checkbox" name="hf_ids" value="<%# Eval("id") %>" /></td>
                <td><a href="../edoc/binn.aspx?id=<%# Eval("id") %>&guid=<%# Eval("guid") %>" target="_blank"><%# HttpUtility.HtmlEncode(Eval("filename")) %></a></td>
                <td><%# Eval("foldername") %></td>
                <td><%# Eval("username") %></td>
                <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                <td><%# Eval("size") %></td>
            </tr>
        </ItemTemplate>
        <EmptyDataTemplate>
            <div class="layui-text">没有文档</div>
        </EmptyDataTemplate>
    </asp:ListView>
    <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_lists" PageSize="10">
        <Fields>
            <asp:NextPreviousPagerField ButtonType="Link" ShowFirstPageButton="true" ShowNextPageButton="false" ShowPreviousPageButton="true" FirstPageText="首页" PreviousPageText="上一页" />
            <asp:NumericPagerField ButtonCount="10" />
            <asp:NextPreviousPagerField ButtonType="Link" ShowLastPageButton="true" ShowNextPageButton="true" ShowPreviousPageButton="false" LastPageText="末页" NextPageText="下一页" />
        </Fields>
    </asp:DataPager>

    <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
        CancelSelectOnNullParameter="false" OnSelected="SqlDataSource1_Selected"
        SelectCommand="select edoc_docs.id, edoc_docs.filename, edoc_docs.username, edoc_docs.createdate, edoc_docs.size, edoc_docs.guid, edoc_folder.foldername from edoc_docs left join edoc_folder on edoc_docs.treeid=edoc_folder.id where edoc_docs.isdelete=0 and edoc_docs.filename like '%'+@filename+'%' and isnull(edoc_folder.foldername,'') like '%'+@foldername+'%' and edoc_docs.username like '%'+@username+'%' and edoc_docs.createdate>=@from1 and edoc_docs.createdate<@to1 order by edoc_docs.id desc">
        <SelectParameters>
            <asp:ControlParameter Name="filename" ControlID="txt_filename" PropertyName="Text" Type="String" DefaultValue="" ConvertEmptyStringToNull="false" />
            <asp:ControlParameter Name="foldername" ControlID="txt_foldername" PropertyName="Text" Type="String" DefaultValue="" ConvertEmptyStringToNull="false" />
            <asp:ControlParameter Name="username" ControlID="txt_username" PropertyName="Text" Type="String" DefaultValue="" ConvertEmptyStringToNull="false" />
            <asp:ControlParameter Name="from1" ControlID="txt_from1" PropertyName="Text" Type="DateTime" DefaultValue="1900-01-01" />
            <asp:ControlParameter Name="to1" ControlID="txt_to1" PropertyName="Text" Type="DateTime" DefaultValue="2999-12-31" />
        </SelectParameters>
    </asp:SqlDataSource>
</asp:Content>
