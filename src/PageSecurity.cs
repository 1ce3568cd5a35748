/*
 * Works out the current user's right on one folder. Administrators get 2. Everyone else gets the
 * highest roletype granted to them by login name, through their groups, or through everyone, and
 * -1 means no right. The result is cached for ten minutes per folder and user.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web;
using System.Web.Caching;

/// <summary>
/// 文件夹权限：roletype 0 只读，1 读写，2 设计；管理员拥有全部权限
/// </summary>
public class PageSecurity
{
    int right = -1;

    public PageSecurity(int treeid)
    {
        if (Role2.IsAdmin)
        {
            right = 2;
            return;
        }
        int uid = UserHelper.GetUserId;
        // For example, folder 5 and user 12 give Sec_5_12. Changes to folder security show up only
        // once this entry expires, or once Helper.Refresh removes keys starting with Sec_.
        string key = "Sec_" + treeid + "_" + uid;
        object o = HttpRuntime.Cache[key];
        if (o == null)
        {
            string sql = @"select max(roletype) from edoc_foldersecurity where treeid=@treeid and (
 (attribute='user' and name=@loginname)
 or (attribute='group' and (name='everyone' or name in (select rolename from users_usersinroles where uid=@uid))))";
            using (SqlConnection con = new SqlConnection(Helper.GetCon()))
            using (SqlCommand cmd = new SqlCommand(sql, con))
            {
                cmd.Parameters.AddWithValue("@treeid", treeid);
                cmd.Parameters.AddWithValue("@loginname", (object)UserHelper.GetLoginName ?? DBNull.Value);
                cmd.Parameters.AddWithValue("@uid", uid);
                con.Open();
                object r = cmd.ExecuteScalar();
                // max over no matching rows gives DBNull, which becomes -1.
                o = r == null || r == DBNull.Value ? -1 : Convert.ToInt32(r);
            }
            HttpRuntime.Cache.Insert(key, o, null, DateTime.Now.AddMinutes(10), Cache.NoSlidingExpiration);
        }
        right = (int)o;
    }

    /// <summary>
    /// The rights are cumulative: 1 allows reading and writing, 2 allows all three.
    /// </summary>
    public bool MayReadTree
    {
        get { return right >= 0; }
    }

    public bool MayWriteTree
    {
        get { return right >= 1; }
    }

    public bool MayDesignTree
    {
        get { return right >= 2; }
    }
}
