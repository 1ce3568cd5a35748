/*
 * Shared test helpers. Site is one browser session against the locally hosted site with its own
 * cookie jar, so each instance is a separate login. Click imitates a WebForms postback: it replays
 * the page's hidden __ fields, maps control IDs to their rendered names and posts form or
 * multipart data. UploadDoc goes through the folder upload handler and reads the stored row back
 * with Db, which runs raw SQL through DBHelper, while Files builds payloads in memory. Parallel
 * runs are switched off because all tests share one site and one database.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Text.RegularExpressions;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

//站点的 HTTP 客户端：登录、GET、回发（带 __VIEWSTATE）、上传
public class Site
{
    public const string Url = "http://127.0.0.1:8080/";
    /// <summary>
    /// Redirects are not followed, so tests read the status and Location of the first response; the
    /// cookie container carries the session cookie between calls.
    /// </summary>
    readonly HttpClient http = new HttpClient(new HttpClientHandler { AllowAutoRedirect = false, CookieContainer = new CookieContainer() }) { BaseAddress = new Uri(Url), Timeout = TimeSpan.FromMinutes(3) };
    public HttpResponseMessage Last;

    //字段表：名, 值, 名, 值 ...
    public static Dictionary<string, string> F(params string[] kv)
    {
        var d = new Dictionary<string, string>();
        // Reads the array in pairs; a repeated name keeps its last value, and an odd count throws
        // on the missing value.
        for (int i = 0; i < kv.Length; i += 2) d[kv[i]] = kv[i + 1];
        return d;
    }

    /// <summary>
    /// Returns eight hex characters of a new GUID plus ext, such as 3f2a9c01.txt; tests find
    /// database rows by this name.
    /// </summary>
    public static string Uniq(string ext) { return Guid.NewGuid().ToString("N").Substring(0, 8) + ext; }

    public static Site Admin() { return new Site().Login("admin", "admin123"); }
    public static Site User() { return new Site().Login("zhangsan", "user123"); }

    public Site Login(string name, string password)
    {
        Click("login.aspx", "btn_login", F("txt_username", name, "txt_password", password));
        return this;
    }

    public string Get(string path)
    {
        Last = http.GetAsync(path).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    public string Location { get { return Last.Headers.Location == null ? null : Last.Headers.Location.ToString(); } }

    public string Send(string path, HttpContent content)
    {
        Last = http.PostAsync(path, content).Result;
        return Last.Content.ReadAsStringAsync().Result;
    }

    public static string Field(string html, string id)
    {
        // Rendered names of nested controls carry prefixes made of segments ending in $. The
        // pattern accepts the bare ID or any such prefix and returns the full name, so
        // X$txt_username matches the ID txt_username.
        Match m = Regex.Match(html, "name=\"((?:[^\"]*\\$)?" + Regex.Escape(id) + ")\"");
        Assert.True(m.Success, "no field " + id);
        return m.Groups[1].Value;
    }

    //打开页面，填入字段（按控件 ID），点击按钮；file 为上传控件 ID、文件名与内容
    public string Click(string path, string button, Dictionary<string, string> fields = null, Tuple<string, string, byte[]> file = null, string page = null)
    {
        // page lets a caller post HTML fetched earlier, even by another session, without a fresh
        // GET.
        string html = page ?? Get(path);
        var form = new List<KeyValuePair<string, string>>();
        // Replays the hidden fields whose names are two underscores followed by capitals, such as
        // __VIEWSTATE, with their values HTML-decoded. The pattern expects the type, name, id and
        // value attributes in that order.
        foreach (Match m in Regex.Matches(html, "<input type=\"hidden\" name=\"(__[A-Z]+)\" id=\"[^\"]*\" value=\"([^\"]*)\""))
            form.Add(new KeyValuePair<string, string>(m.Groups[1].Value, WebUtility.HtmlDecode(m.Groups[2].Value)));
        foreach (var f in fields ?? new Dictionary<string, string>())
        {
            // A key starting with = is used as a literal form name, as for __EVENTTARGET. Any
            // existing entry with that name is removed first, so the given value replaces the
            // page's own, for example the empty hidden __EVENTTARGET.
            string name = f.Key.StartsWith("=") ? f.Key.Substring(1) : Field(html, f.Key);
            form.RemoveAll(x => x.Key == name);
            form.Add(new KeyValuePair<string, string>(name, f.Value));
        }
        // A null button posts the form without one, for postbacks raised through __EVENTTARGET.
        if (button != null) form.Add(new KeyValuePair<string, string>(Field(html, button), "x"));
        // When a file is given, every field is resent as multipart text and the file part takes
        // the resolved name of its upload control.
        if (file == null) return Send(path, new FormUrlEncodedContent(form));
        var multi = new MultipartFormDataContent();
        foreach (var f in form) multi.Add(new StringContent(f.Value), f.Key);
        multi.Add(new ByteArrayContent(file.Item3), Field(html, file.Item1), file.Item2);
        return Send(path, multi);
    }

    //上传文件到文件夹（_uploadpic2.aspx，存入数据库），返回答复
    public string Upload(int treeid, string fullPath, byte[] data)
    {
        var multi = new MultipartFormDataContent();
        multi.Add(new StringContent(treeid.ToString()), "id");
        multi.Add(new StringContent(fullPath), "fullPath");
        // The file part gets only the last path segment; the folder segments travel in fullPath.
        multi.Add(new ByteArrayContent(data), "file", fullPath.Substring(fullPath.LastIndexOf('/') + 1));
        return Send("purchase/_uploadpic2.aspx", multi);
    }

    //上传并返回新文档的行
    public DataRow UploadDoc(int treeid, string name, byte[] data)
    {
        // Spaces are stripped before the JSON reply is matched. The row is looked up by file name,
        // newest first, so a Uniq name keeps the result unambiguous.
        Assert.Contains("\"errorcode\":\"0\"", Upload(treeid, "up/" + name, data).Replace(" ", ""));
        return Db.Row("select * from edoc_docs where filename='" + name + "' order by id desc");
    }
}

public static class Db
{
    public static DataTable Table(string sql) { return DBHelper.Instance.ExeDataSet(sql).Tables[0]; }
    public static DataRow Row(string sql) { return Table(sql).Rows[0]; }
    public static object Scalar(string sql) { return DBHelper.Instance.ExeScalar(sql); }
    public static int Exe(string sql) { return DBHelper.Instance.ExeNonquery(sql); }

    //在 parent 下建一个要邮件通知的文件夹，返回 id
    public static int NewFolder(string name, int parent)
    {
        Exe("insert into edoc_folder (foldername, parentid, path, isdelete, notice) values ('" + name + "', " + parent + ", '', 0, '1')");
        // Takes the highest id as the new folder's id, which holds only when no other insert runs
        // in between.
        int id = Convert.ToInt32(Scalar("select max(id) from edoc_folder"));
        // path is the parent's path plus the id and a dot, or '.' plus the id at top level. For
        // example, parent path .1. and id 40 give .1.40.
        Exe("update edoc_folder set path=" + (parent == 0 ? "'.'" : "(select path from edoc_folder where id=" + parent + ")") + "+'" + id + ".' where id=" + id);
        return id;
    }
}

//测试用的文件
public static class Files
{
    public static byte[] Text(string s) { return System.Text.Encoding.UTF8.GetBytes(s); }

    public static byte[] Zip(params string[] nameAndText)
    {
        var ms = new System.IO.MemoryStream();
        // leaveOpen keeps the stream open when the archive is disposed; disposing writes the zip's
        // central directory, so ToArray afterwards returns the whole archive.
        using (var zip = new System.IO.Compression.ZipArchive(ms, System.IO.Compression.ZipArchiveMode.Create, true))
            for (int i = 0; i < nameAndText.Length; i += 2)
                using (var w = new System.IO.StreamWriter(zip.CreateEntry(nameAndText[i]).Open())) w.Write(nameAndText[i + 1]);
        return ms.ToArray();
    }

    public static byte[] Docx(string text)
    {
        // Builds the smallest Word package that holds one paragraph; text is inserted unescaped,
        // so callers pass plain words.
        return Zip("[Content_Types].xml", "<?xml version=\"1.0\"?><Types xmlns=\"http://schemas.openxmlformats.org/package/2006/content-types\"><Default Extension=\"rels\" ContentType=\"application/vnd.openxmlformats-package.relationships+xml\"/><Default Extension=\"xml\" ContentType=\"application/xml\"/><Override PartName=\"/word/document.xml\" ContentType=\"application/vnd.openxmlformats-officedocument.wordprocessingml.document.main+xml\"/></Types>",
            "_rels/.rels", "<?xml version=\"1.0\"?><Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Type=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships/officeDocument\" Target=\"word/document.xml\"/></Relationships>",
            "word/document.xml", "<?xml version=\"1.0\"?><w:document xmlns:w=\"http://schemas.openxmlformats.org/wordprocessingml/2006/main\"><w:body><w:p><w:r><w:t>" + text + "</w:t></w:r></w:p></w:body></w:document>");
    }

    public static byte[] Pdf(string text)
    {
        var ms = new System.IO.MemoryStream();
        var doc = new iTextSharp.text.Document();
        iTextSharp.text.pdf.PdfWriter.GetInstance(doc, ms);
        doc.Open();
        doc.Add(new iTextSharp.text.Paragraph(text));
        doc.Close();
        return ms.ToArray();
    }

    //站点根目录下的文件
    public static string Web(string path) { return System.IO.Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "../../src/edoc", path); }
}
