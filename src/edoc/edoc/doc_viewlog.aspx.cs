/*
 * Shows one document's view log rows, newest first, paged through Helper.PagedList, and formats
 * each row's size, user and date as it binds.
 */
using System;
using System.Linq;
using System.Data;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class Doc_viewlog : System.Web.UI.Page
    {
        protected Repeater rpt_list;
        protected SiteUtils.CollectionPager cp1;

        protected void Page_Load(object sender, EventArgs e)
        {
            int docid;
            // A missing or invalid id leaves docid at 0, so the query matches docid=0 instead of
            // failing.
            int.TryParse(Request.QueryString["id"], out docid);
            string sql = " select  id, createdate, username,filename,ext,size,note,guid from docs_logs where docid=" + docid.ToString() + " order by id desc";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            Helper.PagedList(cp1, rpt_list, ds);

         
        }

        protected void rpt_list_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            // Header, footer and separator items carry no data row, so only item and alternating
            // rows are filled.
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView drv = e.Item.DataItem as DataRowView;
                Label lblSize = (Label)e.Item.FindControl("lblSize");
                lblSize.Text =drv["size"].ToString();
                Label lblusername = (Label)e.Item.FindControl("lblusername");
                lblusername.Text =drv["username"].ToString() ;
                Label lbl_createdate = (Label)e.Item.FindControl("lbl_createdate");
                // The date is parsed back from its string form and shown as year-month-day without
                // the time.
                lbl_createdate.Text = DateTime.Parse(drv["createdate"].ToString()).ToString("yyyy-MM-dd");

            }
        }
    }
}
