/*
 * Master page for the admin area. It sends non-admins to the deny page and tells menu links
 * whether they point at the current page.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class Admin : AdmMaster
    {
        protected ContentPlaceHolder head;
        protected System.Web.UI.HtmlControls.HtmlForm form1;
        protected ScriptManager ScriptManager1;
        protected ContentPlaceHolder ContentPlaceHolder1;
        protected ContentPlaceHolder footer;

        public string apppath = AppHelper.GetAppPath();
        protected void Page_Load(object sender, EventArgs e)
        {
            if (Role2.IsAdmin== false) 
            {
                Response.Redirect("../deny.aspx");
            }
            CopyRight.Check(this.Page);
        }
        public string GetCss(string url)
        {
            // url is taken relative to the admin folder. With apppath "/" and "docs.aspx", the
            // test is whether the executing path starts with "/admin/docs.aspx", ignoring case; a
            // match returns the highlight class.
            url=apppath+"admin/"+ url;
            if(Request.CurrentExecutionFilePath.StartsWith(url,StringComparison.OrdinalIgnoreCase))
            {
               return "layui-this";           
            }else
            {
               return "";   
            }      
        }
    }
}
