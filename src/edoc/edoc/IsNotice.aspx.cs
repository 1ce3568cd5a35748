/*
 * Shows and saves the notice setting of one folder. The first load reads edoc_folder.notice and
 * selects the matching radio item, and the save button writes the selected value back with
 * parameters.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Diagnostics.PerformanceData;

namespace edoc.edoc
{
    public class IsNotice : System.Web.UI.Page
    {
        protected RadioButtonList rbl_to;
        protected Button btn_save;

        public string treeid = "";
        public string roletype = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            // treeid is read on every request, so it is also set when the save click runs after
            // Page_Load.
            treeid = Request.QueryString["treeid"];
            if (!this.Page.IsPostBack)
            {
                int folderId;
                // A missing or non-numeric id leaves folderId at 0.
                int.TryParse(treeid, out folderId);
                string notic = DBHelper.Instance.ExeScalar(" select notice from  edoc_folder where id=" + folderId) + "";
                try
                {
                    // FindByValue returns null when no item matches the stored value. The
                    // resulting exception is swallowed, and no item is selected.
                    rbl_to.Items.FindByValue(notic).Selected = true;
                }
                catch
                { }

               
            }

           

        }

        protected void btn_save_Click(object sender, EventArgs e)
        {
            SqlParameter[] parms = new SqlParameter[]
              {
                  new SqlParameter("@notice", rbl_to.SelectedItem.Value),
                  new SqlParameter("@id", treeid)
              };
            DBHelper.Instance.ExeNonquery("update edoc_folder set notice=@notice where id=@id", parms);
            Helper.Result(this, "操作成功");
        }
    }
}
