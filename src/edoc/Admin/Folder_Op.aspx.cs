/*
 * Per-folder admin page that shows the folder's name and a link into the document browser. It also
 * offers hide, permanent delete, restore, and restore-with-subfolders actions, all handed to
 * PageTreeHelper. Non-admins are redirected before anything else runs. The treeid query value is
 * read on every request because each button handler parses it.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

namespace edoc.Admin
{
    public class Folder_Op : System.Web.UI.Page
    {
        protected Label lbl_folder;
        protected Button btn_hide;
        protected Button btn_delete;
        protected Button btn_restore;
        protected Button btn_restore_all;
        protected HyperLink a_link;

        public string treeid = "0";
        public string foldpath = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            treeid = Request.QueryString["treeid"];
            if (!Role2.IsAdmin)
            {
                // Redirect with one argument ends the response, so nothing below runs for
                // non-admins.
                Response.Redirect("../deny.aspx");
            }
            if (!Page.IsPostBack)
            {

                lbl_folder.Text = DBHelper.Instance.ExeScalar("select foldername from edoc_folder  where id=" + int.Parse(treeid))?.ToString() ?? "";
                string path = DBHelper.Instance.ExeScalar("SELECT path from edoc_folder where id=" + int.Parse(treeid))?.ToString() ?? "";
                // Paths are dot-separated ids: '.3.8.12.' becomes ',3,8,12,', so the list reads
                // -1,3,8,12,-1, with -1 padding the leading and trailing commas.
                path = path.Replace(".", ",");
                // Ordering by path length puts ancestors first, since each folder's path is longer
                // than its parent's.
                string sql = "SELECT foldername from edoc_folder where id in (-1"+ path + "-1) order by len(path)";
                DataSet ds = DBHelper.Instance.ExeDataSet(sql);
             
               a_link.NavigateUrl = "../edoc/docs.aspx#/";
                    
                    foreach(DataRow r in ds.Tables[0].Rows)
                    {
                        
                        // Builds a route such as docs.aspx#/A/B/C/ from the ancestor names, ending
                        // with the folder itself.
                        a_link.NavigateUrl += r["foldername"]?.ToString()+"/";
                    }

            }
        }





        protected void btn_hide_Click(object sender, EventArgs e)
        {
            PageTreeHelper.DelPage(int.Parse(treeid));
            Helper.Result(this, "操作成功");
        }

        protected void btn_delete_Click(object sender, EventArgs e)
        {
            PageTreeHelper.DelPageLong(int.Parse(treeid));
            Helper.Result(this, "操作成功");
        }

        protected void btn_restore_Click(object sender, EventArgs e)
        {
            PageTreeHelper.RestorePage(int.Parse(treeid));
            Helper.Result(this, "操作成功");
        }

        protected void btn_restore_all_click(object sender, EventArgs e)
        {
            PageTreeHelper.RestorePage(int.Parse(treeid));
            // Restores the folder itself first, then its subfolders.
            PageTreeHelper.RestorePageSub(int.Parse(treeid));
            Helper.Result(this, "操作成功");
        }
    }
}
