/*
 * Dialog page for folder management: it adds a subfolder, or renames, deletes or moves the folder
 * given by treeid, picking the panel from the action query value. Page_Load reads treeid and
 * action on every request because the click handlers depend on those fields. On first load it
 * fills the folder labels and, for move, the parent list and the button state. After each change
 * the handler emits script that reloads the parent window and closes the layer dialog.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace edoc.edoc
{
    public class NewPage : System.Web.UI.Page
    {
        protected Panel pnl_new;
        protected Label lbl_parent;
        protected TextBox txt_foldername;
        protected RequiredFieldValidator RequiredFieldValidator1;
        protected TextBox txt_note;
        protected Button btn_Submit;
        protected Panel pnl_edit;
        protected Label lbl_foldername2;
        protected TextBox txt_newfoldername2;
        protected TextBox txt_note2;
        protected Button btn_edit;
        protected Panel pnl_del;
        protected Label lbl_foldername;
        protected Button btn_del;
        protected Panel pnl_move;
        protected Label lbl_foldername3;
        protected DropDownList ddl_parentname;
        protected Button btn_move;

        /// <summary>
        /// Set from the query string on every load, postbacks included, so the handlers see the
        /// same folder the page was opened for.
        /// </summary>
        int treeid = 0;
        string action = "";
        protected void Page_Load(object sender, EventArgs e)
        {
            action = Request.QueryString["action"];
            if (string.IsNullOrEmpty(Request.QueryString["treeid"]))
            {
                treeid = 0;
            }
            else
            {
                treeid = int.Parse(Request.QueryString["treeid"]);
            }
            if (action == "del")
            {
                pnl_del.Visible = true;
            }
            // No action at all opens the add panel.
            if (action == "add" || action == "" || action == null)
            {
                pnl_new.Visible = true;
            }
            if (action == "edit")
            {
                pnl_edit.Visible = true;
            }
            if (action == "move")
            {

                pnl_move.Visible = true;
                if (!Page.IsPostBack)
                {
                    DataTable dt = PageTreeHelper.GetPageTreeDataTable();
                    PageTreeHelper.CreateLevelDropDown(ddl_parentname, dt);


                    PageSecurity ps = new PageSecurity(treeid);
                    // The move button is enabled only with design rights on the folder being
                    // moved.
                    if (ps.MayDesignTree)
                    {
                        btn_move.Enabled = true;
                    }
                    else
                    {
                        btn_move.Enabled = false;
                    }

                    try
                    {
                        // Preselects the current folder; if it is not in the list, FindByValue
                        // returns null and the resulting exception is ignored.
                        ddl_parentname.Items.FindByValue(treeid.ToString()).Selected = true;

                    }
                    catch
                    {
                    }

                }
            }
            if (!Page.IsPostBack)
            {
                // Folder 0 is the top level and has no row, so only its display name is set.
                if (treeid == 0)
                {
                    lbl_parent.Text = "总公司文档";
                }
                else
                {
                    DataSet ds = DBHelper.Instance.ExeDataSet(" select foldername, note from edoc_folder where id=" + treeid.ToString());
                    // One name fills the labels of every panel, whichever one is visible.
                    lbl_parent.Text = lbl_foldername.Text = lbl_foldername2.Text = lbl_foldername3.Text = ds.Tables[0].Rows[0]["foldername"].ToString();
                    txt_note2.Text = ds.Tables[0].Rows[0]["note"].ToString();  
                }
            }
        }

        protected void btn_Submit_Click(object sender, EventArgs e)
        {
            // Ampersands, apostrophes and newlines in the note are replaced with full-width forms
            // and <br> before storing. The new folder then copies every security entry of its
            // parent, so it starts with the same rights.
            object id = PageTreeHelper.InsertPage(treeid, txt_foldername.Text, txt_foldername.Text, 0, "", "0", "0", txt_note.Text.Replace("&","＆").Replace("'", "＇").Replace("\n", "<br>"));
            string sql = " insert into edoc_foldersecurity(treeid,attribute,name,sectype,roletype) select " + id + ", attribute,name,'',roletype from edoc_foldersecurity where treeid=" + treeid.ToString();
            DBHelper.Instance.ExeNonquery(sql);
            if (treeid == 0)
            {
                // A new top-level folder changes the home menu, so its cached copy is dropped.
                Cache.Remove("homemenu");

            }
            // f=m sends the caller back to the mobile listing of the parent instead of closing a
            // dialog.
            if (Request.QueryString["f"] == "m")
            {
                Response.Redirect("../m/default.aspx?id=" + Request.QueryString["treeid"]);
            }
            else
            {
                this.Page.RegisterClientScriptBlock("close", "<script> parent.location.reload(); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");
            }

        }

        protected void btn_edit_Click(object sender, EventArgs e)
        {
            // An empty new name keeps the current one, so only the note changes.
            if (txt_newfoldername2.Text == "")
            {
                txt_newfoldername2.Text = lbl_foldername2.Text;
            }
            PageTreeHelper.UpdateFoldername(txt_newfoldername2.Text, treeid, txt_note2.Text.Replace("&", "＆").Replace("'", "＇").Replace("\n", "<br>"));
         
            this.Page.RegisterClientScriptBlock("close", "<script> parent.location.reload(); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");
        }

        protected void btn_del_Click(object sender, EventArgs e)
        {
            if (treeid == 0)
            {
                Cache.Remove("homemenu");
            }
            PageTreeHelper.DelPage(treeid);
            // After deleting, the parent window goes to docs.aspx because the folder it was
            // showing no longer exists.
            this.Page.RegisterClientScriptBlock("close1", "<script> parent.location='docs.aspx'; var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");
            
        }
        protected void btn_move_Click(object sender, EventArgs e)
        {

            // Moving a folder into itself is refused first.
            string newid = ddl_parentname.SelectedItem == null ? "0" : ddl_parentname.SelectedItem.Value;
            if (treeid.ToString() == newid)
            {
                Helper.Result(this, "无法将自己类移动到自己类中");


                return;
            }
            string strPathNew = "";
            if (ddl_parentname.SelectedItem.Value != "0")
            {
                if (treeid != 0)
                {


                    string strPathOld = (DBHelper.Instance.ExeScalar(" select path from  edoc_folder where id=" + treeid.ToString()) ?? "").ToString();
                    strPathNew = (DBHelper.Instance.ExeScalar("select path from edoc_folder where id=" + ddl_parentname.SelectedItem.Value)  ?? "").ToString();
                    if (strPathOld == "")
                    {
                        Helper.Result(this, "无法移动根分类");
                        return;
                    }

                    // Paths are dot-separated ancestor chains, so if the target's path starts with
                    // the source's, the target lies inside the source; for example source ".3."
                    // and target ".3.7.".
                    if (strPathNew.StartsWith(strPathOld))
                    {
                        Helper.Result(this, "无法将类别移到自己子类中");
                        return;
                    }
                }

            }

            // Old and new paths are read from v_folder for the rewrite, and the top level is
            // written as ".", so moving folder 7 to the top gives ".7.".
            string strPathOld2 = (DBHelper.Instance.ExeScalar("select path from v_folder where id=" + treeid.ToString()) ?? "").ToString();
            if (ddl_parentname.SelectedItem.Value != "0")
            {
                strPathNew = (DBHelper.Instance.ExeScalar("select path from v_folder where id=" + ddl_parentname.SelectedItem.Value) ?? "").ToString();
            }
            else
            {
                strPathNew = ".";
            }

            //调用数据库存 执行转移操作
            //更新子节点下
            string sql_update = " update edoc_folder set  parentid=" + newid + "  where id=" + treeid.ToString();
            // The parent link changes first, then the paths are rewritten.
            DBHelper.Instance.ExeScalar(sql_update);

            // temp is the folder's new path: the new parent's path plus its own id, so ".5." and 7
            // give ".5.7.". The replace runs over every row, so with old path ".3.7." a descendant
            // ".3.7.9." becomes ".5.7.9.".
            string temp = strPathNew + treeid.ToString() + ".";
            string sql = " update edoc_folder set   path=replace(path,'" + strPathOld2 + "','" + temp + "')";
            DBHelper.Instance.ExeNonquery(sql);

            // The folder's own row is then set directly to the new path.
            string sql1 = " update edoc_folder set path='" + temp + "' where id=" + treeid.ToString();

            DBHelper.Instance.ExeNonquery(sql1);
            // Cached folder data and this folder's breadcrumb are cleared so pages rebuild from
            // the moved tree.
            HttpContext.Current.Cache.Remove("edoc_folder");
            HttpContext.Current.Cache.Remove("v_folder");
                    HttpContext.Current.Cache.Remove("bread_" + treeid.ToString());

            this.Page.RegisterClientScriptBlock("close", "<script> parent.location.reload(); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");

        }
    }
}
