/*
 * Admin page for the send log. The grid's data comes from its data source, and the only action
 * empties the whole send_log table.
 */
using edoc;
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace edoc.Admin
{
    public class SendLog : System.Web.UI.Page
    {
        protected Button btn;
        protected GridView gv_lists;
        protected SqlDataSource sds;

        protected void Page_Load(object sender, EventArgs e)
        {

        }

        protected void btn_Click(object sender, EventArgs e)
        {
            // truncate removes every row at once, and the redirect reloads the page so the grid
            // shows the empty table.
            string sql = "truncate table send_log";
            DBHelper.Instance.ExeNonquery(sql);
            Response.Redirect("sendlog.aspx");
        }
    }
}
