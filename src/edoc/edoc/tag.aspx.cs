/*
 * Edits the tag and note of one document. The first load fills both boxes from edoc_docs. The
 * update click saves them with parameters and then passes the tag text and the document id to
 * TagHelper.AddTag.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;

namespace edoc.edoc
{
    public class tag : System.Web.UI.Page
    {
        protected TextBox txt_note;
        protected TextBox txt_tag;
        protected Button update;

        int id = 0;
        protected void Page_Load(object sender, EventArgs e)
        {
            // id is parsed on every request, so the click handler uses the same document as the
            // first load.
            id = int.Parse(Request["id"]);  
            if(!this.Page.IsPostBack)
            {
               using (SqlDataReader rd = DBHelper.Instance.ExeDataReader(" select tag,note from edoc_docs where id=" + id))
               {
               rd.Read();
               txt_tag.Text = rd["tag"].ToString();
               txt_note.Text = rd["note"].ToString();
               }

            }

        }
        protected void update_Click(object sender, EventArgs e)
        {
            string sql = " update edoc_docs set tag=@tag,note=@note where  id=" + id;

            SqlParameter[] parms = new SqlParameter[]
              {
                  new SqlParameter("@tag", txt_tag.Text),
                  new SqlParameter("@note",txt_note.Text),

              };
            DBHelper.Instance.ExeNonquery(sql, parms);


            // This runs after the document row is saved, so the row already holds the new tag
            // text.
            TagHelper.AddTag(txt_tag.Text, id);

            Helper.Result(this, "更新成功");
           
        }
    }
}
