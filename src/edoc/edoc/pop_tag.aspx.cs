/*
 * Binds the 100 most used tag names to a repeater, each with its number of rows in tags, most
 * frequent first.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class pop_tag : System.Web.UI.Page
    {
        protected Repeater rpt_tag;

        protected void Page_Load(object sender, EventArgs e)
        {
             string sql =" select top 100 * from \r\n(\r\nselect  tagname, COUNT(*) count from tags group by tagname\r\n)A\r\norder by COUNT desc\r\n ";
            rpt_tag.DataSource = DBHelper.Instance.ExeDataSet(sql);
            rpt_tag.DataBind();
        }
    }
}
