/*
 * xUnit tests that drive the admin pages through logged-in HTTP sessions from Site and then check
 * the effect in the database, in web.config or in files under the web folder. Each test uploads
 * its own documents with unique names, or inserts its own rows, so that filters and counts can
 * pick out exactly what it created. All tests share one database and one web.config. Tests that
 * change global state put it back in a finally block, and one recycle-bin test empties every
 * deleted document, not only its own.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using Xunit;
using static Site;

//后台：文档、回收站、历史版本、文件夹、导出、清理、邮件通知、预览设置
public class AdminTests
{
    [Fact]
    public void AdminPages_SendPlainUsersToDeny()
    {
        // A session that is not an administrator must be sent to deny.aspx. Its attempt to save
        // preview settings must leave web.config without the value it tried to write.
        var user = Site.User();
        user.Get("Admin/Doc_Mgr.aspx");
        Assert.EndsWith("deny.aspx", user.Location);
        user.Get("Admin/preview_setting.aspx?t=set&preview_type=x&kk_url=&officeweb365_id=plain");
        Assert.DoesNotContain("value=\"plain\"", File.ReadAllText(Files.Web("web.config")));
    }

    [Fact]
    public void DocMgr_FiltersCountsAndDeletesToRecycle()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("x"));
        // The unique file name plus the folder filter 技术 must narrow the list to this one
        // document. Folder 2 lies under 技术部, as the export test's path shows.
        string html = s.Click("Admin/Doc_Mgr.aspx", "Button1", F("txt_filename", doc["filename"].ToString(), "txt_foldername", "技术"));
        Assert.Contains(doc["filename"].ToString(), html);
        Assert.Matches("id=\"[^\"]*lbl_count\">1<", html);
        s.Click("Admin/Doc_Mgr.aspx", "btn_del", F("=hf_ids", doc["id"].ToString()));
        DataRow row = Db.Row("select isdelete, deleteuser from edoc_docs where id=" + doc["id"]);
        // Deleting from Doc_Mgr only flags the row. It sets isdelete to 1 and records the admin's
        // display name 管理员 in deleteuser, so the document moves to the recycle bin instead of
        // being removed.
        Assert.Equal(1, row["isdelete"]);
        Assert.Equal("管理员", row["deleteuser"]);
    }

    [Fact]
    public void RecycleMgr_SearchesRestoresAndEmpties()
    {
        var s = Site.Admin();
        DataRow a = s.UploadDoc(2, Uniq(".txt"), Files.Text("x")), b = s.UploadDoc(2, Uniq(".txt"), Files.Text("x"));
        // Both documents are flagged as deleted directly in the database, so the search below must
        // tell them apart by file name alone.
        Db.Exe("update edoc_docs set isdelete=1, deletedate=GETDATE(), deleteuser='管理员' where id in (" + a["id"] + "," + b["id"] + ")");
        string html = s.Click("Admin/Recycle_Mgr.aspx", "btn_search", F("txt_filename", a["filename"].ToString()));
        Assert.Contains(a["filename"].ToString(), html);
        Assert.DoesNotContain(b["filename"].ToString(), html);
        s.Click("Admin/Recycle_Mgr.aspx", "btn_restore", F("=hf_ids", a["id"].ToString()));
        Assert.Equal(0, Db.Scalar("select isdelete from edoc_docs where id=" + a["id"]));
        // Restoring with no ids posted must still answer 200 rather than fail.
        s.Click("Admin/Recycle_Mgr.aspx", "btn_restore");
        Assert.Equal(200, (int)s.Last.StatusCode);
        s.Click("Admin/Recycle_Mgr.aspx", "btn_del");
        // btn_del empties the whole recycle bin, so no row with isdelete=1 may remain, including
        // rows left deleted by other tests.
        Assert.Equal(0, Db.Scalar("select count(*) from edoc_docs where isdelete=1"));
    }

    [Fact]
    public void DocHistory_FindsOrphansAndDeletes()
    {
        var s = Site.Admin();
        // Both history rows point to docid -5, which no document has, so both count as orphans.
        // One is dated today and one 2000-01-01, so only the old one falls under the 90-day
        // cleanup.
        Db.Exe("insert into docs_logs (docid, createdate, filename, guid) values (-5, GETDATE(), '孤儿.txt', 'g1')");
        Db.Exe("insert into docs_logs (docid, createdate, filename, guid) values (-5, '2000-01-01', '陈旧.txt', 'g2')");
        string html = s.Click("Admin/Doc_History.aspx", "btn_search", F("txt_ofilename", "主文件已删除"));
        Assert.Contains("孤儿.txt", html);
        s.Click("Admin/Doc_History.aspx", "btn_del_90");
        Assert.Equal(0, Db.Scalar("select count(*) from docs_logs where filename='陈旧.txt'"));
        object id = Db.Scalar("select id from docs_logs where filename='孤儿.txt'");
        // The remaining orphan, still present because it is newer than 90 days, is then deleted by
        // id.
        s.Click("Admin/Doc_History.aspx", "btn_del", F("=hf_ids", id.ToString()));
        Assert.Equal(0, Db.Scalar("select count(*) from docs_logs where filename='孤儿.txt'"));
    }

    [Fact]
    public void FolderMgr_ShowsCountsAndFolderOpHidesRestoresDeletes()
    {
        var s = Site.Admin();
        // The folder tree labels each folder with its document count in parentheses.
        Assert.Matches("公司文档\\(\\d+\\)", s.Get("Admin/Folder_Mgr.aspx"));
        // The subfolder is created under the new folder, so both have paths starting with .3.<id>.
        // and the hide below must flag exactly these 2 rows.
        int id = Db.NewFolder("操作", 3), sub = Db.NewFolder("操作子", id);
        string url = "Admin/Folder_Op.aspx?treeid=" + id;
        string op = s.Get(url);
        Assert.Contains("../edoc/docs.aspx#/财务部/操作/", op);
        // A plain user posting the admin's own page must not hide the folder, so isdelete stays 0.
        Site.User().Click(url, "btn_hide", page: op);
        Assert.Equal(0, Db.Scalar("select isdelete from edoc_folder where id=" + id));
        s.Click(url, "btn_hide");
        Assert.Equal(2, Db.Scalar("select count(*) from edoc_folder where isdelete=1 and path like '.3." + id + ".%'"));
        // btn_restore brings back only this folder. btn_restore_all also restores the subfolder,
        // which the next check confirms.
        s.Click(url, "btn_restore");
        Assert.Equal(0, Db.Scalar("select isdelete from edoc_folder where id=" + id));
        s.Click(url, "btn_restore_all");
        Assert.Equal(0, Db.Scalar("select isdelete from edoc_folder where id=" + sub));
        s.Click(url, "btn_delete");
        // btn_delete removes the folder and everything under its path from edoc_folder.
        Assert.Equal(0, Db.Scalar("select count(*) from edoc_folder where path like '.3." + id + ".%'"));
    }

    [Fact]
    public void FolderGen_WritesSubFoldersAndDocuments()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("导出"));
        // Exporting from folder 1 writes each document under temp/root following the folder path,
        // with the uploaded content unchanged.
        Assert.Contains("操作成功", s.Click("Admin/Folder_Gen2.aspx?treeid=1", "gen_folder"));
        Assert.Equal("导出", File.ReadAllText(Files.Web("temp/root/技术部/" + doc["filename"])));
    }

    [Fact]
    public void CleanDb_MeasuresAndDeletesRubbish()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("x"));
        Db.Exe("update edoc_docs set isdelete=1 where id=" + doc["id"]);
        Assert.Contains("lbl_size1", s.Get("edoc/Clean_Db.aspx"));
        // The cleanup runs with every option ticked. It must physically delete the flagged
        // document and leave a temp folder in place after clearing temp.
        Assert.Contains("操作成功", s.Click("edoc/Clean_Db.aspx", "btn_del", F("cb_file", "on", "cb_history", "on", "txt_day", "90", "cb_temp", "on", "cb_shrikdb", "on")));
        Assert.Equal(0, Db.Scalar("select count(*) from edoc_docs where id=" + doc["id"]));
        Assert.True(Directory.Exists(Files.Web("temp")));
    }

    [Fact]
    public void SendNotice_MailsTheFoldersNewFilesAndLogsThem()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(1, Uniq(".txt"), Files.Text("x"));
        // Today's date is used as the filter so that the document just uploaded to folder 1 falls
        // inside the notice.
        string today = DateTime.Today.ToString("yyyy-MM-dd");
        string html = s.Click("Admin/SendNotice.aspx", "Button1", F("txt_dt", today));
        Assert.Contains("zhangsan@example.com", html);
        Assert.Contains(doc["filename"].ToString(), html);
        // The log is truncated first, so Db.Row reads the entry written by this send alone.
        Db.Exe("truncate table send_log");
        s.Click("Admin/SendNotice.aspx", "send", F("txt_dt", today));
        DataRow log = Db.Row("select * from send_log");
        Assert.Contains("edoc/docs.aspx#/公司文档", log["mailcontent"].ToString());
        Assert.Contains("zhangsan@example.com", log["sendto"].ToString());
        Assert.Contains(log["mailtitle"].ToString(), s.Get("Admin/sendlog.aspx"));
        // The button on sendlog.aspx clears the whole send log.
        s.Click("Admin/sendlog.aspx", "btn");
        Assert.Equal(0, Db.Scalar("select count(*) from send_log"));
    }

    [Fact]
    public void SendNotice_DoesNotLogAMailThatCannotBeSent()
    {
        var s = Site.Admin();
        Db.Exe("insert into users_users (username, displayname, email) values ('bad', '坏地址', 'not an address')");
        int id = Db.NewFolder("通知", 3);
        // The user with an invalid address is given rights on a new folder under folder 3, so the
        // notice run for that folder has a mail that cannot be sent.
        Db.Exe("insert into edoc_foldersecurity (treeid, attribute, name, roletype) values (" + id + ", 'user', 'bad', 0)");
        try
        {
            s.UploadDoc(id, Uniq(".txt"), Files.Text("x"));
            Db.Exe("truncate table send_log");
            s.Get("Admin/SendNotice.aspx?from=exe");
            Assert.Equal(0, Db.Scalar("select count(*) from send_log where sendto like '%not an address%'"));
        }
        finally
        {
            // The user is removed whatever the outcome, so later tests that list users or mail
            // recipients do not meet it. The folder is left in place.
            Db.Exe("delete from users_users where username='bad'");
        }
    }

    [Fact]
    public void PreviewSetting_SavesToWebConfig()
    {
        var s = Site.Admin();
        try
        {
            s.Get("Admin/preview_setting.aspx?t=set&preview_type=kkfileview&kk_url=" + Uri.EscapeDataString("http://127.0.0.1:8012/") + "&officeweb365_id=abc");
            Assert.Contains("key=\"officeweb365_id\" value=\"abc\"", File.ReadAllText(Files.Web("web.config")));
            Assert.Contains("value=\"abc\"", Site.Admin().Get("Admin/preview_setting.aspx"));
        }
        finally
        {
            // Puts back preview_type builtin and an empty officeweb365_id even when an assert
            // above fails, because web.config is shared by every test.
            Site.Admin().Get("Admin/preview_setting.aspx?t=set&preview_type=builtin&kk_url=" + Uri.EscapeDataString("http://127.0.0.1:8012/") + "&officeweb365_id=");
        }
    }
}
