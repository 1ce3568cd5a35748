/*
 * Admin list of documents, filled by SqlDataSource1, with a bulk soft-delete of the rows checked
 * on the page. The delete marks rows rather than removing them, then rebinds the ListView.
 * Rebinding makes the data source query again, and its Selected event refreshes the count label.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace edoc.Admin
{
    public class Doc_Mgr : System.Web.UI.Page
    {
        protected TextBox txt_filename;
        protected TextBox txt_foldername;
        protected TextBox txt_username;
        protected TextBox txt_from1;
        protected TextBox txt_to1;
        protected DropDownList ddl_pagesize;
        protected Button Button1;
        protected Button btn_del;
        protected Label lbl_count;
        protected ListView lv_lists;
        protected DataPager DataPager1;
        protected SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {
            
        }


        protected void btn_del_Click(object sender, EventArgs e)
        {
            string name = UserHelper.GetUserName;
            // Doubling quotes keeps the user name inside the SQL string literal; a null name
            // becomes empty.
            name = (name ?? "").Replace("'", "''");

            string sql = "";
            string ids = Request["hf_ids"];//需要删除的ID
            // Non-numeric parts are dropped, and an empty result returns before any update is
            // built.
            ids = string.Join(",", (ids ?? "").Split(',').Where(x => { int n; return int.TryParse(x, out n); }));
            if (ids == "")
            {
                return;
            }

            // Soft delete: rows stay in edoc_docs with isdelete=1, and the time and user name are
            // recorded.
            sql += " update edoc_docs set  isdelete=1, deletedate=getdate(),deleteuser='" + name + "'  where id in (" + ids + ")  ";


            if (sql != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
                // Rebinding re-runs the SqlDataSource1 query, which also fires
                // SqlDataSource1_Selected and updates the count.
                lv_lists.DataBind();
                Helper.Result(this, "操作成功");
            }
        }

        protected void SqlDataSource1_Selected(object sender, SqlDataSourceStatusEventArgs e)
        {
            // AffectedRows here is the number of rows the select returned, shown as the total.
            lbl_count.Text = e.AffectedRows.ToString();
           
        }
        protected void ddl_pagesize_SelectedIndexChanged(object sender, EventArgs e)
        {
            DataPager1.PageSize = int.Parse(ddl_pagesize.SelectedItem.Value);
        }
    }
}
