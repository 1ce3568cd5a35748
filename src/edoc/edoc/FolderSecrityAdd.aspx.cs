/*
 * Adds folder access entries for one or more semicolon-separated names, either on one folder or on
 * that folder and every folder beneath it. The folder and role type come from the query string,
 * and the access value comes from the radio list. Each name becomes a T-SQL block that inserts a
 * row into edoc_foldersecurity when no identical row exists and otherwise updates it, optionally
 * followed by a download flag. All blocks are joined into one batch and run through DBHelper, and
 * a client script then reloads the parent page and closes the dialog.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.Data;

namespace edoc.edoc
{
    public class FolderSecrityAdd : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected RadioButtonList rpt_roletype;
        protected TextBox txt_user;
        protected CheckBox cb_allowsub;
        protected CheckBox cb_down;
        protected LinkButton Add;

        protected void Page_Load(object sender, EventArgs e)
        {
            // Every postback drops the cached security entries for this folder and the whole
            // edoc_foldersecurity cache item. Page_Load runs before Add_Click in the page
            // lifecycle, so this happens before the new rows are written.
            if (this.Page.IsPostBack)
            {
                Helper.Refresh("Sec_" + Request.QueryString["treeid"] + "_");
                Cache.Remove("edoc_foldersecurity");
            }
            if(!this.Page.IsPostBack)
            {
                string roletype = Request.QueryString["roletype"];
                // Any role type other than "0", including a missing one, forces the download
                // option on and locks it. Only role type "0" lets the user decide whether download
                // is granted.
                if (roletype != "0")
                {
                    cb_down.Enabled = false;
                    cb_down.Checked = true;
                }
            }
        }

        protected void Add_Click(object sender, EventArgs e)
        {
            string sqlstr = "";

            int treeid = int.Parse(Request.QueryString["treeid"]);
            // Only users who may design the folder can change its rights; everyone else gets a
            // message and is sent to the deny page.
            if (!new PageSecurity(treeid).MayDesignTree)
            {
                Helper.Result(this, "无权访问", "../deny.aspx");
                return;
            }
            string roletype = Request.QueryString["roletype"];
            string sectype = Request.QueryString["sectype"] ?? "";

            //获取权限
            string attribute = rpt_roletype.SelectedItem.Value;
            // Names are split on ';', so "a;b;" gives "a", "b" and an empty entry, for which no
            // insert or update block is built.
            string[] names = txt_user.Text.Split(';');
            // Single quotes are doubled in every value embedded in a SQL string literal below, so
            // it's becomes it''s inside the quotes.
            roletype = (roletype ?? "").Replace("'", "''");
            attribute = attribute.Replace("'", "''");
            for (int n = 0; n < names.Length; n++)
            {
                names[n] = names[n].Replace("'", "''");
            }
            if (cb_allowsub.Checked)
            {
                 // Selects the id of every folder whose path starts with this folder's path P. The
                 // folder itself is included, since P starts with P.
                 string sql = " declare @path nvarchar(500) select @path=path from edoc_folder where id=" + treeid + " select id from edoc_folder where path like @path+'%'";
                DataSet ds = DBHelper.Instance.ExeDataSet(sql);
                foreach (DataRow row in ds.Tables[0].Rows)
                {
                    foreach (string name in names)
                    {
                        // treeid is overwritten with each selected folder's id, so the statements
                        // built below address that folder rather than the requested one.
                        treeid = int.Parse(row["id"].ToString());
                        if (name != "")
                        {
                            // The exists test covers all four key columns. A new combination is
                            // inserted, and an identical one is rewritten with the same values, so
                            // repeating a grant leaves a single row.
                            sqlstr += "  if(not exists(select * from edoc_foldersecurity where (treeid='" + treeid.ToString() + "' and attribute='" + attribute + "' and name='" + name + "' and roletype='" + roletype + "'  ))) ";
                            sqlstr += " begin";
                            sqlstr += "  insert into edoc_foldersecurity(treeid,roletype,name,attribute) values ('" + treeid.ToString() + "' , '" + roletype + "','" + name + "' , '" + attribute + "'  ) ";
                            sqlstr += " end";
                            sqlstr += " else";
                            sqlstr += " begin";
                            sqlstr += "  update edoc_foldersecurity set  roletype='" + roletype + "', name='" + name + "',attribute='" + attribute + "' where (treeid='" + treeid.ToString() + "' and roletype='" + roletype + "' and name='" + name + "' and attribute='" + attribute + "'   )  ";
                            sqlstr += " end; ";

                            if (cb_down.Checked)
                            {
                                // Sets sectype to 'download' on the row just inserted or updated,
                                // matched by the same four values.
                                sqlstr += "  update edoc_foldersecurity set  sectype='download' where name='" + name + "' and attribute='" + attribute + "'  and treeid=" + treeid.ToString() + " and roletype='" + roletype + "' ";
                            }
                        }
                    }

                    if (sqlstr != "")
                    {
                        DBHelper.Instance.ExeNonquery(sqlstr);
                        // Reloads the parent page and closes all layer dialogs once the batch has
                        // run.
                        this.Page.RegisterClientScriptBlock("abc", "<script>parent.location.reload();layer.closeAll();</script>");
                    }
                }
            }
            else
            {
                // Without the subfolder option, the same statements are built for the requested
                // folder only.
                foreach (string name in names)
                {
                    if (name != "")
                    {
                        sqlstr += "  if(not exists(select * from edoc_foldersecurity where (treeid='" + treeid.ToString() + "' and attribute='" + attribute + "' and name='" + name + "' and roletype='" + roletype + "'  ))) ";
                        sqlstr += " begin";
                        sqlstr += "  insert into edoc_foldersecurity(treeid,roletype,name,attribute) values ('" + treeid.ToString() + "' , '" + roletype + "','" + name + "' , '" + attribute + "'  ) ";
                        sqlstr += " end";
                        sqlstr += " else";
                        sqlstr += " begin";
                        sqlstr += "  update edoc_foldersecurity set  roletype='" + roletype + "', name='" + name + "',attribute='" + attribute + "' where (treeid='" + treeid.ToString() + "' and roletype='" + roletype + "' and name='" + name + "' and attribute='" + attribute + "'  )  ";
                        sqlstr += " end; ";
                    }

                    if (cb_down.Checked)
                    {
                        sqlstr += "  update edoc_foldersecurity set  sectype='download' where name='" + name + "' and attribute='" + attribute + "'  and treeid=" + treeid.ToString() + " and roletype='" + roletype + "' ";
                    }
                }


                if (sqlstr != "")
                {
                    DBHelper.Instance.ExeNonquery(sqlstr);
                    this.Page.RegisterClientScriptBlock("abc", "<script>parent.location.reload();layer.closeAll();</script>");
                }
            }

        }
    }
}
