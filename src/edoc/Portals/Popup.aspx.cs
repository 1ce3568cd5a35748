/*
 * Popup that lets the user move roles or users into the right list of a mover control and hands
 * them back to the parent page. The query-string type chooses groups (role names from users_roles)
 * or users (from users_users). The first load lists everything, Search filters by the typed text,
 * and Add sends the right-hand values joined by '#' to the parent's SetUser, then closes the
 * dialog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;

using DNHelper;
using System.Data;
using System.Data.Sql;
using System.Data.SqlClient;
namespace Portal.Portals
{
    public class Popup : System.Web.UI.Page
    {
      public bool ismulti = true;

        protected HtmlHead Head1;
        protected HtmlForm form1;
        protected HiddenField hf_types;
        protected TextBox txtAD;
        protected Button Search;
        protected Dotnetcms.Controls.xMover BhMover1;
        protected Button btn_add;

        protected void Page_Load(object sender, EventArgs e)
        {
          
            // Fills the list only on first load, so postbacks keep the items the user has moved.
            if (!this.Page.IsPostBack)
            {
                //当前指定角色

                BhMover1.LeftItems.Clear();                

                SearchAD(string.Empty,Request.QueryString["type"]);               

            }
        }

        protected void btn_add_Click(object sender, EventArgs e)
        {
            BhMover1.LeftItems.Clear();
           
            string items = "";
            foreach(ListItem li in BhMover1.RightItems)
            {
                // Each value is followed by '#', giving for example "alice#bob#"; an empty right
                // list sends "".
                items += li.Value+"#";
            }
            // JavaScriptStringEncode escapes the joined values for the single-quoted literal
            // handed to SetUser.
            string script = "<script>parent.SetUser('" + HttpUtility.JavaScriptStringEncode(items) + "'); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index);</script>";
               
            this.Page.RegisterStartupScript("returnvalue", script);
        }

        protected void Search_Click(object sender, EventArgs e)
        {
            BhMover1.LeftItems.Clear();

            SearchAD(this.txtAD.Text, Request.QueryString["type"]);
        }

        private void SearchAD(string searchkey, string type)
        {
            string name = "";
            string v = "";
            // Both lists are cleared, so a search also drops selections already moved to the
            // right.
            BhMover1.LeftItems.Clear(); BhMover1.RightItems.Clear();
            // Text longer than 30 characters is cut to its first 29.
            if (searchkey.Length > 30) searchkey = searchkey.Substring(0, 29);



            // Any type other than "group" or "user" leaves both lists empty.
            if (Request.QueryString["type"] == "group")
            {
                DataSet dsUserGroup = new DataSet();
                if (searchkey == "")
                {
                    dsUserGroup = DBHelper.Instance.ExeDataSet(" select rolename as name from users_roles order by rolename asc ");
                }
                else
                {
                   // The search text is bound as a parameter and wrapped in % by the SQL, so it
                   // matches anywhere in the role name.
                   dsUserGroup = SearchDataSet(" select rolename as name from users_roles where rolename like '%' + @searchkey + '%'  order by rolename asc", searchkey);
                }
                foreach (DataRow dr1 in dsUserGroup.Tables[0].Rows)
                {
                    name = dr1["name"].ToString();
                    v = dr1["name"].ToString();
                    BhMover1.LeftItems.Add(new ListItem(name, v));
                }

            }
            if (Request.QueryString["type"] == "user")
            {
                DataSet dsUser = new DataSet();
               
                if (searchkey == "")
                {
                    dsUser = DBHelper.Instance.ExeDataSet(" select username,displayname,Department,tel,email,staffcode,uid from users_users order by displayname asc ");
                }
                else
                {
                  // Matches against username and displayname joined together, so a hit may span
                  // the point where the two meet.
                  dsUser = SearchDataSet(" select username,displayname,Department,tel,email,staffcode,uid  from users_users where username+displayname like '%' + @searchkey + '%' order by displayname asc  ", searchkey);
                }
                foreach (DataRow dr1 in dsUser.Tables[0].Rows)
                {

                    // The label is display name, then username, then department in full-width
                    // parentheses; the value is the username alone.
                    name = dr1["DisplayName"].ToString() + dr1["username"].ToString() + "（" + dr1["Department"]?.ToString() + "）";
                    v = dr1["username"].ToString();
                    BhMover1.LeftItems.Add(new ListItem(name, v));
                }
            }
        }

        private DataSet SearchDataSet(string sql, string searchkey)
        {
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = new SqlDataAdapter(sql, Helper.GetCon()))
            {
                da.SelectCommand.Parameters.AddWithValue("@searchkey", (object)searchkey ?? DBNull.Value);
                da.Fill(ds);
            }
            return ds;
        }


          

    }
}
