/*
 * Lists the current user's own non-deleted documents, newest id first, one page at a time, with an
 * optional file-name filter taken from the key parameter. Bind runs on every load and issues two
 * queries with the same filter: one for the page of rows and one for the total that drives the
 * pager. The repeater's item handler formats each row's owner, size and date.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;

namespace edoc.edoc
{
    public class mydoc : System.Web.UI.Page
    {
        protected TextBox txt_key;
        protected Repeater rpt_list;
        protected Literal lbl_pagesize;
        protected HiddenField hf_pagesize;

        public bool issearch = false;
        protected void Page_Load(object sender, EventArgs e)
        {
            this.Bind();
        }
        public void Bind()
        {
            int uid = UserHelper.GetUserId;
           
            int currpage = 1;
            int total = 0;
            int pagesize =10;
            if (Request.QueryString["currentpage"] != null)
            {
                currpage = int.Parse(Request.QueryString["currentpage"]);
            }
            // The page size comes from the hidden field and replaces the default of 10.
            pagesize = int.Parse(hf_pagesize.Value);

            string sql = "";
            string key = "";
            if (!string.IsNullOrEmpty(Request.QueryString["key"]))
            {
                // The key is URL-decoded and has its quotes doubled before it is placed in a LIKE
                // pattern. Both queries reuse this fragment, so the count matches the listed rows.
                key = "  and filename like '%" + Server.UrlDecode(Request.QueryString["key"]).Replace("'", "''") + "%'";  
            }

             sql = " select * from ( select row_number() over (order by id desc) as rowindex, guid, filename,ext,size,username,createdate,id,click ,treeid from edoc_docs where  isdelete=0  and uid=" + uid + "   " + key + " ) A    ";
             // row_number gives 1-based positions, so page 3 with a page size of 10 selects rows
             // 21 to 30.
             sql += " WHERE  rowindex BETWEEN " + ((currpage - 1) * pagesize + 1) + " and " + (currpage * pagesize);

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);


             sql = " select count(*)  from edoc_docs where isdelete=0  and uid=" + uid + " " + key;
            total = int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());

            // The base URL handed to the pager keeps the key parameter.
            lbl_pagesize.Text = Helper.Pagination(total, int.Parse(hf_pagesize.Value), currpage, "?1=1&key=" + Request.QueryString["key"] + "&");

            rpt_list.DataSource = ds;
            rpt_list.DataBind();
        }
        protected void rpt_list_ItemDataBound(object sender, RepeaterItemEventArgs e)
        {
            if (e.Item.ItemType == ListItemType.Item || e.Item.ItemType == ListItemType.AlternatingItem)
            {
                DataRowView row = (e.Item.DataItem as DataRowView);
                Label lblusername = (Label)e.Item.FindControl("lblusername");
                Label lbl_size = (Label)e.Item.FindControl("lbl_size");

                lblusername.Text =  row["username"].ToString();

                // size holds kilobytes, as written by the upload code.
                lbl_size.Text =row["size"]+" KB";

               
                Label lbl_createdate = (Label)e.Item.FindControl("lbl_createdate");


                // The date is parsed from its string form and shown as yyyy-MM-dd HH:mm.
                lbl_createdate.Text = DateTime.Parse(row["createdate"].ToString()).ToString("yyyy-MM-dd HH:mm");
            }

        }
        
 

       
    }
}
