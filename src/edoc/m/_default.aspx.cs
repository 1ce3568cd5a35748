/*
 * Mobile folder browser for the folder given by the id query value, or the top level (0) when
 * absent. It lists that folder's subfolders and its documents page by page, and works out from
 * folder security rows whether files may be downloaded. Page_Load binds both lists on every
 * request, then shows the list or home section. It also shows or hides the new-file and new-folder
 * controls by the user's rights on the folder. BindFile sets the public download field for the
 * markup.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;
namespace edoc.m
{
    public class _default : System.Web.UI.Page
    {
        protected PlaceHolder ph_home;
        protected PlaceHolder ph_list;
        protected ListView lv_lists;
        protected Repeater rpt_list;
        protected Literal lbl_pagesize;
        protected PlaceHolder ph_new;
        protected PlaceHolder ph_newfolder;

        public string download = "1";
        protected void Page_Load(object sender, EventArgs e)
        {
            BindFolder();
            BindFile();
            if (Request.QueryString["id"] != null)
            {
                ph_list.Visible = true;
                ph_home.Visible = false;
                // Design right shows both create controls, write right only the new-file control,
                // and anything else neither.
                PageSecurity ps = new PageSecurity(int.Parse(Request.QueryString["id"]));
               
                if (ps.MayDesignTree)
                {
                    ph_new.Visible = true;
                    ph_newfolder.Visible = true;
                }
                else if (ps.MayWriteTree)
                {
                    ph_new.Visible = true;
                    ph_newfolder.Visible = false;
                }
                else
                {
                    ph_new.Visible = false;
                    ph_newfolder.Visible = false;
                }
            }
            else
            {
                ph_list.Visible = false;
                ph_home.Visible = true;

                ph_new.Visible = false;
                ph_newfolder.Visible = false;
            }
        }
        #region -  bind folder

        public void BindFolder()
        {
            // Id 0 lists the top-level folders, whose parentid is 0.
            int id = 0;
            if (Request.QueryString["id"] != null)
            {
                id = int.Parse(Request.QueryString["id"]);
            }
            int uid = UserHelper.GetUserId;
            string name = UserHelper.GetLoginName;
            name = (name ?? "").Replace("'", "''");

            // The batch declares @uid and @username ahead of the select, and the filter appended
            // below runs in the same batch.
            string sql = @"

declare @uid int
declare @username nvarchar(100)
set @uid="+uid+@"
set @username='"+name+@"'

select  id, foldername      FROM  [edoc_folder] where isdelete=0 and parentid=" + id;
            // Admins see every non-deleted child folder; others see only those whose ids are in
            // the list RightHelper.GetMyRightTree returns.
            if (!Role2.IsAdmin)
            {
                sql += "  and id in " + RightHelper.GetMyRightTree();
            }
            sql += " order by orderid asc ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            lv_lists.DataSource = ds;
            lv_lists.DataBind();
        }



        #endregion

        #region -  bind file
        public void BindFile()
        {
            string id = Request.QueryString["id"];
            int parsedId;
            if(string.IsNullOrEmpty(id) || !int.TryParse(id, out parsedId))
            {
                // A missing or non-numeric id falls back to 0 for the security lookup.
                id = "0";
            }
            string role = UserHelper.Role;
            string name = UserHelper.GetLoginName;
            name = (name ?? "").Replace("'", "''");

            this.download = "0";

            //判断是否在不在权限限制内
            string sql = @" select  roletype, sectype from edoc_foldersecurity where treeid=" + id + " and attribute='user' and   name='" + name + @"'; select sectype, roletype, name from edoc_foldersecurity where  attribute='group' and treeid=" + id;
            // The first result holds this user's own entries for the folder, the second all group
            // entries for it.
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            DataView dv = new DataView(ds.Tables[0]);

            //检查该用户属性
            dv.RowFilter = " roletype=2 or roletype=1";
            if(dv.Count>0)
            {
                //如果为管理员或者设计者直接允许下载
                this.download = "1";
            }
            else
            {
                //检查他的权限
                dv.RowFilter = " roletype=0 ";
                if(dv.Count>0)
                {
                    // Only the first roletype 0 entry is read, and its sectype must be exactly
                    // 'download'.
                    string sectype = dv[0]["sectype"].ToString();
                    

                    if(sectype=="download")
                    {
                        this.download = "1";
                    }
                    else
                    {
                        this.download = "0";
                    }
                }
            }

            // Group entries are checked only when the user's own entries left download at 0.
            if(this.download=="0")
            {

                dv = new DataView(ds.Tables[1]);
                dv.RowFilter = " roletype=2 or roletype=1";
                // A group entry with roletype 1 or 2 sets download to 1.
                if(dv.Count>0)
                {
                    this.download = "1";
                }
                else
                {
                    //无对应用户权限检查所属角色权限
                    this.download = "0";
                    dv.RowFilter = " roletype=0 ";
                    if(dv.Count>0)
                    {
                        foreach(DataRowView r in dv)
                        {
                            // For roletype 0 groups, the user's role must match the entry's name,
                            // and the first match with sectype 'download' ends the search.
                            if (RoleHelper.IsInAnyRoles(role, r["name"].ToString()))
                            {
                                string sectype = r["sectype"].ToString();
                                if (sectype == "download")
                                {
                                    this.download = "1";
                                    break;
                                }
                            }
                        }
                    }
                }
            }


         

            int treeid = 0;
            if (Request.QueryString["id"] != null)
            {
                treeid = int.Parse(Request.QueryString["id"]);
            }
            PageSecurity ps = new PageSecurity(treeid);
            // Without read right, the file list is not bound, though download has already been
            // worked out.
            if (!ps.MayReadTree)
            {
                return;
            }

            int currentpage = 1;
            int total = 0;
            int pagesize = 10;

            if (Request.QueryString["currentpage"] != null)
            {
                currentpage = int.Parse(Request.QueryString["currentpage"]);
            }

            pagesize = int.Parse(Helper.GetWebconfig("pagesize"));

            sql = "";
            sql = @" select * from ( select row_number() over (order by id desc) as rowindex, guid, filename,ext,size,username,createdate,id,click, treeid from edoc_docs where  isdelete=0  and  treeid=" + treeid + @" ) A    ";
            // row_number over id desc numbers the newest documents first, and page p of size n
            // keeps rows (p-1)*n+1 to p*n; e.g. page 3 of 10 keeps rows 21 to 30.
            sql += @" WHERE   rowindex > " + ((currentpage - 1) * pagesize) + " and rowindex<= " + (currentpage * pagesize);

            DataSet ds2 = DBHelper.Instance.ExeDataSet(sql);




            // The total counts the same rows without paging and drives the pager.
            sql = " select count(*)  from edoc_docs where isdelete=0 and treeid=" + treeid;

            total = int.Parse(DBHelper.Instance.ExeScalar(sql).ToString());

            if (total > 0)
            {
                lbl_pagesize.Visible = true;
                // The base query '?id=<folder>&' is handed to Helper.Pagination for the page
                // links; no pager is shown when there are no documents.
                lbl_pagesize.Text = Helper.Pagination(total, int.Parse(Helper.GetWebconfig("pagesize")), currentpage, "?id=" + treeid + "&");
            }
            else
            {
                lbl_pagesize.Visible = false;
            }
            rpt_list.DataSource = ds2;
            rpt_list.DataBind();

        }

        #endregion

        #region -  other

        public string GetPreview(object ext, object id, object guid, object treeid, object filename)
        {
            // The {0} placeholder is filled with preview.aspx, giving
            // ../edoc/preview.aspx?id=...&guid=...&treeid=...; only the filename is HTML-encoded.
            string href = "<a class=preview href=../edoc/{0}?id=" + id + "&guid=" + guid + "&treeid=" + treeid + " target=_blank>" + HttpUtility.HtmlEncode(filename + "") + "</a>";
            string href2 = "preview.aspx";
            return string.Format(href, href2);
        }


        #endregion


    }
}
