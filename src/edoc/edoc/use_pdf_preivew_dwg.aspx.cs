/*
 * Shows DWG drawings as PDF through an external converter program. Like the office preview page,
 * it finds the document by id and guid, writes it to ../temp/{id}-{guid}.dwg and reuses
 * ../temp/{id}-{guid}.pdf when that file exists. Otherwise it runs the configured converter on the
 * server paths and redirects to the resulting PDF.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using System.Data.SqlClient;

namespace edoc.edoc
{
    public class use_pdf_preivew_dwg : System.Web.UI.Page
    {
        protected HtmlForm form1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string id = Request.QueryString["id"];
            string guid = Request.QueryString["guid"];
            if (guid.Length > 50) guid = guid.Substring(0, 49);
            string sqlguid = guid.Replace("'", "''");
            string sql = " select ext from edoc_docs where guid='" + sqlguid + "' and id=" + int.Parse(id) + "";
            string extension = DBHelper.Instance.ExeScalar(sql).ToString();

            extension = extension.ToLower().Trim();
            extension = extension.Replace(".", "");

            // Only dwg passes; any other stored extension ends the request with a plain text
            // message.
            if (extension == "dwg")
            {

            }
            else
            {
                Response.Write("文件格式不正确");
                return;
            }

            string savepath = "../temp/" + id + "-" + guid + "." + extension;

            string savetemppath = "../temp/" + id + "-" + guid + ".pdf";

            string fullservertemppath = Server.MapPath(savetemppath);
            //如果服务器文件已经存在
            if (File.Exists(fullservertemppath))
            {
                // An existing PDF is served directly, and the redirect ends the response before
                // the database read.
                Response.Redirect(savetemppath);
                Response.End();
            }

            string path = Server.MapPath(savepath);

            //保存文件


            SqlDataReader rd = DBHelper.Instance.ExeDataReader(" select contenttype, length, docs from edoc_docs where guid='" + sqlguid + "' and id=" + int.Parse(id) + "");
            rd.Read();
            Byte[] docs = (Byte[])rd["docs"];
            rd.Close();
            FileStream fs = new FileStream(path, FileMode.OpenOrCreate, FileAccess.Write);
            long dataLength = docs.Length;
            for (long i = 0; i < dataLength; i++)
            {
                fs.WriteByte(docs[i]);
            }
            fs.Close();

            //获取外部dwg2pdf.exe
            string win_path = Helper.GetWebconfig("AnyDwg_Path");

            // A configured path without a colon is treated as site-relative and mapped, for
            // example ~/bin/tool.exe. A path such as C:\tools\tool.exe is used as it is.
            if (!win_path.Contains(":"))
            {
                win_path = Server.MapPath(win_path);
            }

            // Input and output are passed as quoted physical paths, so paths containing spaces
            // stay whole.
            string args = "  /InFile \"" + path + "\"  /OutFile \"" + fullservertemppath + "\"";

            System.Diagnostics.Process p = System.Diagnostics.Process.Start(win_path, args);
            p.StartInfo.UseShellExecute = false;
            // Waits for the converter to exit so that the PDF is written before the browser is
            // sent to it.
            p.WaitForExit();
            p.Close();

            Response.Redirect(savetemppath);
        }


    }
}
