<%@ Page Language="C#" MasterPageFile="~/edoc/Edoc.Master" Inherits="edoc.edoc.taglist" %>
<asp:Content ID="Content1" ContentPlaceHolderID="head" runat="server">
</asp:Content>
<asp:Content ID="Content2" ContentPlaceHolderID="ContentPlaceHolder1" runat="server">
    <div class="layui-card">
        <div class="layui-card-header">标签：<asp:Literal ID="lt_tag" runat="server" Mode="Encode" /> <a href="pop_tag.aspx">全部标签</a></div>
        <div class="layui-card-body">
            <asp:ListView ID="lv_list" runat="server" DataSourceID="SqlDataSource1">
                <LayoutTemplate>
                    <table class="layui-table">
                        <thead>
                            <tr><th>文件名</th><th>大小(KB)</th><th>上传人</th><th>日期</th></tr>
                        </thead>
                        <tbody>
                            <tr id="itemPlaceholder" runat="server"></tr>
                        </tbody>
                    </table>
                </LayoutTemplate>
                <ItemTemplate>
                    <tr>
                        <td><a target="_blank" href="preview.aspx?id=<%# Eval("id") %>&guid=<%# HttpUtility.UrlEncode(Convert.ToString(Eval("guid"))) %>"><%# HttpUtility.HtmlEncode(Eval("filename")) %></a></td>
                        <td><%# Eval("size") %></td>
                        <td><%# HttpUtility.HtmlEncode(Eval("username")) %></td>
                        <td><%# Eval("createdate", "{0:yyyy-MM-dd HH:mm}") %></td>
                    </tr>
                </ItemTemplate>
                <EmptyDataTemplate>
                    <p>该标签下没有文档</p>
                </EmptyDataTemplate>
            </asp:ListView>
            <asp:DataPager ID="DataPager1" runat="server" PagedControlID="lv_list" PageSize="10">
                <Fields>
                    <asp:NumericPagerField ButtonType="Link" />
                </Fields>
            </asp:DataPager>
            <asp:SqlDataSource ID="SqlDataSource1" runat="server" ConnectionString="<%$ ConnectionStrings:ConnectionString %>"
                SelectCommand="select edoc_docs.id, edoc_docs.guid, edoc_docs.filename, edoc_docs.size, edoc_docs.username, edoc_docs.createdate from edoc_docs inner join tags on tags.edocid=edoc_docs.id where edoc_docs.isdelete=0 and tags.tagname=@tagname order by edoc_docs.id desc">
                <SelectParameters>
                    <asp:QueryStringParameter Name="tagname" QueryStringField="tagname" Type="String" />
                </SelectParameters>
            </asp:SqlDataSource>
        </div>
    </div>
</asp:Content>
