/*
 * Exports documents stored in the database to disk under ~/temp/root, recreating the folder tree
 * below the folder given by the treeid query value. The click handler builds a TreeView that is
 * never rendered. Its nodes exist so each node's ValuePath (folder names joined by '/') can serve
 * as the relative directory. Recursion walks child folders downward from the given id. In each
 * folder it reads the documents that are neither deleted nor big files, one at a time, and writes
 * their bytes to a file.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using EDoc.BLL;
using System.Data.SqlClient;
using System.IO;

namespace edoc.Admin
{
    /// <summary>
    /// 把路径下的文件生成进去
    /// </summary>
    public class Folder_Gen : System.Web.UI.Page
    {
        protected Label lbl_folder;
        protected Button gen_folder;

        public string treeid = "0";
        protected void Page_Load(object sender, EventArgs e)
        {
            // treeid is read on every request, including postbacks, because gen_folder_Click
            // parses it again; a missing value makes int.Parse throw there.
            treeid = Request.QueryString["treeid"];
            if(!Page.IsPostBack)
            {
                if(treeid=="0")
                {
                    // Id 0 stands for the top level, which has no edoc_folder row.
                    lbl_folder.Text = "root";
                }
                else
                {
                    lbl_folder.Text = (DBHelper.Instance.ExeScalar("select foldername from edoc_folder where id=" + int.Parse(treeid)))?.ToString() ?? "";
                }
                
            }
        }

        protected void gen_folder_Click(object sender, EventArgs e)
        {
            TreeView tv = new TreeView();
            InitTree(tv);
            Helper.Result(this, "操作成功");
        }

        // 从数据库中获取子节点,指明每个子节点的ToolTip(Value)值
        public void InitTree(TreeView TreeView1)
        {
            DataTable dt = TreeHelper.BuildTree();

            // Recursion starts from the chosen folder id, so directories are made for its
            // subfolders and deeper, not for the folder itself.
            CreateTreeViewRecursive(TreeView1, dt, int.Parse(treeid), "/");
            
        }

        public void CreateTreeViewRecursive(TreeView tv, DataTable dataSource, int tooltip, string valueText)
        {
            // 查找父节点
            CreateTreeViewRecursive(tv.Nodes, dataSource, tooltip, valueText);
        }
        /// <summary>
        /// 递归方法
        /// </summary>
        /// <param name="nodes">节点集合</param>
        /// <param name="dataSource">数据源</param>
        /// <param name="tooltip">父节点的ToolTip值</param>
        /// <param name="valueText">数据绑定可配置项</param>
        private void CreateTreeViewRecursive(TreeNodeCollection nodes, DataTable dataSource, int tooltip, string valueText)
        {
            // DataTable.Select with parentid={id} returns only the direct children; deeper levels
            // come from the recursive call.
            string filter = string.Format("parentid={0}", tooltip);

            DataRow[] drs = dataSource.Select(filter);
            foreach (DataRow dr in drs)
            {
                TreeNode tn = new TreeNode();
                tn.Text = dr["foldername"].ToString();
                // Value holds the folder name, so nested folders A, B and C give a ValuePath of
                // 'A/B/C', which becomes the directory under ~/temp/root.
                tn.Value = dr["foldername"].ToString();
                tn.ToolTip = dr["id"].ToString();


                // The node is added before ValuePath is read, because that path is built from the
                // node's parents in the tree.
                nodes.Add(tn);

                string path = "~/temp/root/" + tn.ValuePath;
                if (!Directory.Exists(Server.MapPath(path)))
                {
                    Directory.CreateDirectory(Server.MapPath(path));
                }


                // Only ids are fetched here; each document's bytes are read separately below, one
                // document at a time.
                DataSet ds = DBHelper.Instance.ExeDataSet("select    id  from edoc_docs  where isdelete=0 and isbigfile=0 and treeid=" + dr["id"]?.ToString());

                SqlConnection myConnection;
                SqlCommand myCommand;
                myConnection = new SqlConnection(Helper.GetCon());
                myCommand = new SqlCommand();
                myCommand.Connection = myConnection;
                // One connection serves all documents of this folder and is closed in finally even
                // if a read or file write throws.
                myConnection.Open();
                try
                {
                foreach (DataRow r in ds.Tables[0].Rows)
                {
                    myCommand.CommandText = "select docs,length,filename from edoc_docs where id=" + r["id"]?.ToString();


                    int filelen;
                    byte[] filebyte;
                    string filename;
                    using (SqlDataReader read = myCommand.ExecuteReader())
                    {
                    // Each id came from the query above, so one row is expected and only that row
                    // is read.
                    read.Read();
                    filelen = int.Parse(read["length"].ToString());
                    filebyte = (byte[])read["docs"];
                    filename = read["filename"].ToString();
                    read.Close();
                    }

                    // If a file of that name already exists, a new GUID is put in front of the
                    // name, e.g. report.pdf becomes <guid>report.pdf, so the earlier file is kept.
                    string newfilepath = path + "//" + filename;

                    if (File.Exists(Server.MapPath(newfilepath)))
                    {
                        newfilepath = path + "//" + Guid.NewGuid().ToString() + filename;
                    }

                    using (FileStream f = new FileStream(Server.MapPath(newfilepath), FileMode.OpenOrCreate, FileAccess.Write))
                    {
                    long filesize = filebyte.Length;
                    for (long i = 0; i < filesize; i++)
                    {
                        f.WriteByte(filebyte[i]);
                    }
                    f.Close();
                    }
                }
                }
                finally
                {
                myConnection.Close();
                }
                    
                // The recursive call comes after this folder's files are written, so a parent's
                // directory and files exist before those of its subfolders.
                CreateTreeViewRecursive(tn.ChildNodes, dataSource, int.Parse(tn.ToolTip), valueText);


                
            }
        }
    }
}
