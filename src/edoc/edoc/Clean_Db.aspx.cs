/*
 * Maintenance page that reports how much space two kinds of removable data take and, on request,
 * deletes them, clears the temp folder and shrinks the database. CheckSize fills the two size
 * labels on first load and on demand. btn_del_Click runs each checked task on its own, in a fixed
 * order, then shows one result message. Both the history size and the history purge read txt_day,
 * so it must hold an integer or int.Parse throws.
 */
using System;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class Clean_Db : System.Web.UI.Page
    {
        protected CheckBox cb_file;
        protected Label lbl_size1;
        protected CheckBox cb_history;
        protected TextBox txt_day;
        protected Label lbl_size2;
        protected CheckBox cb_shrikdb;
        protected CheckBox cb_temp;
        protected Button btn_check;
        protected Button btn_del;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack) 
            {           
                CheckSize();            
            }
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {
            if (this.cb_file.Checked)
            {
                // Orphaned documents are those whose folder is not among the live folders, plus
                // any already soft-deleted; this is the same set CheckSize measures for lbl_size1.
                DBHelper.Instance.ExeNonquery("  delete from edoc_docs where ( treeid not in ( SELECT [id]   FROM  edoc_folder where isdelete=0 ) )  or  (isdelete=1)  ");
            }
            if (this.cb_history.Checked)
            {
                string sql = "  delete  from docs_logs  where createdate<'";
                DateTime dt = DateTime.Now;
                // Records older than txt_day days are removed. With 30 and now at noon on the
                // 31st, the cutoff is noon on the 1st, written in sortable ISO form by format "s".
                dt = dt.AddDays(-int.Parse(this.txt_day.Text));
                DBHelper.Instance.ExeNonquery(sql + dt.ToString("s") + "' ");

            }
            if (this.cb_temp.Checked)
            {
                // The folder is removed and recreated rather than emptied file by file. Failures
                // in either step are swallowed, so a locked file can leave the folder partly
                // cleaned with no error shown.
                string temp_path = Server.MapPath("~/temp");
                try
                {
                    //先删除
                    if (System.IO.Directory.Exists(temp_path))
                    {
                        System.IO.Directory.Delete(temp_path, true);
                    }
                }
                catch { }
                try
                {

                    //再创建
                    if (!System.IO.Directory.Exists(temp_path))
                    {
                        System.IO.Directory.CreateDirectory(temp_path);
                    }
                }
                catch { }
            }
            if (this.cb_shrikdb.Checked)
            {
                // The connection is only constructed to read the database name from its connection
                // string; it is never opened.
                System.Data.SqlClient.SqlConnection conn = new System.Data.SqlClient.SqlConnection(Helper.GetCon());
                string databaseName = conn.Database;
                string sql = "   DBCC SHRINKDATABASE(" + databaseName + ")";
                DBHelper.Instance.ExeNonquery(sql);



            }
            // The same message is shown whichever boxes were checked.
            Helper.Result(this, "操作成功");
        }

        protected void btn_check_Click(object sender, EventArgs e)
        {
            CheckSize();        
        }
        public void CheckSize() 
        {
            // Both sums are divided by 1,000,000, so the labels show roughly megabytes. The two
            // queries run as one batch and come back as two tables.
            string sql1 = " select sum (length)/1000000  from edoc_docs where ( treeid not in ( SELECT [id]   FROM  edoc_folder where isdelete=0 ) )  or  (isdelete=1)  ";//垃圾文档   
            string sql2 = " select sum (length)/1000000   from docs_logs  where createdate<'";//浏览记录
            DateTime dt = DateTime.Now;
            dt = dt.AddDays(-int.Parse(this.txt_day.Text));
            sql2 = sql2 + dt.ToString("s") + "' ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql1 + " ; " + sql2);
            try
            {
                // With no matching rows the sum is NULL, its string is empty, float.Parse throws,
                // and the catch shows 0.0.
                lbl_size1.Text = float.Parse(ds.Tables[0].Rows[0][0].ToString()).ToString("0.0");

            }
            catch { lbl_size1.Text = "0.0"; }
            try
            {
                lbl_size2.Text = float.Parse(ds.Tables[1].Rows[0][0].ToString()).ToString("0.0");
            }
            catch
            {
                lbl_size2.Text = "0.0";
            }
        }
    }
}
