/*
 * Lists the contents of a stored rar or zip document. Without a path parameter, the document is
 * checked by id and guid and its bytes are written once to ../temp/{id}-{guid}.{ext}. The
 * extractor configured as Rar_Path then unpacks it into ../temp/{id}-{guid}, and that folder is
 * listed. With a path parameter, which the folder links from GetUrl carry, the given folder is
 * listed after a check that it lies under temp. BindGv fills the grid with ScanInfo items, folders
 * first, and file links lead to GetFile.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.HtmlControls;
using System.Web.UI.WebControls;
using System.IO;
using iTextSharp.text.pdf;
using iTextSharp.text;
using System.Collections;
using System.Diagnostics;
using System.Data.SqlClient;

namespace edoc.edoc
{
    public class PreviewRar : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected GridView gvFolderItems;

        private static readonly char[] _slashArray = new char[] { '/' };
        protected void Page_Load(object sender, EventArgs e)
        {
            string path = "";
            if (Request.QueryString["path"] == null)
            {
                //解压文件
                string id = Request.QueryString["id"];
                string guid = Request.QueryString["guid"] ?? "";
                // The guid from the query must match the stored one, ignoring case, before
                // anything is read or written.
                if (!guid.Equals(DBHelper.Instance.ExeScalar(" select guid from edoc_docs where id=" + int.Parse(id)) + "", StringComparison.OrdinalIgnoreCase))
                {
                    Response.Redirect("../deny.aspx");
                    return;
                }

                string sql = " select ext from edoc_docs where id=" + int.Parse(id) + "";

                // The stored extension is lower-cased, trimmed and stripped of dots, so ".ZIP "
                // becomes "zip".
                string extension = DBHelper.Instance.ExeScalar(sql).ToString().ToLower().Trim();

                extension = extension.Replace(".", "");
                // A guid longer than 50 characters is cut to its first 49 before it is used in
                // file names.
                if (guid.Length > 50) guid = guid.Substring(0, 49);

                string savetemppath = "../temp/" + id + "-" + guid + "." + extension;
                string fullservertemppath = Server.MapPath(savetemppath);

                string savepath = "../temp/" + id + "-" + guid;



                path = Server.MapPath(savepath);
                //如果服务器文件不存在
                if (!File.Exists(fullservertemppath))
                {
                    Byte[] docs;
                    using (SqlDataReader rd = DBHelper.Instance.ExeDataReader(" select contenttype, length, docs from edoc_docs where id=" + int.Parse(id) + ""))
                    {
                    rd.Read();
                    docs = (Byte[])rd["docs"];
                    rd.Close();
                    }
                    FileStream fs = new FileStream(fullservertemppath, FileMode.OpenOrCreate, FileAccess.Write);
                    long dataLength = docs.Length;
                    for (long i = 0; i < dataLength; i++)
                    {
                        fs.WriteByte(docs[i]);
                    }
                    fs.Close();
                }
                //解压
                if (extension == "rar" || extension == "zip")
                {

                    // Extraction runs only when the target folder does not exist yet, so an
                    // existing folder is listed as it is.
                    if (!Directory.Exists(path))
                    {
                        Directory.CreateDirectory(path);

                        try
                        {

                            string win_path = Helper.GetWebconfig("Rar_Path");
                            // Both paths are quoted for the extractor's x command, giving for
                            // example x "…\temp\5-ab.zip" "…\temp\5-ab".
                            string args = string.Format(@" x {0} {1} ", "\"" + fullservertemppath + "\"", "\"" + path + "\"");


                            ProcessStartInfo info = new ProcessStartInfo();
                            info.FileName = win_path;//ProcessStartInfo用于设置要启动的进程的一组值，最重要的属性是要启动的文件的名称
                            info.Arguments = args;//运行WinRAR压缩文件的命令
                            info.WindowStyle = ProcessWindowStyle.Hidden;

                            Process p = new Process();//创建一个新的进程实例
                            p.StartInfo = info;//指定任何需要传递给进程的启动参数
                            p.Start();
                            // Waits for the extractor to exit so the folder is complete before it
                            // is listed.
                            p.WaitForExit();
                            p.Close();
                        }
                        catch
                        {
                            try
                            {
                                // If starting the extractor throws, the folder is removed so that
                                // a later request tries again. A non-recursive Directory.Delete
                                // only succeeds on an empty folder; any failure is ignored.
                                Directory.Delete(path);
                            }
                            catch
                            {
                            }
                        }

                    }

                }

            }

            //绑定数据
            if (Request.QueryString["path"] == null)
            {
                GetFolder(path);
            }
            else
            {
                string requested = Request.QueryString["path"];
                // Folder links carry full server paths, so each one must resolve under the temp
                // folder before it is listed.
                if (!IsInTempFolder(requested))
                {
                    Response.StatusCode = 404;
                    Response.End();
                    return;
                }
                GetFolder(requested); 
            }
        }

        private bool IsInTempFolder(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return false;
            string tempRoot = Path.GetFullPath(Server.MapPath("../temp/")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase);
        }

        //生成文件下载链接
        public string GetUrl(string types, string FullName, string Name)
        {
            //判断数据类型：文件夹
            if (types == "folder")
            {
                // Folders link back to this page with the URL-encoded full path; files link to
                // GetFile.aspx in the same way.
                string url = @"Previewrar.aspx?path=" + Server.UrlEncode(FullName);
                return " <a href=" + url + "  ><img src=images/folder.gif> " + Name + " </a>";
            }
            else
            {
                string url = @"GetFile.aspx?path=" + Server.UrlEncode(FullName);
                return " <a href=" + url + "   >" + Name + " </a>";
            }
        }

        //绑定数据
        public void GetFolder(string folder)
        {


            // GetFolder only forwards to BindGv.
            BindGv(folder);


        }


        //绑定文件及文件夹数据
        public void BindGv(string pPath)
        {
            //定义要绑定的数据集合对象
            ArrayList aList = new ArrayList();

            //获取文件及文件夹数据
            System.IO.FileSystemInfo[] fsInfos = new DirectoryInfo(pPath).GetFileSystemInfos();

            //循环处理数据，并将相关数据存入数据集合中
            foreach (FileSystemInfo fInfo in fsInfos)
            {
                // Each entry becomes a ScanInfo whose Types is "folder" for a directory and empty
                // for a file.
                ScanInfo sInfo = new ScanInfo();

                //数据类型
                if (fInfo is System.IO.DirectoryInfo)
                {
                    sInfo.Types = "folder";
                    sInfo.Name = fInfo.Name;
                    sInfo.FullName = fInfo.FullName;
                }
                else
                {
                    sInfo.Types = "";
                    sInfo.Name = fInfo.Name;
                    sInfo.FullName = fInfo.FullName;
                }
                aList.Add(sInfo);
            }

            // Sorts with ScanInfo.CompareTo, which puts folders before files. ArrayList.Sort is
            // not stable, so the order within each group is not guaranteed.
            aList.Sort();

            gvFolderItems.DataSource = aList;
            gvFolderItems.DataBind();
        }

        protected void GvFolderItems_RowDataBound(Object sender, GridViewRowEventArgs args)
        {



        }

    }
    /// <summary>
    /// Grid row item whose ordering compares only the lengths of Types.
    /// </summary>
    public class ScanInfo : IComparable
    {
        public string Types;
        public string Name;
        public string FullName;
        public int CompareTo(Object obj)
        {
            ScanInfo scaninfo = obj as ScanInfo;
            // A shorter Types sorts later. "" (a file) against "folder" returns 1, so files follow
            // folders, and equal lengths return 0.
            if (this.Types.Length < scaninfo.Types.Length)
            {
                return 1;
            }
            else if (this.Types.Length == scaninfo.Types.Length)
            {
                return 0;
            }


            return -1;
        }



    }
}
