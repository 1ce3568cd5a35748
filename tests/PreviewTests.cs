using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Site;

//预览与转换：内置文本、kkFileView、OfficeWeb365、压缩包、Office 与 DWG 转 PDF
public class PreviewTests
{
    static string Q(DataRow doc) { return "?id=" + doc["id"] + "&guid=" + doc["guid"]; }

    [Fact]
    public void Builtin_ShowsTheTextOfAnOfficeFileAndUpdatesShowTheNewVersion()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".docx"), Files.Docx("第一版正文"));
        Assert.Contains("第一版正文", s.Get("edoc/preview.aspx" + Q(doc)));
        s.Click("edoc/UpdateDoc.aspx?id=" + doc["id"] + "&treeid=2", "Button1", null, Tuple.Create("UploadFile", "b.docx", Files.Docx("第二版正文")));
        Assert.Contains("第二版正文", s.Get("edoc/preview.aspx" + Q(doc)));
    }

    [Fact]
    public void OfficeAndDwg_AreConvertedToPdf()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".docx"), Files.Docx("转换"));
        s.Get("edoc/use_pdf_preivew.aspx" + Q(doc));
        Assert.EndsWith(doc["id"] + "-" + doc["guid"] + ".pdf", s.Location);
        Assert.StartsWith("%PDF", File.ReadAllText(Files.Web("temp/" + doc["id"] + "-" + doc["guid"] + ".pdf")));

        DataRow dwg = s.UploadDoc(2, Uniq(".dwg"), Files.Text("dwg"));
        s.Get("edoc/use_pdf_preivew_dwg.aspx" + Q(dwg));
        Assert.StartsWith("%PDF", File.ReadAllText(Files.Web("temp/" + dwg["id"] + "-" + dwg["guid"] + ".pdf")));
        Assert.Contains("文件格式不正确", s.Get("edoc/use_pdf_preivew_dwg.aspx" + Q(doc)));
    }

    [Fact]
    public void Archive_ListsFoldersFirstAndServesFilesOnlyFromTemp()
    {
        var s = Site.Admin();
        DataRow zip = s.UploadDoc(2, Uniq(".zip"), Files.Zip("a.txt", "甲", "sub/b.txt", "乙"));
        string html = s.Get("edoc/PreviewRar.aspx" + Q(zip));
        Assert.True(html.IndexOf(">sub<") >= 0 || html.IndexOf("> sub <") >= 0, html);
        Assert.True(html.IndexOf("sub") < html.IndexOf("a.txt"));
        string folder = Regex.Match(html, "Previewrar.aspx\\?path=([^ >\"]+)").Groups[1].Value;
        string sub = s.Get("edoc/Previewrar.aspx?path=" + folder);
        string file = Regex.Match(sub, "GetFile.aspx\\?path=([^ >\"]+)").Groups[1].Value;
        Assert.Equal("乙", s.Get("edoc/GetFile.aspx?path=" + file));
        s.Get("edoc/GetFile.aspx?path=" + Uri.EscapeDataString("/etc/passwd"));
        Assert.Equal(404, (int)s.Last.StatusCode);
    }

    [Fact]
    public void KkfileviewAndOfficeweb365_BuildTheirAddresses()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".docx"), Files.Docx("x"));
        try
        {
            s.Get("Admin/preview_setting.aspx?t=set&preview_type=kkfileview&kk_url=" + Uri.EscapeDataString("http://127.0.0.1:8012/") + "&officeweb365_id=365");
            s = Site.Admin();
            string html = s.Get("edoc/preview.aspx" + Q(doc));
            Assert.Contains("http://127.0.0.1:8012/onlinePreview?url=", html);
            Assert.Contains(Uri.EscapeDataString("http://127.0.0.1:8080/temp/" + doc["id"] + "-" + doc["guid"] + ".docx"), html);
            s.Get("Admin/preview_setting.aspx?t=set&preview_type=officeweb365&kk_url=&officeweb365_id=365");
            s = Site.Admin();
            s.Get("edoc/preview.aspx" + Q(doc));
            Assert.StartsWith("http://ow365.cn/?from=zalvatro.cn&i=365&furl=http://127.0.0.1:8080/temp/", s.Location);
        }
        finally
        {
            Site.Admin().Get("Admin/preview_setting.aspx?t=set&preview_type=builtin&kk_url=" + Uri.EscapeDataString("http://127.0.0.1:8012/") + "&officeweb365_id=");
        }
    }
}
