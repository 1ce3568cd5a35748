/*
 * Lists rows of docs_logs joined with the edoc_docs row each one points to, filtered by two
 * optional text boxes and shown in a ListView paged by DataPager1. It can also delete checked log
 * rows, or every log row older than 90 days. Bind runs on first load, and after that only from
 * handlers. Every handler that changes data, filters or the page position calls Bind again, so the
 * list shows the new state.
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
    public class Doc_History : System.Web.UI.Page
    {
        protected TextBox txt_filename;
        protected TextBox txt_ofilename;
        protected DropDownList ddl_pagesize;
        protected Button btn_search;
        protected Button btn_del;
        protected Button btn_del_90;
        protected ListView lv_lists;
        protected DataPager DataPager1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                this.Bind();
            }
        }


        public void Bind()
        {


            // The left join keeps log rows whose docid no longer matches an edoc_docs row; their
            // ofilename, oid, oguid and otreeid come back null. 'where 1=1' lets each filter below
            // be appended as ' and ...'.
            string sql = @" 
SELECT docs_logs.id,
docs_logs.docid,
docs_logs.createdate,
docs_logs.filename,
docs_logs.guid,
edoc_docs.filename as ofilename,
edoc_docs.id as oid,
edoc_docs.guid as oguid,
edoc_docs.treeid as otreeid
from docs_logs
left join edoc_docs 
on docs_logs.docid=edoc_docs.id where 1=1";
            if(this.txt_filename.Text!="")
            {
                // Single quotes are doubled so the typed text stays inside the LIKE literal; e.g.
                // O'Neil becomes O''Neil and matches filenames containing O'Neil.
                sql += " and docs_logs.filename like '%"+this.txt_filename.Text.Replace("'", "''") + "%' ";
            }
            if(this.txt_ofilename.Text!="")
            {
                // This exact marker text switches from a name match to rows whose joined document
                // filename is null or empty, which also covers log rows with no matching edoc_docs
                // row.
                if(this.txt_ofilename.Text=="主文件已删除")
                {
                    sql += " and isnull(edoc_docs.filename,'')='' ";
                }
                else
                {
                    sql += " and edoc_docs.filename like '%" + this.txt_ofilename.Text.Replace("'", "''") + "%' ";
                }
            }
            sql += " order  by docs_logs.id desc  ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            lv_lists.DataSource = ds;
            lv_lists.DataBind();
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {
            string sql = "";




            string ids = Request["hf_ids"];//需要删除的ID
            // Keeps only the comma-separated parts that parse as int, so a posted '3,x,7' becomes
            // '3,7', and a missing field becomes an empty string, which skips the delete.
            ids = string.Join(",", (ids ?? "").Split(',').Where(x => { int n; return int.TryParse(x, out n); }));

            if (ids != "")
            {
                sql = "  delete from docs_logs where   id in (" + ids + ")  ";
            }

            if (sql != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
                Bind();
            }
        }
        protected void btn_del_90_Click(object sender, EventArgs e)
        {
            string sql = "  delete  from docs_logs  where createdate<'";

            // The cutoff is 90 days before the current server time, written with the sortable 's'
            // pattern (yyyy-MM-ddTHH:mm:ss), and rows with an earlier createdate are removed.
            DateTime dt = DateTime.Now;
            dt = dt.AddDays(-90);


            DBHelper.Instance.ExeNonquery(sql + dt.ToString("s") +"' ");
            Bind();
        }

        protected void btn_search_Click(object sender, EventArgs e)
        {
            Bind();
        }
        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {

            // The new start row and page size must be set on the pager before rebinding, or the
            // data would bind at the old position.
            this.DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            this.Bind();
        }

        protected void ddl_pagesize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The selected item's value must parse as an int, or int.Parse throws.
            DataPager1.PageSize = int.Parse(ddl_pagesize.SelectedItem.Value);
        }
    }
}
