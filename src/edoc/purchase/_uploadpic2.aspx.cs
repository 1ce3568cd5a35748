/*
 * Receives one uploaded file per request, possibly as part of a folder upload, and stores its
 * bytes in edoc_docs under the right folder. The id parameter names the base folder. The subfolder
 * part of fullPath is looked up in FolderTable, a session-cached table of folders below the base
 * keyed by path relative to the base, to find the target treeid. After extension, login and
 * write-right checks, the file is inserted, and a JSON reply reports the new row or an error code.
 * getPath supplies and caches the base folder's display path, which FolderTable strips from each
 * folder path.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;



using DNHelper;
using System.IO;
using System.Web.Security;
using System.Data.SqlClient;
using System.Data;
using System.Collections;

namespace purchase.purchase
{
    public class _uploadpic2 : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            // Drops the cached visible-folder list, so the next GetMyRightTree call reads rights
            // afresh.
            RightHelper.ClearMyRightTree();
            SaveFile();

           
        }
        private void SaveFile()
        {
            // A missing or non-numeric id throws before any reply is written.
            int treeid = int.Parse(HttpContext.Current.Request["id"]);
            System.Data.DataTable dt = FolderTable(treeid);//treeid对应的目录表，计算相对路径用的。

            //从path计算出treeid

            string path = HttpContext.Current.Request["fullPath"];
            // Drops the file name: "photos/trips/a.jpg" becomes "photos/trips". A top-level
            // "photos/a.jpg" becomes "photos", which has no '/', so the base id is kept. A
            // fullPath with no '/' at all makes Substring throw.
            path = path.Substring(0, path.LastIndexOf("/"));
            if (path.Contains("/"))
            {
                // The first segment is taken to stand for the base folder; the rest, plus a
                // trailing '/', such as "trips/", is the key into FolderTable's relative paths.
                int len = path.IndexOf("/");
                path = path.Substring(len + 1) + "/";
                // Quotes are doubled so folder names containing ' still work in the Select filter
                // expression.
                DataRow[] dr = dt.Select("path='" + path.Replace("'", "''") + "'");
                if (dr.Length == 0)
                {
                    // Error code 16 when no folder under the base has that relative path.
                    string r = "{ 'errorcode':'16','errtext':'文件夹不存在'    }";
                    HttpContext.Current.Response.Write(r.Replace("'", "\""));
                    return;
                }
                treeid = int.Parse(dr[0]["id"].ToString());

            }


            System.Web.HttpFileCollection hfc = System.Web.HttpContext.Current.Request.Files;

            System.Web.HttpPostedFile fUpload = hfc[0];

            string ext = System.IO.Path.GetExtension(fUpload.FileName).ToLower();
            string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
            // The extension only has to occur somewhere in the configured text.
            if (!allow_ext.Contains(ext))
            {
              string  r = "{ 'errorcode':'1','errtext':'禁止上传此类型文件'    }";
                HttpContext.Current.Response.Write(r.Replace("'", "\""));
                return;
            }
            int uid = UserHelper.GetUserId;
            string uname = UserHelper.GetUserName;
            if (uid <= 0)
            {
                string  r = "{ 'errorcode':'5','errtext':'请登录后上传'    }";
                HttpContext.Current.Response.Write(r.Replace("'", "\""));
                return;

            }
            // Write rights are checked on the resolved subfolder, not just on the base.
            if (!new PageSecurity(treeid).MayWriteTree)
            {
                string r = "{ 'errorcode':'6','errtext':'无权上传到此文件夹'    }";
                HttpContext.Current.Response.Write(r.Replace("'", "\""));
                return;
            }


            string filename = System.IO.Path.GetFileName(fUpload.FileName).Replace("&", "").Replace("#", "").Replace("'", "").Trim();
            int length = fUpload.ContentLength;
            // 2048 bytes give "2"; sizes that format to "", such as 0 bytes, fall back to "1"
            // below.
            string size = (length / 1024.0).ToString("#.#");

            string contentType = fUpload.ContentType;
            string updatetime = DateTime.Now.ToString("yyyy/MM/dd HH:mm:ss");
            string guid = Guid.NewGuid().ToString();

            //获得文件和数据操作

            byte[] fileData = new byte[length];
            // The file's bytes go into the docs column itself, unlike the big-file uploads, which
            // store only a path.
            fUpload.InputStream.Read(fileData, 0, length);

            try
            {
                string conn = Helper.GetCon();
                SqlConnection myConnection = new SqlConnection(conn);
                SqlCommand myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                myCommand.CommandText = " insert into edoc_docs(username,docs,filename,ext,length,contentType,size,isdelete,treeid,uid" +
                    ",click,guid,tag) values (@username,@docs,@filename,@ext,@length,@contenttype,@size,0,@treeid,@uid,0,@guid," +
                      "'' "
                    + ");  select SCOPE_IDENTITY() "
                    ;
                SqlParameter parImageContent = new SqlParameter("@docs", SqlDbType.Image);
                parImageContent.Value = fileData;
                myCommand.Parameters.Add(parImageContent);
                myCommand.Parameters.AddWithValue("@username", uname);
                myCommand.Parameters.AddWithValue("@filename", filename);
                myCommand.Parameters.AddWithValue("@ext", ext);
                myCommand.Parameters.AddWithValue("@length", length);
                myCommand.Parameters.AddWithValue("@contentType", contentType);

                try
                {
                    float f1 = float.Parse(size);
                }
                catch
                {
                    size = "1";
                }
                myCommand.Parameters.AddWithValue("@size", size);
                myCommand.Parameters.AddWithValue("@uid", uid);
                myCommand.Parameters.AddWithValue("@guid", guid);
                myCommand.Parameters.AddWithValue("@treeid", treeid);

                myConnection.Open();
                object id;
                try
                {
                    // Returns SCOPE_IDENTITY(), the new row's id, which is echoed in the reply.
                    id = myCommand.ExecuteScalar();
                }
                finally
                {
                    myConnection.Close();
                }

                // The reply is written with single quotes that are then swapped for double quotes,
                // which is why ' was stripped from filename.
                string r1 = "{ 'errorcode':'0','errtext':'','filename':'" + filename + "','size':'" + size + 
                    " KB','date':'" + updatetime +	"','id':'" + id+"', 'guid':'"+guid+"', 'treeid':'" + treeid.ToString() +
                    "','username':'" + uname + "' }";


                HttpContext.Current.Response.Write(r1.Replace("'", "\""));
            }
            catch (Exception ex)
            {
                // Error code 15, carrying the exception message.
                string r2 = "{ 'errorcode':'15','errtext':'上传失败," + ex.Message + "'}";
                HttpContext.Current.Response.Write(r2.Replace("'", "\""));
            }
         
        }
 



        /// <summary>
        /// The first call in a session builds a table of every non-deleted folder whose dotted path
        /// starts with the base folder's. Each path is replaced by that folder's display path
        /// relative to the base. Later calls return the session copy whatever treeid is passed.
        /// </summary>
        public DataTable FolderTable(int treeid)
        {
            string curr = getPath(treeid);

            DataTable dt = HttpContext.Current.Session["upload"] as DataTable;
            if (dt == null)
            {
                string sql = " select  path from edoc_folder where id=" + treeid;
                string path1 = (DBHelper.Instance.ExeScalar(sql)).ToString();
                // The path column is a dot-separated chain of ids, so the prefix match selects the
                // base folder and all its descendants.
                sql = " select id, path from edoc_folder where isdelete=0 and path like '" + path1 + "%' ";

                DataSet ds = DBHelper.Instance.ExeDataSet(sql);

                ArrayList ary = new ArrayList();
                SqlConnection con2 = new SqlConnection(Helper.GetCon());
                SqlCommand cmd2 = new SqlCommand();
                cmd2.Connection = con2;
                con2.Open();
               string  path2 = "";
                try
                {
                foreach (DataRow dr in ds.Tables[0].Rows)
                {
                    // Turns an id chain into a display path: a path such as .3.7. becomes "id in
                    // (-1,3,7,-2)". Names are appended in order of len(path), so ancestors come
                    // first, giving something like "/Root/Sub/".
                    sql = @" 
             declare @result nvarchar(500)
             set @result='/'
             select @result=@result+foldername+'/' from edoc_folder where id in (-1" + dr["path"].ToString().Replace(".", ",") + @"-2) order by len(path)  select @result";

                    cmd2.CommandText = sql;
                    path2 = cmd2.ExecuteScalar()?.ToString() ?? "";
                    // Ensures every display path ends in '/', so stripping curr works uniformly.
                    if (!path2.EndsWith("/"))
                    {
                        path2 = path2 + "/";
                    }
                    ary.Add(path2);

                }
                }
                finally
                {
                con2.Close();
                }

                dt = ds.Tables[0];
                int count = ary.Count;
                for (int i = 0; i < count; i++)
                {
                    // Rows and ary share the same order, so index i pairs each row with its
                    // display path. Removing curr leaves the relative part, which is "" for the
                    // base folder itself.
                    dt.Rows[i]["path"] = ary[i].ToString().Replace(curr, "");
                }
                HttpContext.Current.Session["upload"] = dt;
            }
            return dt;


        }


        /// <summary>
        /// Builds the base folder's display path the same way FolderTable builds each path. It
        /// caches the path under "curr" without its trailing '/' and returns it with one '/' added,
        /// such as "/Root/B/". Once cached, later calls return it regardless of treeid.
        /// </summary>
        public string getPath(int treeid)
        {
            string Curr = HttpContext.Current.Session["curr"] as string;
            if (Curr == null)
            {


                string sql = @" select path from edoc_folder where id=" + treeid;

                string cid = DBHelper.Instance.ExeScalar(sql).ToString();

                sql = @" 
                     declare @result nvarchar(500)
                     set @result='/'
                     select @result=@result+foldername+'/' from edoc_folder where  id in (-1" + cid.Replace (".", ",") + @"-2) order by len(path)  select @result";
                string path = DBHelper.Instance.ExeScalar(sql).ToString();
                if (path.EndsWith("/"))
                {
                    path = path.Substring(0, path.Length - 1);
                }
                HttpContext.Current.Session["curr"] = Curr= path;

            }
            return Curr + "/";
        }
       


    }
}
