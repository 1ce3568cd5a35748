/*
 * End-to-end checks of the user-facing pages against the live site and its database. They cover
 * sign-in, the folder tree and folder rights, every upload path, downloads with their PDF
 * watermark and read checks, renaming, tags, my documents, moving and the mobile list. Tests act
 * as the administrator or the plain user through Site and verify results by querying tables
 * directly through Db. They rely on seeded folders: 1 is the top folder, 2 sits under it and the
 * plain user can write there, and 3 is one the plain user can neither read nor write.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Net.Http;
using Xunit;
using static Site;

//用户区：登录、文件夹、权限、上传、下载、版本、重命名、标签、我的文档、移动、手机浏览
public class UserAreaTests
{
    [Fact]
    public void SignIn_MasterShowsNameAndAdminLinkOnlyToAdmins()
    {
        // The master page shows the display name and offers the management link to administrators
        // only.
        string admin = Site.Admin().Get("edoc/mydoc.aspx");
        Assert.Contains("管理员", admin);
        Assert.Contains("Admin/Doc_Mgr.aspx", admin);
        string user = Site.User().Get("edoc/mydoc.aspx");
        Assert.Contains("张三", user);
        Assert.DoesNotContain("Admin/Doc_Mgr.aspx", user);
        // A session that never logged in is sent to login, both on a GET and when posting back a
        // page captured from another session.
        var anon = new Site();
        anon.Get("edoc/mydoc.aspx");
        Assert.EndsWith("login.aspx", anon.Location);
        anon.Click("edoc/mydoc.aspx", null, page: user);
        Assert.EndsWith("login.aspx", anon.Location);
        // A wrong password stays on the login page and shows its error text.
        Assert.Contains("登录名或密码错误", new Site().Click("login.aspx", "btn_login", F("txt_username", "admin", "txt_password", "wrong")));
    }

    [Fact]
    public void FolderTree_PlainUserSeesOnlyGrantedFolders()
    {
        string admin = Site.Admin().Get("edoc/ajax_getfolder.aspx");
        Assert.Contains("财务部", admin);
        var user = Site.User();
        string root = user.Get("edoc/ajax_getfolder.aspx");
        // The root JSON nodes for the plain user include the top folder as a parent node but not
        // the department the admin sees.
        Assert.Contains("\"name\":\"公司文档\",\"isParent\":true", root);
        Assert.DoesNotContain("财务部", root);
        // Child nodes carry a hash url built from the folder names along the path.
        Assert.Contains("\"url\":\"#/公司文档/技术部\"", user.Get("edoc/ajax_getfolder.aspx?id=1"));
    }

    [Fact]
    public void NewFolder_AddEditMoveDelete()
    {
        var s = Site.Admin();
        string name = Uniq("");
        // After adding under folder 1, the new folder's path must be .1. plus its id, and it must
        // get as many rights rows as its parent.
        s.Click("edoc/new.aspx?action=add&treeid=1", "btn_Submit", F("txt_foldername", name, "txt_note", "说明"));
        DataRow row = Db.Row("select * from edoc_folder where foldername='" + name + "'");
        int id = (int)row["id"];
        Assert.Equal(".1." + id + ".", row["path"]);
        Assert.Equal(Db.Scalar("select count(*) from edoc_foldersecurity where treeid=1"), Db.Scalar("select count(*) from edoc_foldersecurity where treeid=" + id));

        s.Click("edoc/new.aspx?action=edit&treeid=" + id, "btn_edit", F("txt_newfoldername2", name + "改", "txt_note2", "新说明"));
        Assert.Equal(name + "改", Db.Scalar("select foldername from edoc_folder where id=" + id));

        // Moving under folder 3 rebuilds the path as .3.<id>.
        s.Click("edoc/new.aspx?action=move&treeid=" + id, "btn_move", F("ddl_parentname", "3"));
        Assert.Equal(".3." + id + ".", Db.Scalar("select path from edoc_folder where id=" + id));

        s.Click("edoc/new.aspx?action=del&treeid=" + id, "btn_del");
        // Deletion only sets isdelete to 1; the row itself remains.
        Assert.Equal(1, Db.Scalar("select isdelete from edoc_folder where id=" + id));

        // With f=m, the page returns to the parent's mobile list after adding.
        s.Click("edoc/new.aspx?action=add&treeid=1&f=m", "btn_Submit", F("txt_foldername", Uniq("")));
        Assert.EndsWith("/m/default.aspx?id=1", s.Location);
    }

    [Fact]
    public void NewFolder_RefusesMovingIntoItselfOrItsSubFolder()
    {
        var s = Site.Admin();
        // Folder 1 may be moved neither into itself nor under 2, whose path .1.2. shows it is a
        // child, and 2's path must stay unchanged.
        Assert.Contains("无法将自己类移动到自己类中", s.Click("edoc/new.aspx?action=move&treeid=1", "btn_move", F("ddl_parentname", "1")));
        Assert.Contains("无法将类别移到自己子类中", s.Click("edoc/new.aspx?action=move&treeid=1", "btn_move", F("ddl_parentname", "2")));
        Assert.Equal(".1.2.", Db.Scalar("select path from edoc_folder where id=2"));
    }

    [Fact]
    public void FolderSecurity_ListsRightsAndAddsPickedUsersToSubFolders()
    {
        var s = Site.Admin();
        string list = s.Get("edoc/FolderSecurity.aspx?treeid=2&roletype=1");
        Assert.Contains("zhangsan", list);
        Assert.Contains("读写Write", list);

        Assert.Contains("zhangsan", s.Get("Portals/Popup.aspx?type=user"));
        // The search result page is posted back with the chosen name in the mover's right list,
        // given with = because it is a raw form name.
        string page = s.Click("Portals/Popup.aspx?type=user", "Search", F("txtAD", "zhang"));
        Assert.Contains("parent.SetUser('zhangsan#')", s.Click("Portals/Popup.aspx?type=user", "btn_add", F("=BhMover1$right", "zhangsan"), page: page));
        Db.Exe("insert into users_users (username, displayname) values ('o''neil', '奥尼尔')");
        page = s.Click("Portals/Popup.aspx?type=user", "Search", F("txtAD", "neil"));
        Db.Exe("delete from users_users where username='o''neil'");
        Assert.Contains("parent.SetUser('o\\u0027neil#')", s.Click("Portals/Popup.aspx?type=user", "btn_add", F("=BhMover1$right", "o'neil"), page: page));

        int top = Db.NewFolder("权限", 0), sub = Db.NewFolder("权限子", top);
        // No button is pressed: __EVENTTARGET set to Add raises the postback. With allow-sub and
        // download checked, the grant must also appear on the sub-folder with sectype download.
        s.Click("edoc/FolderSecrityAdd.aspx?treeid=" + top + "&roletype=0", null, F("rpt_roletype", "user", "txt_user", "zhangsan;", "cb_allowsub", "on", "cb_down", "on", "=__EVENTTARGET", "Add"));
        Assert.Equal("download", Db.Scalar("select sectype from edoc_foldersecurity where treeid=" + sub + " and name='zhangsan' and roletype=0"));
        string url = "edoc/FolderSecurity.aspx?treeid=" + top;
        // The plain user posts a delete of the first grid row using the page the admin fetched,
        // and the grant must survive.
        Site.User().Click(url, null, F("=__EVENTTARGET", "GridView1", "=__EVENTARGUMENT", "Delete$0"), page: s.Get(url));
        Assert.NotNull(Db.Scalar("select id from edoc_foldersecurity where treeid=" + top + " and name='zhangsan'"));

        Assert.Contains("无权访问", Site.User().Get("edoc/FolderSecurity.aspx?treeid=1&roletype=0"));
        //只有读写权的用户不能给自己加设计权
        Site.User().Click("edoc/FolderSecrityAdd.aspx?treeid=2&roletype=2", null, F("rpt_roletype", "user", "txt_user", "zhangsan;", "=__EVENTTARGET", "Add"));
        Assert.Equal(0, Db.Scalar("select count(*) from edoc_foldersecurity where treeid=2 and name='zhangsan' and roletype=2"));
    }

    [Fact]
    public void IsNotice_SavesTheFolderSetting()
    {
        // Choosing 1 in the rbl_to list stores '1' in notice for folder 2.
        Site.Admin().Click("edoc/IsNotice.aspx?treeid=2", "btn_save", F("rbl_to", "1"));
        Assert.Equal("1", Db.Scalar("select notice from edoc_folder where id=2"));
    }

    [Fact]
    public void Gallery_SavesWholeFilesAndMergesChunks()
    {
        var s = Site.User();
        string name = Uniq(".txt");
        // A whole-file upload names its folder in currenttreeid; the handler answers 1, flags the
        // row isbigfile, and binn.aspx serves the same text back.
        var whole = new MultipartFormDataContent { { new StringContent("2"), "currenttreeid" }, { new ByteArrayContent(Files.Text("整个")), "file", name } };
        Assert.Equal("1", s.Send("Gallery/Gallery.aspx", whole));
        DataRow row = Db.Row("select * from edoc_docs where filename='" + name + "'");
        Assert.Equal(1, row["isbigfile"]);
        Assert.Equal("整个", s.Get("edoc/binn.aspx?id=" + row["id"] + "&guid=" + row["guid"]));

        string guid = Guid.NewGuid().ToString("N"), big = Uniq(".txt");
        for (int i = 0; i < 2; i++)
        {
            // Both chunks share one guid and must be acknowledged with hasError false, written
            // with the handler's own spacing.
            var chunk = new MultipartFormDataContent { { new StringContent(i.ToString()), "chunk" }, { new StringContent("2"), "chunks" }, { new StringContent(guid), "guid" }, { new StringContent("upload"), "types" }, { new ByteArrayContent(Files.Text("第" + i + "块")), "file", big } };
            Assert.Contains("\"hasError\" :\"false\"", s.Send("Gallery/Gallery.aspx", chunk));
        }
        var merge = new FormUrlEncodedContent(F("types", "merge", "chunk", "0", "guid", guid, "filename", big, "length", "12", "mineType", "text/plain", "treeid", "2"));
        Assert.Equal("1", s.Send("Gallery/Gallery.aspx", merge));
        row = Db.Row("select * from edoc_docs where filename='" + big + "'");
        // The merged file on disk holds the chunks in order, and bigfilepath is relative to the
        // edoc folder.
        Assert.Equal("第0块第1块", File.ReadAllText(Files.Web("edoc/" + row["bigfilepath"])));

        //不许的类型、无写权的文件夹：整个文件与合并都不保存
        Assert.Equal("0", s.Send("Gallery/Gallery.aspx", new MultipartFormDataContent { { new StringContent("2"), "currenttreeid" }, { new ByteArrayContent(Files.Text("x")), "file", "a.aspx" } }));
        // Folder 3 refuses the upload because the plain user has no write right there.
        Assert.Equal("0", s.Send("Gallery/Gallery.aspx", new MultipartFormDataContent { { new StringContent("3"), "currenttreeid" }, { new ByteArrayContent(Files.Text("x")), "file", name } }));
        // A chunk with a banned extension is sent under the same guid; its merge must then answer
        // 0.
        s.Send("Gallery/Gallery.aspx", new MultipartFormDataContent { { new StringContent("0"), "chunk" }, { new StringContent("1"), "chunks" }, { new StringContent(guid), "guid" }, { new StringContent("upload"), "types" }, { new ByteArrayContent(Files.Text("x")), "file", "b.aspx" } });
        Assert.Equal("0", s.Send("Gallery/Gallery.aspx", new FormUrlEncodedContent(F("types", "merge", "chunk", "0", "guid", guid, "filename", "b.aspx", "length", "1", "mineType", "text/plain", "treeid", "2"))));
    }

    [Fact]
    public void FolderUpload_GoesToTheMatchingSubFolderAndChecksTypeAndUser()
    {
        string name = Uniq(".txt");
        // The upload goes to folder 1 with 技术部 as the middle path segment, and it must land in
        // folder 2, the child of 1 with that name.
        Assert.Contains("\"errorcode\":\"0\"", Site.Admin().Upload(1, "top/技术部/" + name, Files.Text("x")).Replace(" ", ""));
        Assert.Equal(2, Db.Scalar("select treeid from edoc_docs where filename='" + name + "'"));
        //同一次登录里上传到两个各有“子一”的文件夹；a 的“子一”早于 a 建成，后被移入 a
        int sub = Db.NewFolder("子一", 0), a = Db.NewFolder(Uniq(""), 0), b = Db.NewFolder(Uniq(""), 0), sub2 = Db.NewFolder("子一", b);
        Db.Exe("update edoc_folder set parentid=" + a + ", path='." + a + "." + sub + ".' where id=" + sub);
        var s = Site.Admin();
        foreach (int folder in new[] { a, b })
        {
            // Each folder's upload page is opened first in the same session, and the file must
            // land in the 子一 under that folder rather than the first folder found with that name.
            s.Get("edoc/upload_large_file.aspx?treeid=" + folder);
            Assert.Contains("\"errorcode\":\"0\"", s.Upload(folder, "本地/子一/" + folder + name, Files.Text("x")).Replace(" ", ""));
        }
        Assert.Equal(sub, Db.Scalar("select treeid from edoc_docs where filename='" + a + name + "'"));
        Assert.Equal(sub2, Db.Scalar("select treeid from edoc_docs where filename='" + b + name + "'"));
        // Expected error codes: 1 for a banned extension, 5 for an anonymous session, 6 for a
        // folder the plain user cannot write.
        Assert.Contains("\"errorcode\":\"1\"", Site.Admin().Upload(1, "top/a.exe", Files.Text("x")).Replace(" ", ""));
        Assert.Contains("\"errorcode\":\"5\"", new Site().Upload(1, "top/b.txt", Files.Text("x")).Replace(" ", ""));
        Assert.Contains("\"errorcode\":\"6\"", Site.User().Upload(3, "top/c.txt", Files.Text("x")).Replace(" ", ""));
    }

    [Fact]
    public void SimpleUpload_SavesTheAttachment()
    {
        string html = Site.User().Click("SimlpeUploadFile.aspx?cid=7", "Button1", F("TextBox1", "附件"), Tuple.Create("FileUploader", "it's.txt", Files.Text("附件内容")));
        var m = System.Text.RegularExpressions.Regex.Match(html, "AddAttach\\('7','div_\\d+','/(uploads/[^']+)','it\\\\u0027s.txt'\\)");
        Assert.True(m.Success, html);
        Assert.Equal("附件内容", File.ReadAllText(Files.Web(m.Groups[1].Value)));
    }

    [Fact]
    public void Binn_WatermarksPdfsAndDeniesWithoutReadRight()
    {
        var user = Site.User();
        DataRow pdf = user.UploadDoc(2, Uniq(".pdf"), Files.Pdf("hello"));
        user.Get("edoc/binn.aspx?id=" + pdf["id"] + "&guid=" + pdf["guid"]);
        // Viewing a PDF redirects to a watermarked copy under /edoc/water/, whose size must differ
        // from the stored bytes.
        Assert.StartsWith("/edoc/water/", user.Location);
        string water = Files.Web(user.Location.Substring(1));
        byte[] marked = File.ReadAllBytes(water);
        Assert.NotEqual(((byte[])pdf["docs"]).Length, marked.Length);
        //水印斜排，逐字成行：去掉空白后比对
        var info = new System.Diagnostics.ProcessStartInfo("pdftotext", "-raw " + water + " -") { UseShellExecute = false, RedirectStandardOutput = true };
        string text = System.Text.RegularExpressions.Regex.Replace(System.Diagnostics.Process.Start(info).StandardOutput.ReadToEnd(), "\\s", "");
        // The marks expected are the viewer's display name, the fixed notice text and today's
        // date.
        foreach (string mark in new[] { "张三", "内部文件请勿外泄", DateTime.Now.ToString("yyyy-MM-dd") })
            Assert.Contains(mark, text);
        user.Get("edoc/binn.aspx?down=1&id=" + pdf["id"] + "&guid=" + pdf["guid"]);
        // down=1 must turn the response into an attachment.
        Assert.Equal("attachment", user.Last.Content.Headers.ContentDisposition.DispositionType);
        user.Get("edoc/binn.aspx?id=" + pdf["id"] + "&guid=x");
        Assert.EndsWith("deny.aspx", user.Location);

        // A document in folder 3 must be denied to the plain user but readable by the admin.
        DataRow secret = Site.Admin().UploadDoc(3, Uniq(".txt"), Files.Text("秘密"));
        user.Get("edoc/binn.aspx?id=" + secret["id"] + "&guid=" + secret["guid"]);
        Assert.EndsWith("deny.aspx", user.Location);
        Assert.Equal("秘密", Site.Admin().Get("edoc/binn.aspx?id=" + secret["id"] + "&guid=" + secret["guid"]));
        //无读权的文件夹里文档的历史版本
        Db.Exe("insert into docs_logs (docid, filename, ext, length, contenttype, docs, guid, isbigfile) select id, filename, ext, length, contenttype, docs, guid, 0 from edoc_docs where id=" + secret["id"]);
        user.Get("edoc/binn.aspx?table=docs_logs&id=" + Db.Scalar("select max(id) from docs_logs") + "&guid=" + secret["guid"]);
        Assert.EndsWith("deny.aspx", user.Location);
    }

    [Fact]
    public void UpdateDoc_KeepsHistoryAndTheViewlogListsIt()
    {
        var s = Site.User();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("第一版"));
        string url = "edoc/UpdateDoc.aspx?id=" + doc["id"] + "&treeid=2";
        Assert.Contains("禁止上传.exe类型的文件", s.Click(url, "Button1", null, Tuple.Create("UploadFile", "x.exe", Files.Text("x"))));
        // cb_genhis keeps a history copy: the current row then holds the new bytes and docs_logs
        // holds the old ones.
        s.Click(url, "Button1", F("cb_genhis", "on", "txt_comm", "第二版说明"), Tuple.Create("UploadFile", "new.txt", Files.Text("第二版")));
        DataRow now = Db.Row("select * from edoc_docs where id=" + doc["id"]);
        Assert.Equal(".txt", now["ext"]);
        Assert.Equal("第二版", System.Text.Encoding.UTF8.GetString((byte[])now["docs"]));
        Assert.Equal("第一版", System.Text.Encoding.UTF8.GetString((byte[])Db.Scalar("select docs from docs_logs where docid=" + doc["id"])));
        Assert.Contains(doc["filename"].ToString(), s.Get("edoc/doc_viewlog.aspx?id=" + doc["id"]));
        DataRow secret = Site.Admin().UploadDoc(3, Uniq(".txt"), Files.Text("秘密"));
        // The plain user's update to a document in folder 3 must leave its content unchanged.
        s.Click("edoc/UpdateDoc.aspx?id=" + secret["id"] + "&treeid=3", "Button1", null, Tuple.Create("UploadFile", "new.txt", Files.Text("改")));
        Assert.Equal("秘密", System.Text.Encoding.UTF8.GetString((byte[])Db.Scalar("select docs from edoc_docs where id=" + secret["id"])));

        //上传页存于磁盘的文件：两次更新后给出最新版，每个历史版本给出它自己的内容
        string big = Uniq(".txt");
        // Uploaded through the gallery, so the bytes live on disk under bigfilepath.
        s.Send("Gallery/Gallery.aspx", new MultipartFormDataContent { { new StringContent("2"), "currenttreeid" }, { new ByteArrayContent(Files.Text("甲版")), "file", big } });
        doc = Db.Row("select * from edoc_docs where filename='" + big + "'");
        foreach (string version in new[] { "乙版", "丙版" })
            s.Click("edoc/UpdateDoc.aspx?id=" + doc["id"] + "&treeid=2", "Button1", F("cb_genhis", "on"), Tuple.Create("UploadFile", big, Files.Text(version)));
        // After two updates with history, the current content is the third version, and the log
        // rows, ordered by id, hold the first and the second.
        Assert.Equal("丙版", s.Get("edoc/binn.aspx?id=" + doc["id"] + "&guid=" + doc["guid"]));
        DataTable logs = Db.Table("select id from docs_logs where docid=" + doc["id"] + " order by id");
        Assert.Equal("甲版", s.Get("edoc/binn.aspx?table=docs_logs&down=1&guid=" + doc["guid"] + "&id=" + logs.Rows[0]["id"]));
        Assert.Equal("乙版", s.Get("edoc/binn.aspx?table=docs_logs&down=1&guid=" + doc["guid"] + "&id=" + logs.Rows[1]["id"]));
    }

    [Fact]
    public void Rename_KeepsTheExtensionOfFilesAndRenamesFolders()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".b.txt"), Files.Text("x"));
        string url = "edoc/rename.aspx?id=" + doc["id"] + "&isfolder=0&treeid=2";
        // The rename form must show the name without its last extension, so x.b.txt appears as
        // x.b.
        Assert.Contains("value=\"" + doc["filename"].ToString().Replace(".txt", "\""), s.Get(url));
        Assert.Contains("'It\\u0027s','txt'", s.Click(url, "btn_ok", F("txt_newname", "It's")));
        Assert.Equal("It's.txt", Db.Scalar("select filename from edoc_docs where id=" + doc["id"]));
        // A file without an extension must still open the rename page with status 200.
        s.Get("edoc/rename.aspx?isfolder=0&treeid=2&id=" + s.UploadDoc(2, Uniq(""), Files.Text("x"))["id"]);
        Assert.Equal(200, (int)s.Last.StatusCode);
        int id = Db.NewFolder("改名前", 3);
        s.Click("edoc/rename.aspx?id=" + id + "&isfolder=1&treeid=" + id, "btn_ok", F("txt_newname", "改名后"));
        Assert.Equal("改名后", Db.Scalar("select foldername from edoc_folder where id=" + id));
    }

    [Fact]
    public void Tags_AreSavedCountedAndListed()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("x"));
        string tag = Uniq("");
        // The two tags are separated by a full-width comma, and both must become rows in tags.
        Assert.Contains("更新成功", s.Click("edoc/tag.aspx?id=" + doc["id"], "update", F("txt_tag", tag + "，合同", "txt_note", "备注")));
        Assert.Equal(2, Db.Scalar("select count(*) from tags where edocid=" + doc["id"]));
        Assert.Contains(tag, s.Get("edoc/pop_tag.aspx"));
        Assert.Contains(doc["filename"].ToString(), s.Get("edoc/taglist.aspx?tagname=" + tag));
    }

    [Fact]
    public void MyDoc_ListsMyDocumentsBySearch()
    {
        var s = Site.User();
        string a = Uniq(".txt"), b = Uniq(".txt");
        s.UploadDoc(2, a, Files.Text("x"));
        s.UploadDoc(2, b, Files.Text("x"));
        // The key is the 8-character random prefix of a, so b must not match.
        string html = s.Get("edoc/mydoc.aspx?key=" + a.Substring(0, 8));
        Assert.Contains(a, html);
        Assert.DoesNotContain(b, html);
    }

    [Fact]
    public void MoveFile_MovesFilesAndFolders()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".txt"), Files.Text("x"));
        int id = Db.NewFolder("待移动", 1);
        string later = Uniq("");
        int to = Db.NewFolder(later, 0);
        // One request moves a file and a folder: the file's treeid and the folder's path both
        // follow the target, and the target's tree shows the moved folder.
        s.Click("javascript/movefile.aspx?fileids=" + doc["id"] + "&folderids=" + id, "btn_move", F("ddl_parentname", to.ToString()));
        Assert.Equal(to, Db.Scalar("select treeid from edoc_docs where id=" + doc["id"]));
        Assert.Equal("." + to + "." + id + ".", Db.Scalar("select path from edoc_folder where id=" + id));
        Assert.Contains("\"url\":\"#/" + later + "/待移动\"", s.Get("edoc/ajax_getfolder.aspx?id=" + to));
    }

    [Fact]
    public void Mobile_ListsFolderWithLinksAsRightsAllow()
    {
        var s = Site.User();
        string name = Uniq(".txt");
        s.UploadDoc(2, name, Files.Text("x"));
        // Folder 2's mobile list shows the file and an upload link, since the user can write
        // there, but no add-folder link.
        string html = s.Get("m/default.aspx?id=2");
        Assert.Contains(name, html);
        Assert.Contains("upload_large_file.aspx?treeid=2", html);
        Assert.DoesNotContain("new.aspx?action=add", html);
        // Folder 1's mobile list links to its child folder 2.
        Assert.Contains("default.aspx?id=2", s.Get("m/default.aspx?id=1"));
    }
}
