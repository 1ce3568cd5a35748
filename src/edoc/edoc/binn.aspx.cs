/*
 * Streams a stored document to the browser, inline or as a download, after checking that the
 * caller may read its folder. Page_Load cleans the table and guid parameters, then finds the
 * folder from edoc_docs or, for docs_logs, from the logged document, and hands off to ProcessDoc.
 * ProcessDoc reads the row only when id and guid both match, then serves large files from disk and
 * others from stored bytes. PDFs are stamped unless the user is in the nowater role or
 * user_wartermark is "0"; AddPdfMark writes the stamped copy under water/ and returns its relative
 * path.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Text;
namespace edoc.edoc
{
    /// <summary>
    /// 以二进制流的形式输出数据库中的文档数据
    /// </summary>
    public class DocDownload : System.Web.UI.Page
    {
        protected void Page_Load(System.Object sender, System.EventArgs e)
        {
 // A missing or non-numeric id makes int.Parse throw before any check.
 int id= int.Parse(Request.QueryString["id"]);
            string table = Request.QueryString["table"]??"";
            // Names over 30 characters are cut to 29, then reduced to letters, digits and
            // underscores. Only an empty name or docs_logs gets past the check below.
            if (table.Length > 30)
            {
                table = table.Substring(0, 29);
            }
            table = System.Text.RegularExpressions.Regex.Replace(table, "[^A-Za-z0-9_]", "");
 string guid = Request.QueryString["guid"] ?? "";
            // A guid longer than 100 characters is cut to 80.
            if (guid.Length > 100)
            {
                guid = guid.Substring(0, 80);
            }

            Response.ClearContent();
            if (table == "" || table == "docs_logs")
            {
                 // In the plain case the document's own folder is used; for docs_logs the log
                 // row's docid is looked up first. A missing row yields 0, which is passed to
                 // PageSecurity as folder 0.
                 string treeid = (DBHelper.Instance.ExeScalar(" select treeid from edoc_docs where id=" + (table == "" ? id.ToString() : "(select docid from docs_logs where id=" + id.ToString() + ")")) ?? "0").ToString() ;


                PageSecurity ps = new PageSecurity(int.Parse(treeid));
                if (ps.MayReadTree == false)
                {
                    Response.Redirect("../deny.aspx");
                    return;
                }

            }
            else
            {
                Response.Redirect("../deny.aspx");
                return;
            }
            // down=1 forces an attachment; any other value opens in the browser where the branches
            // allow it.
            if (Request.QueryString["down"]=="1")
            {
                    ProcessDoc(this.Context, id, guid, false,table);
            }         
            else
            {
                    ProcessDoc(this.Context, id, guid,true,table);
            }
        }

        public void ProcessDoc(HttpContext context, int id, string guid, bool isOpenInBroswer,string table)
        {
            if (guid == null)
            {
                return;
            }

            // Matching both id and guid means a wrong guid reads no row. Only edoc_docs reads add
            // one to click; log tables are read without counting.
            string sql = " select * from edoc_docs where id=" + id.ToString()+ " and guid='" + guid.Replace("'", "''") + "'; update edoc_docs set click=click+1 where id=" + id.ToString();

            if (table !="")
            {
                sql = " select * from " + table + " where id=" + id.ToString() + " and guid='" + guid.Replace("'", "''") + "'";
            }

            SqlDataReader sqlRd = DBHelper.Instance.ExeDataReader(sql);
            // With no matching row the user is sent to the deny page.
            if (!sqlRd.Read())
            {
                sqlRd.Close();
                Response.Redirect("../deny.aspx");
                return;
            }
            //如果大文件，直接从目录中读取
          
            if (sqlRd["isbigfile"].ToString()=="1")
            {
                // Large files live on disk at bigfilepath, an app-relative path resolved with
                // MapPath. The reader is closed as soon as the two columns are copied.
                string filepath = sqlRd["bigfilepath"].ToString();
                string filename = sqlRd["filename"].ToString();
                sqlRd.Close();
                if (UserHelper.IsInRole("nowater") == false && Helper.GetWebconfig("user_wartermark") != "0")
                {
                    // Only large PDFs are watermarked here; other large files fall through to the
                    // plain download below.
                    if (filepath.ToLower().EndsWith(".pdf"))
                    {
                        string prefix = "application/pdf";
                        byte[] data_temp;
                        // The whole file is read into memory because AddPdfMark takes bytes;
                        // Convert.ToInt32 throws for files beyond int range.
                        using (System.IO.FileStream fs_temp = new System.IO.FileStream(HttpContext.Current.Server.MapPath(filepath), System.IO.FileMode.Open))
                        {
                        long len_temp = fs_temp.Length;
                        data_temp = new byte[len_temp];
                        fs_temp.Read(data_temp, 0, Convert.ToInt32(len_temp));
                        fs_temp.Close();
                        }
                        string waterMark = UserHelper.GetUserName;
                        string path_temp = AddPdfMark(waterMark, filepath, prefix, (uint)data_temp.Length, data_temp, waterMark);
                        // Opening in the browser redirects to the stamped copy itself, while
                        // downloading transmits that copy under the original file name.
                        if (isOpenInBroswer==true)
                        {
                            Response.Redirect(path_temp);
                        }
                        else
                        {
                            Response.ContentType = "application/pdf";
                            // The name is UTF-8 encoded and then URL-encoded so that non-ASCII
                            // names survive in the header.
                            Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(filename)));
                            Response.TransmitFile(Server.MapPath(path_temp));
                            Response.End();
                        }
                        return;

                    }

                }
                byte[] data_byte;
                using (System.IO.FileStream fs = new System.IO.FileStream(HttpContext.Current.Server.MapPath(filepath), System.IO.FileMode.Open))
                {
                long len = fs.Length;
                data_byte = new byte[len];
                fs.Read(data_byte, 0, Convert.ToInt32(len));
                fs.Close();
                }
                // Large files without a watermark are always sent as attachments, whatever
                // isOpenInBroswer says.
                HttpContext.Current.Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(filename)));
                HttpContext.Current.Response.BinaryWrite(data_byte);
                HttpContext.Current.Response.End();
                return;
            }


            if (UserHelper.IsInRole("nowater") == false && Helper.GetWebconfig("user_wartermark") != "0")
            {
                // Stored documents are recognised as PDFs by the ext column, whereas large files
                // are tested by the path suffix.
                if (sqlRd["ext"].ToString().ToLower() == ".pdf")
                {
                    string filename_temp = sqlRd["filename"].ToString();
                    string prefix = sqlRd["contenttype"].ToString();
                    uint len_temp = uint.Parse(sqlRd["length"].ToString());
                    // The reader must stay open until docs is read, so it is closed only after the
                    // bytes are taken.
                    byte[] data_temp = (byte[])sqlRd["docs"];
                    string waterMark = UserHelper.GetUserName;
                    string path_temp = AddPdfMark(waterMark, filename_temp, prefix, len_temp, data_temp, waterMark);
                    sqlRd.Close();
                    if (isOpenInBroswer==true)
                    {
                        Response.Redirect(path_temp);


                    }
                    else
                    {
                        Response.ContentType = "application/pdf";
                        Response.AppendHeader("Content-Disposition", "attachment; filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(filename_temp)));
                        Response.TransmitFile(Server.MapPath(path_temp));
                        Response.End();
                    }
                    
                    return;
                }

            }

            // Everything not handled above is sent straight from the docs column with its stored
            // content type; the disposition header chooses inline or attachment.
            string contenttype = sqlRd["contenttype"].ToString();
            int len1 = int.Parse(sqlRd["length"].ToString());
            byte[] fileData = (byte[])sqlRd["docs"];
            
            context.Response.Charset = "utf-8";
            context.Response.ContentType = contenttype;
            if (isOpenInBroswer == true)
            {
                Response.AddHeader("Content-Disposition", "inline;filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(sqlRd["filename"].ToString())));
            }
            else
            {
                Response.AddHeader("Content-Disposition", "attachment;filename=" + HttpUtility.UrlEncode(System.Text.Encoding.UTF8.GetBytes(sqlRd["filename"].ToString())));
            }
            // The file name is read above, before this close, because a closed reader cannot be
            // read.
            sqlRd.Close();

            Response.BinaryWrite(fileData);
            Response.End();
        }


        public string AddPdfMark(string username, string filename, string contenttype, uint len, byte[] data, string waterMark)
        {
            // Each page gets three diagonal lines of semi-transparent grey text at fixed
            // positions, rotated -45 degrees: the watermark name, the current time to the minute,
            // and a fixed notice.
            PdfReader pdf = new PdfReader(data);
            // A new GUID name on each call means every request writes a fresh file under water/,
            // relative to the page's folder.
            string path = "water/" + System.Guid.NewGuid().ToString() + ".pdf";
            System.IO.FileStream fs_new = new System.IO.FileStream(HttpContext.Current.Server.MapPath(path), System.IO.FileMode.Create, System.IO.FileAccess.Write);
            try
            {
            PdfStamper stamp = new PdfStamper(pdf, fs_new);

            int j = stamp.Reader.NumberOfPages;
            for (int x = 0; x != j; ++x)
            {
                // iTextSharp numbers pages from 1, hence x + 1.
                PdfContentByte waterMarkContent = stamp.GetOverContent(x + 1);
                string str_font = HttpContext.Current.Server.MapPath("font/simhei.ttf");
                // IDENTITY_H encoding lets the font draw non-Latin characters; the font file path
                // is relative to the page.
                BaseFont bf = BaseFont.CreateFont(str_font, BaseFont.IDENTITY_H, false);


                waterMarkContent.BeginText();
                // Alpha 90 out of 255 keeps the text faint over the page content.
                BaseColor color = new BaseColor(180, 180, 180, 90);
                waterMarkContent.SetColorFill(color);
                waterMarkContent.SetFontAndSize(bf, 30);


                waterMarkContent.ShowTextAligned(Element.ALIGN_CENTER, waterMark, 300, 510, -45);

                waterMarkContent.ShowTextAligned(Element.ALIGN_CENTER, DateTime.Now.ToString(" yyyy-MM-dd HH:mm"), 280, 420, -45);

                waterMarkContent.ShowTextAligned(Element.ALIGN_CENTER, "内部文件 请勿外泄 ", 250, 350, -45);
                waterMarkContent.EndText();
            }
            // Closing the stamper writes the output, and the finally closes the stream even if
            // stamping throws.
            stamp.Close();
            pdf.Close();
            }
            finally
            {
            fs_new.Close();
            fs_new.Dispose();
            }
            return path;
        }
    }
}
