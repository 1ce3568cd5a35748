/*
 * Works out which folder tree ids the current user may see and caches them per session as a
 * parenthesised list. GetMyRightTree fills the cache on first use and returns the cached text
 * afterwards. ClearMyRightTree drops that entry so the next call reads the database again.
 */
using System;
using System.Linq;
using System.Web;
using System.Data;
using System.Data.SqlClient;
using DNHelper;


public class RightHelper
{
    //清除当前用户的权限列表缓存
    public static void ClearMyRightTree()
    {
        int uid = UserHelper.GetUserId;
        // Same key that GetMyRightTree uses, so clearing it forces that method to requery.
        string sid = "Right_" + uid.ToString();
        HttpContext.Current.Session[sid] = null;
     
    }

    public  static string GetMyRightTree()
    {
        int uid = UserHelper.GetUserId;
        string sid = "Right_" + uid.ToString();

        string ids = HttpContext.Current.Session[sid] as string;

        // Null means nothing is cached yet. A cached string is returned unchanged, even if rights
        // change, until ClearMyRightTree runs.
        if (ids == null)
        {
            // Union of ids granted to the login name directly, to any role the user holds, and to
            // the everyone group; UNION also removes duplicates.
            string sql = @"  
                   select treeid from  edoc_foldersecurity where attribute='user' and name=@loginname
                    union
                    select treeid from edoc_foldersecurity where  attribute='group' and name in (select rolename from users_usersinroles where uid=" + uid.ToString() + @")  
                   union
                   select treeid from edoc_foldersecurity where attribute='group' and name='everyone' 
              ";
            DataSet ds = new DataSet();
            using (SqlDataAdapter da = new SqlDataAdapter(sql, Helper.GetCon()))
            {
                da.SelectCommand.Parameters.AddWithValue("@loginname", (object)UserHelper.GetLoginName ?? DBNull.Value);
                da.Fill(ds);
            }
            // -1 and -2 bracket the ids so the list is never empty and needs no comma trimming:
            // rows 5 and 7 give " (-1 ,5,7 , -2 )", and no rows give " (-1  , -2 )".
            string str = " (-1 ";
            foreach (DataRow dr in ds.Tables[0].Rows)
            {
                str +="," + dr["treeid"]?.ToString();
            }
            str += " , " + "-2" + " )";
            HttpContext.Current.Session[sid] = str;
            ids = str;
        }
        return ids;

    }

}
