/*
 * Renders the whole folder tree for administrators, each folder name followed by the number of
 * non-deleted documents in it and all its subfolders. The count relies on the dotted path column:
 * every folder whose path starts with this folder's path is the folder itself or a descendant.
 * Counts are written into the in-memory DataTable first. Then the recursive builder turns the rows
 * into TreeView nodes, starting from parentid 0.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data;
using System.Data.SqlClient;

namespace edoc.Admin
{
    public class Folder_Mgr : System.Web.UI.Page
    {
        protected TreeView TreeView1;

        protected void Page_Load(object sender, EventArgs e)
        {
            string sql = " select * from edoc_folder   order by orderid,path ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            DataTable dt = ds.Tables[0];

            SqlConnection myConnection;
            SqlCommand myCommand;
            myConnection = new SqlConnection(Helper.GetCon());
            myCommand = new SqlCommand();
            myCommand.Connection = myConnection;
            myConnection.Open();
            // A five-minute timeout, since one COUNT with a subquery runs for every folder on the
            // same command.
            myCommand.CommandTimeout = 300;
            try
            {
            foreach (DataRow row in dt.Rows)
            {
               
                // Prefix match on path: a folder with path '.3.8.' matches itself and '.3.8.12.'
                // but not '.3.80.', because the trailing dot closes each id.
                myCommand.CommandText = " select COUNT(*) from edoc_docs where isdelete=0 and treeid in (select id from edoc_folder where path like '" + row["path"]?.ToString() + "%')";
                string c = myCommand.ExecuteScalar()?.ToString() ?? "";
               

                // E.g. 'Contracts' with 5 documents is shown as 'Contracts(5)'.
                row["foldername"] = row["foldername"]?.ToString() + "(" + c + ")";
            }
            }
            finally
            {
            myConnection.Close();
            }
            CreateTreeViewRecursive(TreeView1, dt, 0, "folder_op.aspx", 1);
        }
        public static void CreateTreeViewRecursive(TreeView tv, DataTable dataSource,int parentid, string url,int level)
        {
            // 查找父节点
            CreateTreeViewRecursive(tv.Nodes, dataSource, parentid, "folder_op.aspx",level);
        }
        /// <summary>
        /// 递归方法
        /// </summary>
        /// <param name="nodes">节点集合</param>
        /// <param name="dataSource">数据源</param>
        /// <param name="parentid">父节点的ID</param>
        /// <param name="url">链接地址</param>
        /// <param name="level">层级</param>
        private static void CreateTreeViewRecursive(TreeNodeCollection nodes, DataTable dataSource, int parentid, string url, int level)
        {
            level++;
            string filter = string.Format("parentid={0}", parentid);

            DataRow[] drs = dataSource.Select(filter);

            string isdelete = "";
            foreach (DataRow dr in drs)
            {
                isdelete = "";
                // Deleted folders stay in the tree, marked with a red span in the node text, and
                // their children are still built.
                if (dr["isdelete"].ToString() == "1")
                {
                    isdelete = "<span class=red>（已删除）</span>";
                }
                TreeNode tn = new TreeNode();

                tn.Text =  dr["foldername"].ToString() + isdelete;

                tn.Value = dr["id"].ToString();
                // The link is '###' followed by the folder id, e.g. '###12', rather than a page
                // address.
                tn.NavigateUrl = "###" + dr["id"]?.ToString();

                nodes.Add(tn);

                // 递归调用

               
              
                    CreateTreeViewRecursive(tn.ChildNodes, dataSource, int.Parse(tn.Value), url,level);
               
            }
        }

      
    }
}
