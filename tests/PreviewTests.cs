/*
 * Drives the document preview pages as the administrator against the running site. It covers the
 * built-in text preview of Word and Excel uploads, conversion of Office and DWG files to PDF under
 * temp, browsing inside uploaded zip archives, and the two external preview types chosen on the
 * admin setting page. Every test uploads its own document and addresses it by id and guid, and a
 * wrong guid must redirect to deny.aspx.
 */
using System;
using System.Data;
using System.IO;
using System.Text.RegularExpressions;
using Xunit;
using static Site;

//预览与转换：内置文本、kkFileView、OfficeWeb365、压缩包、Office 与 DWG 转 PDF
public class PreviewTests
{
    /// <summary>
    /// Builds the query string the preview pages use to find a document; the deny checks write
    /// their own query with a bad guid instead.
    /// </summary>
    static string Q(DataRow doc) { return "?id=" + doc["id"] + "&guid=" + doc["guid"]; }

    [Fact]
    public void Builtin_ShowsTheTextOfAnOfficeFileAndUpdatesShowTheNewVersion()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".docx"), Files.Docx("第一版正文"));
        Assert.Contains("第一版正文", s.Get("edoc/preview.aspx" + Q(doc)));
        // Each update must change what the preview shows, and the third upload uses an upper-case
        // extension, which must still be handled as docx.
        s.Click("edoc/UpdateDoc.aspx?id=" + doc["id"] + "&treeid=2", "Button1", null, Tuple.Create("UploadFile", "b.docx", Files.Docx("第二版正文")));
        Assert.Contains("第二版正文", s.Get("edoc/preview.aspx" + Q(doc)));
        s.Click("edoc/UpdateDoc.aspx?id=" + doc["id"] + "&treeid=2", "Button1", null, Tuple.Create("UploadFile", "c.DOCX", Files.Docx("第三版正文")));
        Assert.Contains("第三版正文", s.Get("edoc/preview.aspx" + Q(doc)));
        s.Get("edoc/preview.aspx?guid=x&id=" + doc["id"]);
        Assert.EndsWith("deny.aspx", s.Location);

        string ns = "xmlns=\"http://schemas.openxmlformats.org/spreadsheetml/2006/main\"";
        // Builds one worksheet cell: a value starting with s becomes a shared-string index marked
        // t="s", and anything else is a literal number. For example, cell("A1","s0") gives <c
        // r="A1" t="s"><v>0</v></c>, which refers to the first shared string.
        Func<string, string, string> cell = (r, v) => "<c r=\"" + r + "\"" + (v.StartsWith("s") ? " t=\"s\"><v>" + v.Substring(1) : "><v>" + v) + "</v></c>";
        DataRow xlsx = s.UploadDoc(2, Uniq(".xlsx"), Files.Zip(
            "xl/workbook.xml", "<workbook " + ns + " xmlns:r=\"http://schemas.openxmlformats.org/officeDocument/2006/relationships\"><sheets><sheet name=\"表一\" sheetId=\"1\" r:id=\"rId1\"/></sheets></workbook>",
            "xl/_rels/workbook.xml.rels", "<Relationships xmlns=\"http://schemas.openxmlformats.org/package/2006/relationships\"><Relationship Id=\"rId1\" Target=\"worksheets/sheet1.xml\"/></Relationships>",
            "xl/sharedStrings.xml", "<sst " + ns + "><si><t>名称</t></si><si><t>数量</t></si><si><t>甲</t></si><si><t>乙</t></si></sst>",
            "xl/worksheets/sheet1.xml", "<worksheet " + ns + "><sheetData><row r=\"1\">" + cell("A1", "s0") + cell("B1", "s1") + "</row><row r=\"2\">" + cell("A2", "s2") + cell("B2", "100")
                + "</row><row r=\"3\">" + cell("A3", "s3") + cell("B3", "200") + "</row></sheetData></worksheet>"));
        string sheet = s.Get("edoc/preview.aspx" + Q(xlsx));
        // Each sheet row must appear as its cells joined by one space, with shared strings
        // resolved by index, so row 2 reads as string 2 followed by 100.
        foreach (string row in new[] { "名称 数量", "甲 100", "乙 200" })
            Assert.Contains(row, sheet);
    }

    [Fact]
    public void OfficeAndDwg_AreConvertedToPdf()
    {
        var s = Site.Admin();
        DataRow doc = s.UploadDoc(2, Uniq(".docx"), Files.Docx("转换"));
        s.Get("edoc/use_pdf_preivew.aspx" + Q(doc));
        // The conversion page redirects to id-guid.pdf, and the file is then read from the site
        // folder to check that it starts with the PDF header.
        Assert.EndsWith(doc["id"] + "-" + doc["guid"] + ".pdf", s.Location);
        Assert.StartsWith("%PDF", File.ReadAllText(Files.Web("temp/" + doc["id"] + "-" + doc["guid"] + ".pdf")));

        DataRow dwg = s.UploadDoc(2, Uniq(".dwg"), Files.Text("dwg"));
        s.Get("edoc/use_pdf_preivew_dwg.aspx" + Q(dwg));
        Assert.StartsWith("%PDF", File.ReadAllText(Files.Web("temp/" + dwg["id"] + "-" + dwg["guid"] + ".pdf")));
        // Sending the docx to the DWG converter must return the format error text instead of a
        // PDF.
        Assert.Contains("文件格式不正确", s.Get("edoc/use_pdf_preivew_dwg.aspx" + Q(doc)));
    }

    [Fact]
    public void Archive_ListsFoldersFirstAndServesFilesOnlyFromTemp()
    {
        var s = Site.Admin();
        // The second entry's folder and file names carry plus signs and a space, so the links the
        // listing builds must survive URL encoding.
        DataRow zip = s.UploadDoc(2, Uniq(".zip"), Files.Zip("a.txt", "甲", "sub+/C++ 笔记.txt", "乙"));
        string html = s.Get("edoc/PreviewRar.aspx" + Q(zip));
        // The folder name may be printed with or without spaces around it, and it must come before
        // a.txt even though the zip stores a.txt first.
        Assert.True(html.IndexOf(">sub+<") >= 0 || html.IndexOf("> sub+ <") >= 0, html);
        Assert.True(html.IndexOf("sub+") < html.IndexOf("a.txt"));
        s.Get("edoc/PreviewRar.aspx?guid=x&id=" + zip["id"]);
        Assert.EndsWith("deny.aspx", s.Location);
        // Follows the folder link and then the file link inside it, taking each path exactly as
        // printed, up to a space, quote or >.
        string folder = Regex.Match(html, "Previewrar.aspx\\?path=([^ >\"]+)").Groups[1].Value;
        string sub = s.Get("edoc/Previewrar.aspx?path=" + folder);
        string file = Regex.Match(sub, "GetFile.aspx\\?path=([^ >\"]+)").Groups[1].Value;
        Assert.Equal("乙", s.Get("edoc/GetFile.aspx?path=" + file));
        // A path outside the extracted copy must get 404 rather than the file.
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
            // The external viewer is handed the URL-encoded address of a copy under temp named
            // id-guid.docx.
            Assert.Contains(Uri.EscapeDataString("http://127.0.0.1:8080/temp/" + doc["id"] + "-" + doc["guid"] + ".docx"), html);
            s.Get("Admin/preview_setting.aspx?t=set&preview_type=officeweb365&kk_url=&officeweb365_id=365");
            s = Site.Admin();
            s.Get("edoc/preview.aspx" + Q(doc));
            Assert.StartsWith("http://ow365.cn/?from=zalvatro.cn&i=365&furl=http://127.0.0.1:8080/temp/", s.Location);
        }
        finally
        {
            // Restores the built-in type even after a failed assertion, because every other
            // preview test depends on this shared setting.
            Site.Admin().Get("Admin/preview_setting.aspx?t=set&preview_type=builtin&kk_url=" + Uri.EscapeDataString("http://127.0.0.1:8012/") + "&officeweb365_id=");
        }
    }
}
