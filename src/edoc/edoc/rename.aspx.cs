/*
 * Renames a document or a folder in a dialog. The first load shows the current name; for a file it
 * shows the name without its extension, which is kept in a hidden field. The OK click writes the
 * new name back, calls the parent page's rename function with the id, the kind, the new name and
 * the extension, and closes the dialog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace edoc.edoc
{
    public class rename : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected HiddenField hf_ext;
        protected TextBox txt_oldname;
        protected TextBox txt_newname;
        protected RequiredFieldValidator NameValidator;
        protected Button btn_ok;

        bool isfile = false;
        int id = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            // id and the kind are recomputed on every request, so they are set when the click
            // handler runs after Page_Load.
            id = int.Parse(Request["id"]);
            string t = Request["t"];
            // Only isfolder equal to "1" means a folder; any other value is treated as a file.
            isfile = Request["isfolder"].ToString() == "1" ? false : true;
            string treeid = Request["treeid"];

            string sql = "";

            if (!this.Page.IsPostBack)
            {
                if (isfile)
                {
                    
                    sql = "select filename from edoc_docs where id=" + id;
                 string filename=   DBHelper.Instance.ExeScalar(sql)+"";
                 // Splits at the last dot, so "report.v2.pdf" shows "report.v2" and puts "pdf" in
                 // the hidden field. A name without a dot gets an empty extension.
                 int dot = filename.LastIndexOf('.');
                 txt_oldname.Text = dot < 0 ? filename : filename.Substring(0, dot);
                 hf_ext.Value = dot < 0 ? "" : filename.Substring(dot + 1);
                    
                }
                else {
                    sql = "select foldername from edoc_folder where id=" + id;
                    string foldername = DBHelper.Instance.ExeScalar(sql) + "";
                    txt_oldname.Text = foldername;
                    
                
                
                }
            }
        }

        protected void btn_ok_Click(object sender, EventArgs e)
        {
            SqlParameter[] parms = new SqlParameter[]
              {
                  new SqlParameter("@name", txt_newname.Text)
              };
            if (isfile)
            {
                // The new name is joined to the stored ext column, which UpdateDoc writes with its
                // leading dot, so "plan" becomes "plan.pdf".
                DBHelper.Instance.ExeNonquery(" update edoc_docs set filename=@name+ext where id=" + id, parms); 
            
            }
            else {
                DBHelper.Instance.ExeNonquery(" update edoc_folder set foldername=@name where id="+id, parms); 
            }

            // The new name and the extension are JavaScript-encoded before being placed in the
            // quoted call. The kind is passed as "0" for a file and "1" for a folder.
            this.Page.RegisterClientScriptBlock("close", "<script> parent.rename('" + id + "','" + (isfile?"0":"1") + "','" + HttpUtility.JavaScriptStringEncode(txt_newname.Text) + "','"+HttpUtility.JavaScriptStringEncode(hf_ext.Value)+"');  parent.layer.closeAll(); </script>");
        }
    }
}
