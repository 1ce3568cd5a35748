/*
 * Moves selected files and folders into a folder chosen from a drop-down. The ids arrive in the
 * query string as comma lists. A file is moved by changing its treeid. A folder is moved by
 * changing its parentid and rewriting the dotted path of it and all its descendants. Afterwards a
 * script reloads the parent window and closes the dialog layer that holds this page.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Data;

namespace edoc.javascript
{
    public class MoveFile : System.Web.UI.Page
    {
        protected DropDownList ddl_parentname;
        protected Button btn_move;

        protected void Page_Load(object sender, EventArgs e)
        {
            if (!Page.IsPostBack)
            {
                DataTable dt = PageTreeHelper.GetPageTreeDataTable();
                PageTreeHelper.CreateLevelDropDown(ddl_parentname, dt);
            }
        }

        protected void btn_move_Click(object sender, EventArgs e)
        {

            // Empty parts, e.g. from a trailing comma, are skipped in the loops below.
            string[] fileids = Server.UrlDecode(Request.QueryString["fileids"]).Split(',');
            string[] folderids = Server.UrlDecode(Request.QueryString["folderids"]).Split(',');
            string  parenttreeid=ddl_parentname.SelectedItem.Value;

            foreach(string s in fileids)
            {
                if(s!="")
                {
                    _MoveFile(s, parenttreeid);
                }
            }

            foreach(string s in folderids)
            {
                if (s != "")
                {
                    _MoveFolder(s, parenttreeid);
                }
            }
            Page.RegisterClientScriptBlock("close", "<script> parent.location.reload(); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");

        }
        public void _MoveFolder(string treeid, string parentId)
        {

            // A folder cannot become its own parent.
            if (treeid == parentId)
            {
                return;
            }

            int treeidValue, parentIdValue;
            if (!int.TryParse(treeid, out treeidValue) || !int.TryParse(parentId, out parentIdValue))
            {
                return;
            }
            // The ids are rewritten from the parsed ints, so only plain digits go into the SQL
            // below.
            treeid = treeidValue.ToString();
            parentId = parentIdValue.ToString();

            // 移动到下级不行
            string parentpath = "";
            if(parentId!="0")
            {
                string folderPath = (DBHelper.Instance.ExeScalar(" select path from  edoc_folder where id=" + treeid))?.ToString() ?? "";
                parentpath = (DBHelper.Instance.ExeScalar("select path from edoc_folder where id=" + parentId))?.ToString() ?? "";
                if(folderPath=="")
                {
                    return;
                }
                // Refuses a move under the folder itself or a descendant: moving '.3.' into
                // '.3.8.' is rejected because that path starts with '.3.', while '.30.8.' does
                // not.
                if(parentpath.StartsWith(folderPath))
                {
                    return;
                }
            }


            // The paths are read again from v_folder for the rewrite; oldpath is the folder's
            // current path such as '.3.8.'.
            string oldpath = DBHelper.Instance.ExeScalar("select path from v_folder where id=" + treeid).ToString();

            parentpath = "";
            if (parentId != "0")
            {
                parentpath = DBHelper.Instance.ExeScalar("select path from v_folder where id=" + parentId).ToString();
            }
            else
            {
                // Top-level paths start with a single dot, so a folder moved to the root gets e.g.
                // '.8.'.
                parentpath = ".";
            }
            string sql = " update edoc_folder set  parentid=" + parentId + "  where id=" + treeid;
            DBHelper.Instance.ExeScalar(sql);
            string _path = parentpath + treeid + ".";
            // Replacing the old path with the new one in every row moves the descendants too: with
            // oldpath '.3.8.' and new path '.5.8.', '.3.8.12.' becomes '.5.8.12.'.
            string sql2 = " update edoc_folder set   path=replace(path,'" + oldpath + "','" + _path + "')";
            DBHelper.Instance.ExeNonquery(sql2);

            // The moved folder's own path is then set directly to the new value.
            string sql3 = " update edoc_folder set path='" + _path + "' where id=" + treeid;
            DBHelper.Instance.ExeNonquery(sql3);

            // Cached folder data is dropped so later reads see the new parent and paths.
            HttpContext.Current.Cache.Remove("edoc_folder");
            HttpContext.Current.Cache.Remove("v_folder");
            HttpContext.Current.Cache.Remove("bread_" + treeid);
        }
        public void _MoveFile(string fromid, string toid)
        {
            int fromidValue, toidValue;
            if (!int.TryParse(fromid, out fromidValue) || !int.TryParse(toid, out toidValue))
            {
                return;
            }

            // Both ids are written from the parsed ints.
            string sql = "update edoc_docs set treeid=" + toidValue + " where id=" + fromidValue;

            DBHelper.Instance.ExeNonquery(sql);
        }
    }
}
