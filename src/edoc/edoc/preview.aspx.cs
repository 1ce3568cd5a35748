/*
 * Shows a preview of a document once its id matches the guid in the query. A stored document is
 * first written out once to the temp folder as id-guid plus extension, so a viewer can fetch it by
 * URL; large files are used where they are. The preview_type setting then chooses an external
 * viewer or built-in text extraction for archive and office formats. Anything else is handed to
 * binn.aspx for a plain inline view.
 */
using System;
using System.Data.SqlClient;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;

namespace edoc.edoc
{
    public class preview : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected PlaceHolder ph_kkview;
        protected PlaceHolder ph_builtin;
        protected Label lbl_txt;

        public string url = "";
        public string kk_url = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            string type = Helper.GetWebconfig("preview_type");
            // The temp folder is created on demand because the cached copies below are written
            // into it.
            if (!System.IO.Directory.Exists(Server.MapPath("~/temp")))
            {
                System.IO.Directory.CreateDirectory(Server.MapPath("~/temp"));
            }
            string id = Request.QueryString["id"];
            string guid = Request.QueryString["guid"] ?? "";
            //判断长度
            if (guid.Length > 50) guid = guid.Substring(0, 50);
            // int.Parse throws when id is missing or not numeric.
            SqlDataReader sqlRd = DBHelper.Instance.ExeDataReader(" select  guid, isbigfile,bigfilepath, ext from edoc_docs where id=" + int.Parse(id).ToString());
            if (!sqlRd.Read() || !string.Equals(sqlRd["guid"].ToString(), guid, StringComparison.OrdinalIgnoreCase))
            {
                sqlRd.Close();
                Response.Redirect("../deny.aspx");
                return;
            }
            string temp_ext = sqlRd["ext"].ToString().ToLower();//文件扩展名
            string big = sqlRd["isbigfile"].ToString();
            string bigfilepath= sqlRd["bigfilepath"].ToString();
            sqlRd.Close();

            string relPath = "";
            if (big=="1")
            {
                relPath = bigfilepath;
            }
            else
            {
                // For id 12, a guid g and extension .pdf, the copy is ../temp/12-g.pdf.
                relPath = "../temp/" + id + "-" + guid + temp_ext;
            }
            string absPath = Server.MapPath(relPath);
            //查找是否存在临时文件
            if (System.IO.File.Exists(absPath))
            {
            }
            else
            {
                // An existing copy is reused as it is. Only a missing stored document is written
                // out, byte by byte, from the docs column; a missing large file is not created
                // here.
                if (big != "1")
                {
                    byte[] fileData;
                    using (SqlDataReader sqlRd1 = DBHelper.Instance.ExeDataReader(" select contenttype, length, docs , ext from edoc_docs where id=" + int.Parse(id).ToString()))
                    {
                    sqlRd1.Read();
                    fileData = (byte[])sqlRd1["docs"];
                    sqlRd1.Close();
                    }
                    using (System.IO.FileStream fs = new System.IO.FileStream(absPath, System.IO.FileMode.OpenOrCreate, System.IO.FileAccess.Write))
                    {
                    long len1 = fileData.Length;
                    for (long i = 0; i < len1; i++)
                    {
                        fs.WriteByte(fileData[i]);
                    }
                    fs.Close();
                    }
                }

            }

            if (type == "kkfileview")
            {
                // In this mode only archive and office types go to the external viewer. url
                // becomes an absolute address of the copy, with the ../ prefix stripped, and it is
                // exposed with kk_url as public fields for the page.
                if (temp_ext == ".zip" || temp_ext == ".rar" || temp_ext == ".doc" || temp_ext == ".docx" || temp_ext == ".xls" || temp_ext == ".xlsx" || temp_ext == ".ppt" || temp_ext == ".pptx")
                {
                    //获取生成链接

                    url = Helper.GetFullUrl(relPath.Replace("../", ""));
                    kk_url = Helper.GetWebconfig("kk_url");
                    ph_kkview.Visible = true;
                }
                else
                {
                    Response.Redirect("binn.aspx?id=" + id + "&guid=" + guid);
                }

                return;
            }
            if (type == "officeweb365")
            {
                
              
               // This mode redirects the browser to an external service instead of rendering,
               // passing the configured id and the copy's full URL; HTTPS requests add ssl=1.
               if (temp_ext == ".zip" || temp_ext == ".rar" || temp_ext == ".doc" || temp_ext == ".docx" || temp_ext == ".xls" || temp_ext == ".xlsx" || temp_ext == ".ppt" || temp_ext == ".pptx")
                {
                    //获取生成链接
                    url = Helper.GetFullUrl(relPath.Replace("../", ""));
                    string id1= Helper.GetWebconfig("officeweb365_id");

                    if (Request.IsSecureConnection)
                    {
                        url = "http://ow365.cn/?ssl=1&i="+id1+"&furl="+url;
                    }
                    else
                    {
                        url = "http://ow365.cn/?from=zalvatro.cn&i=" + id1 + "&furl=" + url;

                    }
                    Response.Redirect(url);
                }
                else
                {
                    Response.Redirect("binn.aspx?id=" + id + "&guid=" + guid);
                }
                return;

            }

            if (type == "builtin")
            {
                // Built-in mode extracts office text into lbl_txt, sends archives to
                // PreviewRar.aspx and everything else to binn.aspx. Any other preview_type value
                // renders the page with no panel shown.
                if (temp_ext == ".doc" || temp_ext == ".docx" || temp_ext == ".xls" || temp_ext == ".xlsx" || temp_ext == ".ppt" || temp_ext == ".pptx")
                {
                    ph_builtin.Visible = true;
                    //以文本形式读取
                    lbl_txt.Text = eDocHelper.GetFileContent(absPath);

                }
                else if (temp_ext == ".zip" || temp_ext == ".rar")
                {
                    Response.Redirect("PreviewRar.aspx?id=" + id + "&guid=" + guid);
                }
                else
                {
                    Response.Redirect("binn.aspx?id=" + id + "&guid=" + guid);
                }

            }
        }
    }
}
