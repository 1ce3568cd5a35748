/*
 * Handles uploads into a document folder, either as one whole file or as chunks that a later merge
 * request joins. Chunk requests (types=upload) write each piece as a numbered file in a guid-named
 * folder under this year's bigfile directory. A merge request (types=merge) checks the extension
 * against allow_ext.xml and write rights on treeid, concatenates the pieces in index order into
 * one new file, and records it in edoc_docs as a big file with its web path. Requests without
 * chunk go to SaveFile, which applies the same checks and record to a single posted file.
 * ChunkFolder keeps every chunk folder inside the year directory.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

using DNHelper;

using System.IO;
using System.Data;
using System.Data.SqlClient;

namespace Gallery.Gallery
{
    public class _uploadVideo : System.Web.UI.Page
    {

        protected void Page_Load(object sender, EventArgs e)
        {
            // Any chunk value, even an empty one, selects the chunked branch, so merge requests
            // must also send chunk to get here.
            bool chunk = Request["chunk"] == null ? false : true;
            if (chunk)
            {
                //分片上传 
                if (Request["types"] == "upload")
                {
                    // A piece is accepted only when chunk arrives as a form field, not just in the
                    // query string.
                    if (Request.Form.AllKeys.Any(m => m == "chunk"))
                    {
//                        chunk参数: 当前块的次序（第几个块），从0开始计数，如0,1,2，3...
//chunks参数: 分块的总大小，如果是2，则文件一共被分成0和1两块
//根据以上url参数，我们在后台就可以处理：当每次接受到一小片时，保存到服务器为一个文件，
// 全部分块上传完毕后，合并文件。  
                        int y = DateTime.Now.Year;
                        int chunkIndex = Convert.ToInt32(Request["chunk"]);
                        int chunks = Convert.ToInt32(Request["chunks"]);
                        // Yields the guid subfolder path ending in a separator, or null when the
                        // guid is missing or would resolve outside the year directory.
                        string curr = ChunkFolder(Server.MapPath("../uploads/bigfile/" + y.ToString() + "/"), Request["guid"]);
                        if (curr == null)
                        {
                            HttpContext.Current.Response.Write("{\"chunked\" :\"true\",\"hasError\" :\"true\" }");
                            return;
                        }
                        // Pieces are named by their index alone, for example "0", "1" and "2",
                        // which the merge step sorts.
                        string toSaveFileName = curr + chunkIndex.ToString(); 
                        // For a path ending in a separator, GetDirectoryName returns the folder
                        // itself, so the first chunk creates the guid folder along with any
                        // missing parents.
                        if (!System.IO.Directory.Exists(System.IO.Path.GetDirectoryName(curr)))
                        {
                            System.IO.Directory.CreateDirectory(curr);
                        } 
                       // FileMode.Create overwrites, so a resent chunk replaces its earlier copy.
                       System.IO.FileStream fs = new System.IO.FileStream(toSaveFileName, System.IO.FileMode.Create,
                        System.IO.FileAccess.Write);
                    System.IO.BinaryWriter bw = new System.IO.BinaryWriter(fs);
                    System.Web.HttpPostedFile filedata = Request.Files[0];
                    System.IO.Stream stream = filedata.InputStream;
                    System.IO.BinaryReader br = new System.IO.BinaryReader(stream);
                    try
                    {
                    // The whole posted piece is read into memory in one call.
                    bw.Write(br.ReadBytes((Int32)stream.Length));
                    }
                    finally
                    {
                    br.Close();
                    stream.Close();
                    bw.Close();
                    fs.Close();

                    br.Dispose();
                    stream.Dispose();
                    bw.Dispose();
                    fs.Dispose();
                    }
                        string ext = System.IO.Path.GetExtension(filedata.FileName);
                        // A posted name without an extension is reported back as .mp4.
                        if (ext == "") ext = ".mp4";

                        // JSON reply telling the client the piece was stored and which extension
                        // was seen.
                        string r = "{\"chunked\" :\"true\",\"hasError\" :\"false\",\"f_ext\" :\"" +ext+ "\" }";
                        HttpContext.Current.Response.Write(r);

                    }
                }



                

                if (Request["types"] == "merge")
                {

                    //合并文件块 
                    try
                    {
                        int y = DateTime.Now.Year;
                        string id = Request["guid"];
                        string webpath = "../uploads/bigfile/" + y.ToString() + "/";//相对路径
                        string curr = "";
                        if (!System.IO.Directory.Exists(Server.MapPath(webpath)))
                        {
                            // Makes sure the year directory exists before the merged file is
                            // created in it.
                            System.IO.Directory.CreateDirectory(Server.MapPath(webpath));
                        }
                        curr = Server.MapPath(webpath);
                        string attachPath = "";
                        //文件块列表 
                        string filePath = ChunkFolder(curr, id);
                        // A guid that ChunkFolder rejects gets "0" and nothing else happens.
                        if (filePath == null)
                        {
                            HttpContext.Current.Response.Write("0");
                            return;
                        }
                        // Request lookups ignore key case, so fileName here and filename below
                        // read the same value.
                        string fileExtendName = System.IO.Path.GetExtension(Request["fileName"]);
                        string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
                        // The extension only has to occur somewhere in the configured text. On
                        // rejection or without write rights on treeid, the chunks are deleted
                        // before "0" is returned; a missing or non-numeric treeid throws into the
                        // outer catch.
                        if (!allow_ext.Contains(fileExtendName.ToLower()) || !new PageSecurity(int.Parse(Request["treeid"])).MayWriteTree)
                        {
                            System.IO.Directory.Delete(filePath, true);
                            HttpContext.Current.Response.Write("0");
                            return;
                        }
                        string[] files = System.IO.Directory.GetFiles(filePath);
                        // The stored name is a new 32-hex-digit guid plus the extension, so merged
                        // files never clash with each other or with the numbered chunks.
                        string tmpGuid = System.Guid.NewGuid().ToString("N") + fileExtendName;
                        attachPath = webpath + tmpGuid;
                        string targetPath = Path.Combine(curr, tmpGuid);

                        #region 合并文件

                        //通过FileStream来合并文件 
                        FileStream fs = new FileStream(targetPath, FileMode.Create);

                        // All chunk paths share the same folder prefix, so a longer path means a
                        // larger index. Sorting by length and then by text gives numeric order:
                        // ...\8, ...\9, ...\10 rather than ...\10, ...\8.
                        foreach (string file in files.OrderBy(x => x.Length).ThenBy(x => x))
                        {
                            byte[] bytes = System.IO.File.ReadAllBytes(file);
                            fs.Write(bytes, 0, bytes.Length);
                            // Each chunk is deleted once appended, which leaves the folder empty
                            // for the non-recursive delete below.
                            System.IO.File.Delete(file);//删除分块 
                        }
                        fs.Flush();
                        fs.Close();
                        System.IO.Directory.Delete(filePath);//删除文件夹 

                        #endregion

                        #region 把文件块信息保存进附件 

                         int uid = UserHelper.GetUserId;
                        string username = UserHelper.GetUserName;
                         string filename = Server.UrlDecode(Request["filename"]);
                        string length = Request["length"];
                        // length is the byte count the client reports: 2560 gives "2.5", and 0
                        // formats as "" under "#.#".
                        string size = (long.Parse(length) / 1024.0).ToString("#.#");

                        string contentType = Request["mineType"];
                        string conn = Helper.GetCon();
                        SqlConnection myConnection = new SqlConnection(conn);
                        SqlCommand myCommand = new SqlCommand();
                        myCommand.Connection = myConnection;
                        // A big-file row: docs is null, isbigfile is 1, bigfilepath holds the
                        // merged file's web-relative path, and the database generates guid.
                        myCommand.CommandText = " insert into edoc_docs" +
        "        (username,docs,filename,ext,length,contentType,size,isdelete,treeid,uid,click,guid,tag,isbigfile,bigfilepath)" +
        "values (@username,null,@filename,@ext,@length,@contenttype,@size,0,@treeid,@uid,0,NEWID(),'',1,@bigfilepath);  select SCOPE_IDENTITY() "
                        ;
                        myCommand.Parameters.AddWithValue("@username", username);
                        myCommand.Parameters.AddWithValue("@filename", filename);
                        myCommand.Parameters.AddWithValue("@ext", fileExtendName);
                        myCommand.Parameters.AddWithValue("@length", length);
                        myCommand.Parameters.AddWithValue("@contentType", contentType);

                        // The parse only tests the text. A size that formats to "", such as 0
                        // bytes or 40 bytes (0.04 KB), becomes "1".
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
                        myCommand.Parameters.AddWithValue("@treeid", Request["treeid"]);
                        myCommand.Parameters.AddWithValue("@bigfilepath", attachPath);

                        myConnection.Open();
                        try
                        {
                        myCommand.ExecuteScalar();
                        }
                        finally
                        {
                        myConnection.Close();
                        }
                        #endregion
                        // "1" on success. Any exception in the merge branch, including a bad
                        // treeid or length, answers "0" instead.
                        HttpContext.Current.Response.Write("1");    
                    }
                    catch (Exception)
                    {
                        HttpContext.Current.Response.Write("0");                
                    }
                
                
                }
            


            }
            else
            {
                SaveFile(Request.Files[0]);
            }


        }

        /// <summary>
        /// Normalises both paths with GetFullPath so ".." segments are resolved, then accepts only
        /// a path strictly below baseDir, comparing without case. For example, "abc" gives root +
        /// "abc\" and "..\x" returns null. A null guid resolves to baseDir itself and fails the
        /// length test.
        /// </summary>
        private static string ChunkFolder(string baseDir, string guid)
        {
            string root = Path.GetFullPath(baseDir).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            string dir = Path.GetFullPath(Path.Combine(root, guid ?? "")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            if (dir.Length <= root.Length || !dir.StartsWith(root, StringComparison.OrdinalIgnoreCase))
            {
                return null;
            }
            return dir;
        }

        /// <summary>
        /// Handles a single, non-chunked file: it is saved under a new guid name in this year's
        /// bigfile folder and recorded with that same guid. Here the target folder comes from
        /// currenttreeid.
        /// </summary>
        public void SaveFile(HttpPostedFile f)
        {
            int y = DateTime.Now.Year;
          
            string path = "../uploads/bigfile/" + y.ToString() + "/";//相对路径
            if (!System.IO.Directory.Exists(Server.MapPath(path)))
                System.IO.Directory.CreateDirectory(Server.MapPath(path));

            string fileExt = System.IO.Path.GetExtension(f.FileName).ToLower();
            string allow_ext = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();
            // A rejected extension or missing write rights answer "0" before anything is saved.
            if (!allow_ext.Contains(fileExt) || !new PageSecurity(int.Parse(Request["currenttreeid"])).MayWriteTree)
            {
                HttpContext.Current.Response.Write("0");
                return;
            }

            // Removes &, # and ' from the recorded display name; the file on disk is named by the
            // guid instead.
            string filename = System.IO.Path.GetFileName(f.FileName).Replace("&", "").Replace("#", "").Replace("'", "").Trim();
            int length = f.ContentLength;
            // ContentLength 1536 gives "1.5"; sizes that format to "" fall back to "1" below.
            string size = (length / 1024.0).ToString("#.#");

            string contentType = f.ContentType;
            int uid = UserHelper.GetUserId;
            string username = UserHelper.GetUserName;

            //获得文件和数据操作

            string guid = System.Guid.NewGuid().ToString();
          
            // This web-relative path is both mapped to disk for saving and stored in bigfilepath.
            string filepath =  path+guid+ fileExt;

            //web路径换成真实路径

            f.SaveAs(HttpContext.Current.Server.MapPath(filepath));


            string conn = Helper.GetCon();
            SqlConnection myConnection = new SqlConnection(conn);
            SqlCommand myCommand = new SqlCommand();
            myCommand.Connection = myConnection;
            myCommand.CommandText = " insert into edoc_docs" +
"        (username,docs,filename,ext,length,contentType,size,isdelete,treeid,uid,click,guid,tag,isbigfile,bigfilepath)" +
"values (@username,null,@filename,@ext,@length,@contenttype,@size,0,@treeid,@uid,0,@guid,'',1,@bigfilepath);  select SCOPE_IDENTITY() "
                ;
            myCommand.Parameters.AddWithValue("@username", username);
            myCommand.Parameters.AddWithValue("@filename", filename);
            myCommand.Parameters.AddWithValue("@ext", fileExt);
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
            myCommand.Parameters.AddWithValue("@treeid", Request["currenttreeid"]);
            myCommand.Parameters.AddWithValue("@bigfilepath", filepath);

            myConnection.Open();
            try
            {
            myCommand.ExecuteScalar();
            }
            finally
            {
            myConnection.Close();
            }
      
            // "1" once the row is written; unlike the merge branch, exceptions here are not
            // caught.
            HttpContext.Current.Response.Write("1");    
  
            
        }

    }
   

}
