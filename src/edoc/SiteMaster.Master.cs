/*
 * Master page that redirects any visitor without a positive user id to login.aspx.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using DNHelper;

namespace Site.Layout
{
    public class SiteMaster : System.Web.UI.MasterPage
    {
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ContentPlaceHolder ContentPlaceHolder1;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (UserHelper.GetUserId <= 0)
            {
                // Redirect with one argument ends the response, so the page does not render for a
                // visitor who is not logged in.
                this.Response.Redirect("login.aspx");
                return;
            }
        }

    }
}
