/*
 * Reads and saves the document preview settings through Helper.GetWebconfig and
 * Helper.UpdateWebconfig. A request with t=set saves preview_type, kk_url and officeweb365_id from
 * the request and ends the response; only admins may do this. Otherwise the first load fills the
 * fields, and preview_type is kept in a public field for the markup.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using edoc;

namespace edoc.Admin
{
    public class Preview_Setting : System.Web.UI.Page
    {
        protected TextBox officeweb365_id;
        protected TextBox kk_url;

        public string preview_type = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Request["t"] == "set")
            {
                if (!Role2.IsAdmin)
                {
                    Response.Redirect("../deny.aspx");
                }
                Helper.UpdateWebconfig("preview_type", Request["preview_type"]);
                Helper.UpdateWebconfig("kk_url", Server.UrlDecode(Request["kk_url"]));
                Helper.UpdateWebconfig("officeweb365_id", Server.UrlDecode(Request["officeweb365_id"]));
                // Response.End stops the page here, so the save request returns no page markup.
                Response.End();
            }
            if (!Page.IsPostBack)
            {
                preview_type = Helper.GetWebconfig("preview_type");
                kk_url.Text = Helper.GetWebconfig("kk_url");
                officeweb365_id.Text = Helper.GetWebconfig("officeweb365_id");
            }
        }
    }
}
