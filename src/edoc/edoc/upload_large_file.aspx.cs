/*
 * Removes the upload and curr session entries on every load, postbacks included.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class upload_large_file : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            Session.Remove("upload");
            Session.Remove("curr");
        }
    }
}
