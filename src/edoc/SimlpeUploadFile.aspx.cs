/*
 * Upload dialog. It checks the chosen file's extension against allow_ext.xml and saves the file
 * through AppHelper.SaveFile. It then calls the opener window's AddAttach with the saved web path
 * and file name and closes itself.
 */
using DNHelper;
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using System.Data.SqlClient;
using System.IO;
using System.Web.UI.HtmlControls;
using iTextSharp.text.pdf;

public class SimlpeUploadFile : System.Web.UI.Page
{
    protected System.Web.UI.HtmlControls.HtmlForm form1;
    protected System.Web.UI.WebControls.FileUpload FileUploader;
    protected System.Web.UI.WebControls.Button Button1;
    protected System.Web.UI.WebControls.TextBox TextBox1;

    protected void Page_Load(object sender, EventArgs e)
    {
        
    }
    protected void Button1_Click(object sender, EventArgs e)
    {
        string fileName = System.IO.Path.GetFileName(this.FileUploader.PostedFile.FileName);
        string fileExtension = System.IO.Path.GetExtension(this.FileUploader.FileName).ToLower();
        string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
        // A rejected type shows a message, and nothing is saved.
        if (!allow_ext.Contains(fileExtension))
        {
            Helper.Result(this, "禁止上传" + fileExtension + "类型的文件");
            return;
        }

        string webPath = AppHelper.SaveFile(this.FileUploader);
        string name = this.TextBox1.Text;
        string hf = "";
        if (name == "")
        {
            hf = " <a href=\"" + webPath + "\">" + fileName + "</a>";
        }
        else
        {
            hf = " <a href=\"" + webPath + "\">" + name + "</a>";
        }

        string str = "";
        // Element ids come from a timestamp to the second, so two uploads in the same second get
        // the same ids.
        string time = DateTime.Now.ToString("yyMMddHHmmss");

        string divid = "div_" + time;
        string linkid = "a_" + time;
        string radioid = "r_" + time;
        string cid = Request.QueryString["cid"];

        // The opener receives cid, the new div id, the saved path and the original file name.
        str = "window.opener.AddAttach('" + HttpUtility.JavaScriptStringEncode(cid) + "','" + divid + "','" + webPath + "','" + HttpUtility.JavaScriptStringEncode(fileName) + "'); self.close();";
        this.Page.RegisterStartupScript("uploads", "<script>" + str + "</script>");

    }
}
