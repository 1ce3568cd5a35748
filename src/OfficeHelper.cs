/*
 * Converts Office files by running LibreOffice's soffice in headless mode, and extracts their
 * plain text for display. Word2Pdf.Convert is the only place the process is started. ToPdf uses it
 * for PDF output, the Excel and PowerPoint classes forward to ToPdf, and eDocHelper uses it to
 * turn .doc, .xls and .ppt into their Open XML forms before opening them as zip packages. Text is
 * taken from t elements in the document and slide parts, and for workbooks from SheetText. It
 * comes back HTML-encoded, with line breaks turned into <br/>.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Text;
using System.Web;
using System.Xml;

/// <summary>
/// Office 文档转换：由 LibreOffice（soffice --headless）完成
/// </summary>
public class Word2Pdf
{
    //src、dst 为相对当前页面的路径
    public static void ToPdf(string src, string dst)
    {
        string s = HttpContext.Current.Server.MapPath(src);
        string d = HttpContext.Current.Server.MapPath(dst);
        // soffice names its output after the source file, inside dst's folder. When dst has
        // another name, that output is copied over dst and the generated file stays beside it.
        string made = Convert(s, "pdf", Path.GetDirectoryName(d));
        if (made != d && File.Exists(made))
        {
            File.Copy(made, d, true);
        }
    }

    //转换为 format，返回生成的文件
    public static string Convert(string file, string format, string outdir)
    {
        // One fixed LibreOffice profile directory is used for every run. The quotes keep paths
        // with spaces intact.
        ProcessStartInfo info = new ProcessStartInfo("soffice", "-env:UserInstallation=file:///tmp/edoc_soffice --headless --convert-to " + format + " --outdir \"" + outdir + "\" \"" + file + "\"");
        info.UseShellExecute = false;
        info.RedirectStandardOutput = true;
        info.RedirectStandardError = true;
        using (Process p = Process.Start(info))
        {
            p.StandardOutput.ReadToEnd();
            p.StandardError.ReadToEnd();
            // The output is read and discarded. The expected path is returned whether or not
            // conversion succeeded, so callers test File.Exists, as ToPdf does.
            p.WaitForExit();
        }
        // For example, file /a/report.doc with format docx and outdir /tmp/x gives
        // /tmp/x/report.docx.
        return Path.Combine(outdir, Path.GetFileNameWithoutExtension(file) + "." + format);
    }
}

public class Excel2Pdf
{
    public static void ToPdf(string src, string dst)
    {
        // The same soffice command converts spreadsheets and presentations to PDF.
        Word2Pdf.ToPdf(src, dst);
    }
}

public class Ppt2Pdf
{
    public static void ToPdf(string src, string dst)
    {
        Word2Pdf.ToPdf(src, dst);
    }
}

public class eDocHelper
{
    //Word、Excel、PowerPoint 文件的文本；旧格式先转为 Open XML
    public static string GetFileContent(string path)
    {
        string ext = Path.GetExtension(path).ToLower();
        if (ext == ".doc" || ext == ".xls" || ext == ".ppt")
        {
            string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(dir);
            try
            {
                // .doc becomes docx, .xls becomes xlsx and .ppt becomes pptx. The recursive call
                // reads the converted file before the finally block deletes the temporary folder.
                return GetFileContent(Word2Pdf.Convert(path, ext.Substring(1) + "x", dir));
            }
            finally
            {
                Directory.Delete(dir, true);
            }
        }
        StringBuilder sb = new StringBuilder();
        using (ZipArchive zip = ZipFile.OpenRead(path))
        {
            // For workbooks, all text comes from SheetText. No workbook entry matches the names in
            // the loop below, so the loop adds nothing more.
            if (ext == ".xlsx")
                sb.Append(SheetText(zip));
            foreach (ZipArchiveEntry entry in zip.Entries)
            {
                string n = entry.FullName;
                // Slide parts are read in zip entry order, which need not be slide-number order.
                if (n == "word/document.xml" || (n.StartsWith("ppt/slides/slide") && n.EndsWith(".xml")))
                {
                    using (XmlReader r = XmlReader.Create(entry.Open()))
                    {
                        while (!r.EOF)
                        {
                            if (r.NodeType == XmlNodeType.Element && r.LocalName == "t")
                            {
                                // ReadElementContentAsString already moves past the element, so
                                // continue skips the r.Read below. Without it, the node after the
                                // element would be skipped.
                                sb.Append(r.ReadElementContentAsString());
                                continue;
                            }
                            // A paragraph end (p) or string item end (si) becomes a line break.
                            if (r.NodeType == XmlNodeType.EndElement && (r.LocalName == "p" || r.LocalName == "si"))
                                sb.Append("\n");
                            r.Read();
                        }
                    }
                }
            }
        }
        return HttpUtility.HtmlEncode(sb.ToString()).Replace("\n", "<br/>");
    }

    //Excel 各工作表（按工作簿中的次序）逐行的单元格：文字取自共享字符串，数字照存
    static string SheetText(ZipArchive zip)
    {
        List<string> strings = new List<string>();
        // A shared string with several formatted runs has several t elements, and these are joined
        // into one string.
        foreach (XmlNode si in Load(zip, "xl/sharedStrings.xml").SelectNodes("//*[local-name()='si']"))
            strings.Add(string.Concat(si.SelectNodes(".//*[local-name()='t']").Cast<XmlNode>().Select(t => t.InnerText)));
        XmlDocument rels = Load(zip, "xl/_rels/workbook.xml.rels");
        StringBuilder sb = new StringBuilder();
        foreach (XmlElement sheet in Load(zip, "xl/workbook.xml").SelectNodes("//*[local-name()='sheet']"))
        {
            string rid = sheet.GetAttribute("id", "http://schemas.openxmlformats.org/officeDocument/2006/relationships");
            // The sheet's relationship id is looked up in the workbook relationships to find its
            // part. A relative Target such as worksheets/sheet1.xml resolves under xl/, while an
            // absolute one only loses its leading slash.
            string target = ((XmlElement)rels.SelectSingleNode("//*[@Id='" + rid + "']")).GetAttribute("Target");
            foreach (XmlNode row in Load(zip, target.StartsWith("/") ? target.Substring(1) : "xl/" + target).SelectNodes("//*[local-name()='row']"))
            {
                foreach (XmlElement c in row.SelectNodes("*[local-name()='c']"))
                {
                    string t = c.GetAttribute("t");
                    string v = t == "inlineStr" ? c.InnerText : c.SelectSingleNode("*[local-name()='v']")?.InnerText;
                    // With t="s", v is an index into the shared strings; inlineStr cells give
                    // their whole text; other cells give v as stored. Cells are separated by
                    // spaces, and a cell with no v adds only the space.
                    sb.Append(t == "s" ? strings[int.Parse(v)] : v).Append(" ");
                }
                sb.Append("\n");
            }
        }
        return sb.ToString();
    }

    static XmlDocument Load(ZipArchive zip, string name)
    {
        XmlDocument doc = new XmlDocument();
        ZipArchiveEntry entry = zip.GetEntry(name);
        // A missing part gives an empty document, whose SelectNodes finds nothing. A workbook
        // without shared strings therefore still works.
        if (entry != null)
            using (Stream s = entry.Open())
                doc.Load(s);
        return doc;
    }
}
