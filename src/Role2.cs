/*
 * Answers whether the current user has administrator, audit or supporter rights, caching a true
 * answer in the session. Each property passes a semicolon-separated list of qualifying roles, and
 * the wider rights include the higher roles, so an administrator also counts as audit and
 * supporter. GetUserRolesString reads a user's roles in the same semicolon format that
 * IsInAnyRoles compares.
 */
using System;
using System.Linq;
using System.Web;
using DNHelper;
using System.Data;
using System.Data.SqlClient;

public class Role2
{
    /// <summary>
    /// Each wider right lists every role above it as well as its own.
    /// </summary>
    public static string Administrators = "Administrators";
    public static string Audit = "Administrators;Audit";
    public static string Supporter = "Administrators;Audit;Supporter";

    
    public static bool IsAdmin
    {
        get
        {
           return GetRole("isadmin", Administrators);

            
        }
    }

    public static bool IsAudit
    {
        get
        {
            return GetRole("isaudit", Audit);


        }
    }

    public static bool IsSupporter
    {
        get
        {
            return GetRole("issupporter", Supporter);


        }
    }

    //获取用户ID的角色
    public static string GetUserRolesString(string uid)
    {
        string roles = "";

       DataTable dt = new DataTable();
       using (SqlDataAdapter da = new SqlDataAdapter("select * from users_usersinroles   where uid=@uid", Helper.GetCon()))
       {
           da.SelectCommand.Parameters.AddWithValue("@uid", (object)uid ?? DBNull.Value);
           da.Fill(dt);
       }
        // Joins rolename values with ';'. Rows Admin and Audit give "Admin;Audit"; no rows give an
        // empty string.
        foreach (DataRow dr in dt.Rows)
        {
            roles += dr["rolename"].ToString() + ";";
        }
        // Drops the separator the loop leaves after the last role.
        if (roles.EndsWith(";"))
        {
            roles = roles.Substring(0, roles.Length - 1);
        }
        return roles;

    }

    private static bool GetRole(string key, string rolelist)
    {
        bool b = false;
        // Only true is ever stored, so a false answer is checked again on every call, while a true
        // one lasts for the whole session.
        if (HttpContext.Current.Session[key] != null)
        {
            b = bool.Parse(HttpContext.Current.Session[key].ToString());
        }
        else
        {
            if (UserHelper.IsInAnyRoles(rolelist))
            {
                b = true;
                HttpContext.Current.Session[key] = true;
            }
        }
        return b;
    }


    //我是否是在之中的一员
    public static bool IsInAnyRoles(string SearchRole, string MyRole)//避免重复调用函数，效率低下，这样写 
    {

        // "all roles" anywhere in SearchRole matches every user, even one with no roles.
        if (SearchRole.ToLower().Contains("all roles"))
        {
            return true;
        }

        // Both sides are lowercased and split on ';', so the match ignores case. Empty entries,
        // such as the one after a trailing ';' in MyRole, are skipped. Example: MyRole "Audit;"
        // against "Administrators;Audit" matches on "audit".
        string[] rolessoruce = MyRole.ToLower().Split(';');
        string[] roleslists = SearchRole.ToLower().Split(';');

        foreach (string role1 in rolessoruce)
        {
            if (!string.IsNullOrEmpty(role1))
            {
                foreach (string role2 in roleslists)
                {
                    if (role1 == role2.ToLower())
                    {
                        return true;
                    }
                }
            }
        }
        return false;
    }


}
