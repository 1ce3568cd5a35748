/*
 * Provides a case-insensitive role-list match, an edit-mode flag read from the session, and an
 * administrator check cached in the session.
 */
using System;
using System.Web;
using DNHelper;

public class RoleHelper
{
   public static  bool IsInAnyRoles(string roleSource, string rolelists)
   {
       // Only roleSource is lowercased up front; each rolelists entry is lowercased at comparison,
       // so case is ignored on both sides. Empty roleSource entries are skipped.
       string[] rolessoruce = roleSource.ToLower().Split(';');
       string[] roleslists = rolelists.Split(';');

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
   public static bool isEditMode
   {
       get
       {
           // Edit mode is on only when the session value is exactly "1"; a missing value becomes
           // "" and reads as off.
           string edit = HttpContext.Current.Session["edit"]?.ToString() ?? "";
           return (edit == "1" ? true : false);
           
       }
   }
    public static bool IsAdmin
    {
        get
        {
            bool b = false;
            // Only true is stored under "IsAdmin", so a non-administrator is checked again on each
            // call.
            if (HttpContext.Current.Session["IsAdmin"] != null)
            {
                b = bool.Parse(HttpContext.Current.Session["IsAdmin"].ToString());
            }
            else
            {
                if (UserHelper.IsInRole("administrators"))
                {
                    b = true;
                    HttpContext.Current.Session["IsAdmin"] = true;
                }
            }
            return b;
        }
    }


}
