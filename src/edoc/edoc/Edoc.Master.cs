using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class Edoc : System.Web.UI.MasterPage
    {
        protected HtmlHead Head1;
        protected ContentPlaceHolder head;
        protected Label lt_name;
        protected PlaceHolder ph_admin;
        protected ContentPlaceHolder ContentPlaceHolder1;

        #region Page Event Handlers

        protected void Page_Load(object sender, EventArgs e)
        {
            #region Security Section

            // The id from UserHelper must be positive. Response.Redirect with one argument ends
            // the response, so nothing below runs for a request without a user.
            if (UserHelper.GetUserId <= 0)
            {
                this.Response.Redirect("../login.aspx");
            }

            #endregion Security Section

            if (!this.Page.IsPostBack)
            {
                CopyRight.Check(this.Page);

                lt_name.Text = UserHelper.GetUserName;

                
                //检查是否有管理权限
                if (UserHelper.IsInAnyRoles("administrators"))
                {
                    ph_admin.Visible = true;
                }
            }
        }
       

        #endregion Event Handlers
    }
}
