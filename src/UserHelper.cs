/*
 * Reads the logged-in user from Session. It gives 0 or null when there is no request, no session
 * or no value. Roles are fetched once through Role2 and then kept in Session under myrole.
 */
using System.Web;

/// <summary>
/// 当前登录用户（登录时写入 Session）
/// </summary>
public class UserHelper
{
    static object Get(string key)
    {
        HttpContext c = HttpContext.Current;
        return c == null || c.Session == null ? null : c.Session[key];
    }

    public static int GetUserId
    {
        // uid must have been stored as an int. Any other type, or no value, gives 0.
        get { return Get("uid") is int ? (int)Get("uid") : 0; }
    }

    public static string GetLoginName
    {
        get { return Get("loginname") as string; }
    }

    public static string GetUserName
    {
        get { return Get("username") as string; }
    }

    public static string MyRole
    {
        get
        {
            string roles = Get("myrole") as string;
            if (roles == null)
            {
                roles = Role2.GetUserRolesString(GetUserId.ToString());
                // Outside a request, or with no session, nothing is stored, so the roles are
                // looked up again on every read.
                if (HttpContext.Current != null && HttpContext.Current.Session != null) HttpContext.Current.Session["myrole"] = roles;
            }
            return roles;
        }
    }

    public static string Role
    {
        get { return MyRole; }
    }

    public static bool IsInAnyRoles(string list)
    {
        return Role2.IsInAnyRoles(list, MyRole);
    }

    public static bool IsInRole(string role)
    {
        return RoleHelper.IsInAnyRoles(MyRole, role);
    }
}
