using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class taglist : System.Web.UI.Page
    {
        protected Literal lt_tag;
        protected ListView lv_list;
        protected DataPager DataPager1;
        protected SqlDataSource SqlDataSource1;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Shows the requested tag name in the heading, URL-decoded and then HTML-encoded. The
            // list, pager and data source fields get no code on this page.
            lt_tag.Text = HttpUtility.HtmlEncode(Server.UrlDecode(Request.QueryString["tagname"]));


        }
    }
}
