/*
 * Builds the site's virtual root path and saves uploads into a per-month uploads folder. SaveFile
 * returns that folder's web path, prefixed by GetAppPath.
 */
using System;
using System.IO;
using System.Web;
using System.Web.UI.WebControls;

public class AppHelper
{
    //应用程序虚拟路径，以 / 结尾
    public static string GetAppPath()
    {
        string path = HttpRuntime.AppDomainAppVirtualPath ?? "/";
        return path.EndsWith("/") ? path : path + "/";
    }

    //保存上传的附件，返回其 web 路径
    public static string SaveFile(FileUpload fu)
    {
        string folder = "uploads/" + DateTime.Now.ToString("yyyyMM") + "/";
        string dir = HttpContext.Current.Server.MapPath("~/" + folder);
        Directory.CreateDirectory(dir);
        // The random 32-digit name means two uploads of the same file never overwrite each other.
        // Only the lowercased extension of the client's file name is kept.
        string name = Guid.NewGuid().ToString("N") + Path.GetExtension(fu.FileName).ToLower();
        fu.PostedFile.SaveAs(Path.Combine(dir, name));
        return GetAppPath() + folder + name;
    }
}
