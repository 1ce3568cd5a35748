/*
 * Collects the distinct, non-empty e-mail addresses of users who may read a folder, but only for a
 * folder whose notice flag is '1'.
 */
using System.Data;
using System.Data.SqlClient;

public class ExtUser
{
    //文件夹设置了邮件通知时，可读该文件夹的用户的邮箱，以 ; 分隔
    public static string GetTreeEmail(string treeid)
    {
        // A user qualifies in any of three ways: named on the folder, in Administrators or a group
        // named on it, or the folder grants the group everyone. When notice is not '1' the exists
        // clause fails and no rows come back.
        string sql = @"select distinct email from users_users where isnull(email,'')<>''
 and exists(select * from edoc_folder where id=@treeid and notice='1') and (
 username in (select name from edoc_foldersecurity where treeid=@treeid and attribute='user')
 or uid in (select uid from users_usersinroles where rolename='Administrators' or rolename in (select name from edoc_foldersecurity where treeid=@treeid and attribute='group'))
 or exists(select * from edoc_foldersecurity where treeid=@treeid and attribute='group' and name='everyone'))";
        DataTable dt = new DataTable();
        using (SqlDataAdapter da = new SqlDataAdapter(sql, Helper.GetCon()))
        {
            // treeid must be an integer string, otherwise int.Parse throws before the query runs.
            da.SelectCommand.Parameters.AddWithValue("@treeid", int.Parse(treeid));
            da.Fill(dt);
        }
        string emails = "";
        foreach (DataRow dr in dt.Rows)
        {
            // Every address is followed by ;, so the result has a trailing ; and is the empty
            // string when no user qualifies.
            emails += dr["email"] + ";";
        }
        return emails;
    }
}
