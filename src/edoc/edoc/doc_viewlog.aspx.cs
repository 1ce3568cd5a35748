using System;
using System.Linq;

namespace edoc.edoc
{
    public class Doc_viewlog : System.Web.UI.Page
    {
        protected System.Web.UI.WebControls.Repeater rpt_list;
        protected SiteUtils.CollectionPager cp1;

        protected void Page_Load(object sender, EventArgs e)
        {
            int docid;
            int.TryParse(Request.QueryString["id"], out docid);
            string sql = " select  id, createdate, username,filename,ext,size,note,guid from docs_logs where docid=" + docid.ToString() + " order by id desc";
            System.Data.DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            Helper.PagedList(cp1, rpt_list, ds);

         
        }

        protected void rpt_list_ItemDataBound(object sender, System.Web.UI.WebControls.RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == System.Web.UI.WebControls.ListItemType.Item || e.Item.ItemType == System.Web.UI.WebControls.ListItemType.AlternatingItem)
            {
                System.Data.DataRowView drv = e.Item.DataItem as System.Data.DataRowView;
                System.Web.UI.WebControls.Label lblSize = (System.Web.UI.WebControls.Label)e.Item.FindControl("lblSize");
                lblSize.Text =drv["size"].ToString();
                System.Web.UI.WebControls.Label lblusername = (System.Web.UI.WebControls.Label)e.Item.FindControl("lblusername");
                lblusername.Text =drv["username"].ToString() ;
                System.Web.UI.WebControls.Label lbl_createdate = (System.Web.UI.WebControls.Label)e.Item.FindControl("lbl_createdate");
                lbl_createdate.Text = DateTime.Parse(drv["createdate"].ToString()).ToString("yyyy-MM-dd");

            }
        }
    }
}
