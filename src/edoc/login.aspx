<%@ Page Language="C#" Inherits="System.Web.UI.Page" %>
<%-- 登录（统一认证的替身）：以 users_users 中的登录名和密码登录 --%>
<script runat="server">
    protected void btn_login_Click(object sender, EventArgs e)
    {
        System.Data.DataTable dt = new System.Data.DataTable();
        using (System.Data.SqlClient.SqlDataAdapter da = new System.Data.SqlClient.SqlDataAdapter("select uid, username, displayname from users_users where username=@username and password=@password", Helper.GetCon()))
        {
            da.SelectCommand.Parameters.AddWithValue("@username", txt_username.Text);
            da.SelectCommand.Parameters.AddWithValue("@password", txt_password.Text);
            da.Fill(dt);
        }
        if (dt.Rows.Count == 0)
        {
            Helper.Result(this, "登录名或密码错误");
            return;
        }
        Session.Clear();
        Session["uid"] = (int)dt.Rows[0]["uid"];
        Session["loginname"] = dt.Rows[0]["username"].ToString();
        Session["username"] = dt.Rows[0]["displayname"].ToString();
        Response.Redirect("edoc/docs.aspx");
    }
</script>
<!DOCTYPE html>
<html>
<head runat="server">
    <title>登录</title>
    <link rel="stylesheet" href="node_modules/layui/dist/css/layui.css" />
</head>
<body>
    <form id="form1" runat="server" class="layui-form" style="width:320px;margin:80px auto">
        <div class="layui-form-item"><asp:TextBox ID="txt_username" runat="server" CssClass="layui-input" placeholder="登录名" /></div>
        <div class="layui-form-item"><asp:TextBox ID="txt_password" runat="server" TextMode="Password" CssClass="layui-input" placeholder="密码" /></div>
        <asp:Button ID="btn_login" runat="server" Text="登录" CssClass="layui-btn layui-btn-fluid" OnClick="btn_login_Click" />
    </form>
</body>
</html>
