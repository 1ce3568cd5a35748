/*
 * Admin page that lists soft-deleted documents (edoc_docs rows with isdelete=1), lets an admin
 * filter them, restores selected ones or purges all of them. Bind builds the filtered query from
 * the four text boxes and rebinds lv_lists. Every action handler calls Bind afterwards, so the
 * list reflects the change. Paging runs through DataPager1, whose page properties must be set
 * before Bind rebinds.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Web.UI.WebControls;
namespace edoc.Admin
{
    public class Recycle_Mgr : System.Web.UI.Page
    {
        protected TextBox txt_filename;
        protected TextBox txt_deleteuser;
        protected TextBox dt_from;
        protected TextBox dt_to;
        protected DropDownList ddl_pagesize;
        protected Button btn_search;
        protected Button btn_del;
        protected Button btn_restore;
        protected ListView lv_lists;
        protected DataPager DataPager1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Binding only on first load leaves postbacks to the event handlers, and each of them
            // rebinds on its own.
            if (!Page.IsPostBack)
            {
                this.Bind();
            }
        }
        /// <summary>
        /// 绑定数据
        /// </summary>
        public void Bind()
        {
            string sql = "";
            // The base query always limits rows to isdelete=1, so each extra filter is appended
            // with and. A non-empty box adds one condition and an empty one is skipped. Single
            // quotes are doubled inside the literal, so O'Neil becomes O''Neil.
            sql = " select id, username, filename,createdate, deletedate, deleteuser, guid from edoc_docs where isdelete=1  ";
            if (txt_filename.Text != "")
            {
                sql += " and filename like '%" + txt_filename.Text.Replace("'", "''") + "%' ";
            }
            if (txt_deleteuser.Text != "")
            {
                sql += " and deleteuser like '%" + txt_deleteuser.Text.Replace("'", "''") + "%' ";
            }
            if (dt_from.Text != "")
            {
                // Either date bound can be given alone; the box text is placed as a quoted literal
                // and compared against deletedate by the database.
                sql += " and deletedate>='" + dt_from.Text.Replace("'", "''") + "' ";
            }
            if (dt_to.Text != "")
            {
                sql += " and deletedate<='" + dt_to.Text.Replace("'", "''") + "' ";
            }
            // The newest deletions come first.
            sql += " order by deletedate desc  ";
            if (sql != "")
            {
                DataSet ds = DBHelper.Instance.ExeDataSet(sql);
                lv_lists.DataSource = ds;
                lv_lists.DataBind();
            }
        }
        protected void btn_del_Click(object sender, EventArgs e)
        {
            // This purges every soft-deleted row, not only the listed or selected ones; the search
            // filters do not apply here.
            string sql = " delete from edoc_docs where  isdelete=1  ";
            if (sql != "")
            {

                DBHelper.Instance.ExeNonquery(sql);
                this.Bind();
            }
        }
        protected void btn_restore_Click(object sender, EventArgs e)
        {
            string sql = "";
            // The ids come from a posted hidden field rather than a server control. Each
            // comma-separated piece is kept only if it parses as an integer, so "3, x,7" yields
            // "3,7", and a missing field gives an empty list.
            string ids = Request["hf_ids"];
            List<string> idList = new List<string>();
            foreach (string item in (ids ?? "").Split(','))
            {
                int itemId;
                if (int.TryParse(item.Trim(), out itemId))
                {
                    idList.Add(itemId.ToString());
                }
            }
            ids = string.Join(",", idList);
            // With no valid ids, sql stays empty and nothing runs, not even a rebind.
            if (ids != "") sql = " update    edoc_docs set isdelete=0  where     id in (" + ids + ")  ";
            if (sql != "")
            {
                DBHelper.Instance.ExeNonquery(sql);
                this.Bind();
            }
        }
        protected void btn_search_Click(object sender, EventArgs e)
        {
            this.Bind();
        }
        protected void lv_lists_PagePropertiesChanging(object sender, PagePropertiesChangingEventArgs e)
        {
            // Setting the pager before Bind makes the rebind show the new page; false stops the
            // pager from binding a second time.
            this.DataPager1.SetPageProperties(e.StartRowIndex, e.MaximumRows, false);
            this.Bind();
        }
        protected void ddl_pagesize_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Only the page size changes here and no rebind follows; int.Parse throws if an item
            // value is not numeric.
            this.DataPager1.PageSize = int.Parse(ddl_pagesize.SelectedItem.Value);
        }
    }
}
