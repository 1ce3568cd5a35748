/*
 * Tests that call the site's helper classes directly instead of through HTTP: ticket notices, user
 * queries, role checks and image resizing. Notices are checked by reading the last line the sender
 * appended to wx_outbox.txt. Role and "me" queries read the user id from the session, so SignIn
 * must run first to install a fake HttpContext with that session. The test data is inserted into
 * the shared database at the start of each test.
 */
using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Web;
using System.Web.SessionState;
using Xunit;

//公共调用：企业微信工单通知、用户查询、角色规则、图片缩放
public class CallsTests
{
    /// <summary>
    /// Builds a request context for Site.Url with an in-process session holding only uid. It stores
    /// the context in HttpContext.Current, so every later static lookup on this thread sees that
    /// user until SignIn is called again.
    /// </summary>
    static void SignIn(int uid)
    {
        //Mono 建 HttpContext 时改用网站的配置系统，这里换回测试程序的配置（连接串等）
        var system = typeof(System.Configuration.ConfigurationManager).GetField("configSystem", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Static);
        // The configuration system must be read before the HttpContext is constructed and written
        // back right after, or later database calls would read the web site's settings.
        object client = system.GetValue(null);
        var ctx = new HttpContext(new HttpRequest("", Site.Url, ""), new HttpResponse(TextWriter.Null));
        system.SetValue(null, client);
        SessionStateUtility.AddHttpSessionStateToContext(ctx, new HttpSessionStateContainer("t", new SessionStateItemCollection(), new HttpStaticObjectsCollection(), 10, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = ctx;
        ctx.Session["uid"] = uid;
    }

    static string LastNotice()
    {
        // Each notice is one line whose tab-separated fields include the receiver, so the asserts
        // look for a user name between tabs.
        return File.ReadAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wx_outbox.txt")).Last();
    }

    [Fact]
    public void TicketNotices_ReachTheRightReceiverWithTheTicketLink()
    {
        // wang is a member of 项目甲, li is the ticket's step1name and zhao its step3name. New and
        // denied tickets must reach wang, while accepted and finished tickets reach li.
        Db.Exe("insert into proj_user (projname, username) values ('项目甲', 'wang')");
        Db.Exe("insert into helpdesk_lists (proj, step1name, step3name) values ('项目甲', 'li', 'zhao')");
        string id = Db.Scalar("select max(id) from helpdesk_lists").ToString();
        WxMsg.WX_New_Notice(id, "项目甲");
        Assert.Contains("\twang\t", LastNotice());
        Assert.Contains("http://127.0.0.1:8080/m/ticket_assign.aspx?id=" + id, LastNotice());
        WxMsg.WX_Accept_Notice(id);
        Assert.Contains("\tli\t", LastNotice());
        Assert.Contains("zhao", LastNotice());
        WxMsg.WX_Deny_Notice(id);
        Assert.Contains("\twang\t", LastNotice());
        WxMsg.WX_Assign_Notice("zhao", id, "请处理");
        Assert.Contains("m/Ticket_Accept.aspx?id=" + id, LastNotice());
        WxMsg.WX_Finish_Notice("", id);
        Assert.Contains("\tli\t", LastNotice());
    }

    [Fact]
    public void UserQueries_ReadAuditorsSupportersAndMe()
    {
        Db.Exe("insert into users_users (username, displayname, email, title) values ('shen', '审核', 'shen@example.com', '单位')");
        string uid = Db.Scalar("select uid from users_users where username='shen'").ToString();
        Db.Exe("insert into users_usersinroles (uid, rolename) values (" + uid + ", 'Audit')");
        Db.Exe("insert into users_usersinroles (uid, rolename) values (" + uid + ", 'Supporter')");
        // Results come back as ids or addresses each followed by ';', so matching "uid;" also
        // avoids a false hit on a longer id.
        Assert.Contains(uid + ";", UserQueries.GetDefaultAuditUids());
        Assert.Contains("shen@example.com;", UserQueries.GetDefaultAuditEmails());
        Assert.Contains("shen", UserQueries.GetSupporter().Tables[0].Rows.Cast<System.Data.DataRow>().Select(r => r["username"].ToString()));
        Assert.Empty(UserQueries.GetXjSupporter().Tables[0].Rows.Cast<object>());
        Assert.Equal("单位", UserQueries.GetWxdw().Tables[0].Rows[0]["title"]);
        SignIn(1);
        // User 1 is the administrator, so MyId and MyRole read back from the session set by
        // SignIn.
        Assert.Equal("1", UserQueries.MyId);
        Assert.Equal("Administrators", UserQueries.MyRole);
    }

    [Fact]
    public void Roles_FollowTheirRules()
    {
        // Role2 treats "All Roles" as the first argument as matching even an empty second list. It
        // compares names without regard to case, since Audit matches audit.
        Assert.True(Role2.IsInAnyRoles("All Roles", ""));
        Assert.True(Role2.IsInAnyRoles("Administrators;Audit", "everyone;audit"));
        // Empty entries and everyone in the second list do not grant Administrators in Role2.
        Assert.False(Role2.IsInAnyRoles("Administrators", "everyone;;"));
        Assert.True(RoleHelper.IsInAnyRoles("Everyone", "x;everyone"));
        // RoleHelper matches Everyone case-insensitively, but "all roles" in the second argument
        // does not stand for everyone.
        Assert.False(RoleHelper.IsInAnyRoles("everyone", "all roles"));
        SignIn(1);
        Assert.True(Role2.IsAdmin && Role2.IsAudit && Role2.IsSupporter && RoleHelper.IsAdmin);
        SignIn(2);
        // User 2 holds none of these roles, and edit mode stays off until the session value edit
        // is set to "1".
        Assert.False(Role2.IsAdmin || Role2.IsAudit || Role2.IsSupporter || RoleHelper.IsAdmin || RoleHelper.isEditMode);
        HttpContext.Current.Session["edit"] = "1";
        Assert.True(RoleHelper.isEditMode);
    }

    [Fact]
    public void ResizeImageFile_KeepsTheShapeAt120Pixels()
    {
        // Both a tall and a wide image are checked. The longer side becomes 120 and the shorter
        // keeps the ratio, so 100x300 gives 40x120 and 300x100 gives 120x40.
        foreach (var size in new[] { new Size(100, 300), new Size(300, 100) })
        {
            var ms = new MemoryStream();
            using (var bmp = new Bitmap(size.Width, size.Height)) bmp.Save(ms, System.Drawing.Imaging.ImageFormat.Png);
            using (var img = Image.FromStream(new MemoryStream(ResizeImg.ResizeImageFile(ms.ToArray()))))
                Assert.Equal(size.Width > size.Height ? new Size(120, 40) : new Size(40, 120), img.Size);
        }
    }
}
