/*
 * Exposes the current user's role and id as strings and reads users by role name. The audit
 * queries return values joined into a ';'-terminated string, and the supporter queries return the
 * raw DataSet, with GetWxdw read through a cache key.
 */
using System.Linq;
using System.Web;
using System.Data;
using DNHelper;
using System.Data.SqlClient;


public class UserQueries
{
    #region 静态变量

    #region 角色
  

    public static string MyRole
    {
        get
        {
           return UserHelper.MyRole;
        }
    }
    public static string MyId
    {
        get
        {
          // The numeric user id as text.
          return UserHelper.GetUserId.ToString();
        }
    }


    //取出来审核员的uid并按;号分割

    public static string GetDefaultAuditUids()
    {
        // DISTINCT keeps a user with several matching rows only once.
        string sql = @" select  distinct users_users.uid from users_users inner join users_usersinroles on users_users.uid=users_usersinroles.uid 
where users_usersinroles.rolename='audit'   " ;
       DataSet ds= DBHelper.Instance.ExeDataSet(sql);
       string result = "";
       // Every uid is followed by ';', so uids 3 and 8 give "3;8;", and no rows give "".
       foreach (DataRow dr in ds.Tables[0].Rows)
       {
           result += dr["uid"]?.ToString() + ";";
       }
       return result;
    }

    public static string GetDefaultAuditEmails()
    {
        string sql = @" select  distinct users_users.email from users_users inner join users_usersinroles on users_users.uid=users_usersinroles.uid 
where users_usersinroles.rolename='audit'   ";
        DataSet ds = DBHelper.Instance.ExeDataSet(sql);
        string result = "";
        foreach (DataRow dr in ds.Tables[0].Rows)
        {
            // Same trailing ';' as the uid list; a NULL email adds only ';'.
            result += dr["email"]?.ToString() + ";";
        }
        return result;
    }

    //取维修人员
    public static DataSet GetSupporter()
    {
        // Users in role 'supporter', one row per distinct combination of the selected columns.
        string sql = @" select distinct status,username, users_users.uid, users_users.displayname,tel from users_users inner join users_usersinroles on users_users.uid=users_usersinroles.uid where rolename='supporter'  ";

      return  DBHelper.Instance.ExeDataSet(sql);

    }

    //现金维修人员
    public static DataSet GetXjSupporter()
    {
        // Same columns as GetSupporter, for role 'xjsupporter'.
        string sql = @" select distinct status,username, users_users.uid, users_users.displayname,tel from users_users inner join users_usersinroles on users_users.uid=users_usersinroles.uid where rolename='xjsupporter'  ";

        return DBHelper.Instance.ExeDataSet(sql);

    }
    //取维修单位
    public static DataSet GetWxdw()
    {
        string sql = @" select distinct avtor,intro, users_users.uid, title, users_users.displayname,tel, status from users_users inner join users_usersinroles on users_users.uid=users_usersinroles.uid where rolename='supporter' order by title asc  ";

        // Read through Helper.GetCache under "supporter_list"; the as cast yields null if the
        // cached object is not a DataSet.
        return Helper.GetCache("supporter_list", sql) as DataSet;

    }
    #endregion
    #endregion

}
