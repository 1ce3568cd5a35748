/*
 * Returns, as JSON, the child folders of the folder given by id, for a client-side tree. One query
 * lists the live children ordered by orderid; for non-admins it is limited to folders they may
 * see. A second pass opens one connection and builds each child's full name path from its dotted
 * path. The two passes are joined by position, so the list of names and the rows must stay in the
 * same order.
 */
using System;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Web.Security;
using System.Data;
using System.Collections;
using Newtonsoft.Json;//引用JSON类
namespace edoc.edoc
{
    public class ajax_getfolder : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            string id = Request["id"];
            // A missing id means the top level, parent 0; a non-numeric id makes int.Parse below
            // throw.
            if (string.IsNullOrEmpty(id))
            {
                id = "0";
            }

            //获取用户id 用户roleid
            int uid = UserHelper.GetUserId;
            string username = UserHelper.GetLoginName;


            string sql = @"
declare @uid int
declare @username nvarchar(100)
set @uid=" + uid.ToString() + @"
set @username='" + (username ?? "").Replace("'", "''") + @"'

select  id, 
foldername as name,  
path, 
dbo.GetChildCount(id) as isParent,  
parentid as pid    
FROM  [edoc_folder] where isdelete=0 and parentid=" + int.Parse(id).ToString() + @"   ";

            //非管理员加入权限
            if (Role2.IsAdmin == false)
            {
                sql = sql + "  and id in " + RightHelper.GetMyRightTree();//只限制文件夹的可见性权限
            }

            sql += " order by orderid asc ";
            DataSet ds = DBHelper.Instance.ExeDataSet(sql);
            string sql1 = "";//获取类别全称

            ArrayList list = new ArrayList();
            string p = "";

            #region 获取类别全称
            SqlConnection conn = new SqlConnection(Helper.GetCon());
            SqlCommand comm = new SqlCommand();
            comm.Connection = conn;
            conn.Open();

            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // The dotted path becomes an id list: ".3.7." turns into "-1,3,7, -1", where -1
                // pads both ends so the leading and trailing commas stay valid. Ordering by path
                // length joins the ancestors from the top down, giving "/A/B/".
                sql1 = @" 
             declare @result nvarchar(500)
             set @result='/'
             select @result=@result+foldername+'/' from edoc_folder where  id in (-1" + dr["path"].ToString().Replace(".", ",") + @" -1 ) order by len(path)  select @result";
                comm.CommandText = sql1;
                string co = comm.ExecuteScalar()?.ToString() ?? "";
                // The trailing slash is dropped, so "/A/B/" becomes "/A/B".
                if (co.EndsWith("/"))
                {
                    co = co.Substring(0, co.Length - 1);
                }
                list.Add(co);
            }

            conn.Close();
            #endregion
            ArrayList mylist1 = new ArrayList();
            int i = 0;
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                // i indexes the name list built in the same row order. url carries that name after
                // "#", and isParent is false only when the child count is 0.
                var v = new
                {
                    id = dr["id"],
                    pId = dr["pid"],
                    name = dr["name"],
                    isParent = dr["isparent"].ToString() == "0" ? false : true,
                    vpath = dr["path"],
                    url = "#" + list[i]?.ToString(),
                    target = "_self"
                };
                i++;

                mylist1.Add(v);
            }

            string result = JsonConvert.SerializeObject(mylist1);//将集合转为JSON



            Response.Write(result);
        }
    }
}
