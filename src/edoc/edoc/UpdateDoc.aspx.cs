/*
 * Replaces the stored content of a document with a newly uploaded file. The first load checks
 * write permission on the folder, reads the document's note and guid (the guid is kept in view
 * state) and shows the allowed extensions from app_data/allow_ext.xml. The click handler repeats
 * the permission check and tests the extension. It then optionally copies the current row into
 * docs_logs, overwrites the row through UploadDocs, and deletes the document's temp copy and
 * extracted folder so that later previews are rebuilt. A client script finally reloads the parent
 * page and closes the dialog.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;
using System.Data;
using System.Data.SqlClient;

namespace edoc.edoc
{
    public class UpdateDoc : System.Web.UI.Page
    {
        protected Label lbl_allow;
        protected FileUpload UploadFile;
        protected CheckBox cb_genhis;
        protected TextBox txt_comm;
        protected Button Button1;

        public int id = 0;
        public int treeid = 0;
        
        public int uid = 0;
        public  string username="";

        protected void Page_Load(object sender, EventArgs e)
        {
            // Both ids are parsed on every request, so a missing or non-numeric value throws
            // before anything else runs.
            id = int.Parse(Request.QueryString["id"]);
            treeid = int.Parse(Request.QueryString["treeid"]);
            

            // The allowed-extension text is reloaded into the label on each request, and the click
            // handler checks uploads against it.
            lbl_allow.Text = Helper.ReadConfigValue(Helper.ReadConfigXml("~/app_data/allow_ext.xml"), "allow_ext").ToString();


            uid = UserHelper.GetUserId;
            username = UserHelper.GetUserName;


            if (!this.Page.IsPostBack)
            {
                PageSecurity ps = new PageSecurity(treeid);
                bool isaccess = ps.MayWriteTree;
                if (!isaccess)
                {
                    Button1.Text = "无权更新";
                    Button1.Enabled = false;

                }
                else {

                    #region 判断是否是原创作者

                    string authorUid = "0";
                        // The query is filtered by both id and treeid. A document from another
                        // folder returns no row, which leaves the note empty and stores no guid in
                        // view state.
                        SqlDataReader rd =DBHelper.Instance.ExeDataReader(" select treeid,uid,note,guid from edoc_docs where id=" + id + " and treeid=" + treeid );

                         rd.Read();
                        if(rd.HasRows)
                        {
                        authorUid = rd["uid"].ToString();
                        txt_comm.Text = rd["note"].ToString();
                        // This guid names the temp file and folder that the click handler deletes.
                        this.ViewState["guid"] = rd["guid"].ToString();
                        }
                        rd.Close();

                    #endregion


                }

            }





        }
        protected void Button1_Click(object sender, EventArgs e)
        {
            // Write permission is checked again on the postback itself, not only when the page was
            // first shown.
            if (!new PageSecurity(treeid).MayWriteTree)
            {
                Helper.Result(this, "无权更新");
                return;
            }
           
         
            HttpPostedFile f = UploadFile.PostedFile;
            

                String extension = System.IO.Path.GetExtension(f.FileName);
                // Path.GetExtension keeps the dot, and the lower-cased value is looked for as a
                // substring of the allowed text. With no file chosen the extension is empty, which
                // every string contains, so that case reaches the choose-a-file message below.
                if (!lbl_allow.Text.Contains(extension.ToLower()))
                {
                    Helper.Result(this, "禁止上传" + extension + "类型的文件");
                    return;
                }

                if (f.FileName != "")
                {
                    //判断是否记录历史
                    if (cb_genhis.Checked)
                    {

                        // The history copy must run before UploadDocs overwrites the row. It
                        // copies the current content columns together with the current user name
                        // and time.
                        string sqlall = @" insert into docs_logs(docid,createdate,username,filename,ext,length,contenttype,docs,size,guid,uid,note,isbigfile,bigfilepath) 
                         select id, GETDATE(),@username,filename,ext,length,contenttype,docs,size,guid,uid,note,isbigfile,bigfilepath from edoc_docs where id=" + id;

                        SqlParameter[] parms = new SqlParameter[]
                          {
                              new SqlParameter("@username", username)
                          };
                        DBHelper.Instance.ExeNonquery(sqlall, parms);
                    }
                        // Builds ../temp/{id}-{guid}, the extraction folder PreviewRar uses, and
                        // the same name plus the new file's extension. For example, ../temp/5-ab
                        // with .zip gives ../temp/5-ab.zip.
                        string savetemppath = "../temp/" + id.ToString() + "-" + this.ViewState["guid"];
                        string fulltemppath = savetemppath + extension.ToLower();
                        string fullservertemppath = Server.MapPath(savetemppath);
                        string fullservertemppath2 = Server.MapPath(fulltemppath);

                        UploadDocs(f);

                        try
                        {
                            // Deletion errors are ignored. A file left in place is reused by
                            // PreviewRar, which only reads the blob when the temp copy is missing.
                            if (File.Exists(fullservertemppath2))
                            {
                                File.Delete(fullservertemppath2);
                            }
                        }
                        catch
                        {
                        }
                        try
                        {
                            if (Directory.Exists(fullservertemppath))
                            {
                                // The recursive delete removes the extracted contents along with
                                // the folder.
                                Directory.Delete(fullservertemppath, true);
                            }
                        }
                        catch
                        {
                        }
                        this.Page.RegisterClientScriptBlock("close", "<script> parent.location.reload(); var index = parent.layer.getFrameIndex(window.name);parent.layer.close(index); </script>");
                  
                }
                else
                {
                    Helper.Result(this, "请选择文件");
                }




               


            
        }


        /// <summary>
        /// Reads the whole upload into memory and overwrites the content columns of the edoc_docs
        /// row matching both id and treeid; if no row matches, nothing changes. Size is stored in
        /// kilobytes as a float, so 3072 bytes gives 3.0.
        /// </summary>
        public void UploadDocs(HttpPostedFile f)
        {
            int ContentLength = f.ContentLength;
            string ContentType = f.ContentType;
            string FileName = System.IO.Path.GetFileName(f.FileName);
            String extension = System.IO.Path.GetExtension(f.FileName);

            Byte[] docs = new Byte[ContentLength];
            float size = ContentLength / (float)1024;
            f.InputStream.Read(docs, 0, ContentLength);

            SqlConnection conn = new SqlConnection(Helper.GetCon());
            SqlCommand cmd = new SqlCommand();
            cmd.Connection = conn;

            cmd.CommandText = " update edoc_docs set filename=@filename, docs=@docs, ext=@ext, length=@length,"
                         + "contenttype=@contenttype, size=@size, username=@username, uid=@uid, note=@note, previewdocs=@previewdocs, isbigfile=0 where id=@id and treeid=@treeid ";


            SqlParameter param = new SqlParameter("@username", SqlDbType.NVarChar, 200);
            param.Value = username;
            cmd.Parameters.Add(param);
            SqlParameter param1 = new SqlParameter("@docs", SqlDbType.Image);
            param1.Value = docs;
            cmd.Parameters.Add(param1);
            SqlParameter param2 = new SqlParameter("@filename", SqlDbType.NVarChar, 200);
            param2.Value = FileName.Replace("&", "＆");
            cmd.Parameters.Add(param2);
            SqlParameter param3 = new SqlParameter("@ext", SqlDbType.NVarChar, 200);
            // The extension is stored with its dot, for example ".pdf"; rename.aspx appends this
            // column to a new base name.
            param3.Value = extension;
            cmd.Parameters.Add(param3);
            SqlParameter param4 = new SqlParameter("@length", SqlDbType.Int);
            param4.Value = ContentLength;
            cmd.Parameters.Add(param4);
            SqlParameter param5 = new SqlParameter("@contentType", SqlDbType.NVarChar, 200);
            param5.Value = ContentType;
            cmd.Parameters.Add(param5);
            // @previewdocs is DBNull in both branches, so every update clears the stored preview.
            SqlParameter param7 = new SqlParameter("@previewdocs", SqlDbType.Binary);
            if (extension == "jpg" || extension == "jpeg" || extension == "png" || extension == "gif")
            {
                param7.Value = DBNull.Value;
            }
            else
            {
                param7.Value = DBNull.Value;
            }
            cmd.Parameters.Add(param7);

            SqlParameter param3_2 = new SqlParameter("@note", SqlDbType.NVarChar, 500);
            param3_2.Value = txt_comm.Text;
            cmd.Parameters.Add(param3_2);
            SqlParameter param3_3 = new SqlParameter("@size", SqlDbType.Float);
            param3_3.Value = size;
            cmd.Parameters.Add(param3_3);

            // uid and the username parameter become the current user, so the row records who
            // uploaded the latest content.
            cmd.Parameters.AddWithValue("@uid", uid);
            cmd.Parameters.AddWithValue("@treeid", treeid);
            cmd.Parameters.AddWithValue("@id", id);

            conn.Open();
            // The connection is closed even when the update throws.
            try
            {
            cmd.ExecuteNonQuery();
            }
            finally
            {
            conn.Close();
            }
        }
    }
}
