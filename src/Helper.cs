/*
 * Shared page utilities. It reads the connection string and appSettings, writes appSettings back
 * to web.config, and loads XML settings tables from paths resolved without regard to case. It also
 * shows alert scripts, caches query DataSets for ten minutes with clearing by key prefix, and
 * builds pager HTML and e-mail lists.
 */
using System;
using System.Collections;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Text;
using System.Web;
using System.Web.Caching;
using System.Web.Configuration;
using System.Web.UI;
using System.Web.UI.WebControls;

public class Helper
{
    public static string GetCon()
    {
        // A missing ConnectionString entry makes the indexer return null, so reading
        // ConnectionString throws.
        return ConfigurationManager.ConnectionStrings["ConnectionString"].ConnectionString;
    }

    //网站中从 web.config 读取（UpdateWebconfig 保存后即生效），其他程序从其配置读取
    public static string GetWebconfig(string key)
    {
        if (HttpContext.Current == null) return ConfigurationManager.AppSettings[key] ?? "";
        KeyValueConfigurationElement e = WebConfigurationManager.OpenWebConfiguration("~").AppSettings.Settings[key];
        // A missing key gives the empty string here, just as in the branch outside a web request.
        return e == null ? "" : e.Value;
    }

    public static void UpdateWebconfig(string key, string value)
    {
        Configuration config = WebConfigurationManager.OpenWebConfiguration("~");
        if (config.AppSettings.Settings[key] == null)
        {
            config.AppSettings.Settings.Add(key, value ?? "");
        }
        else
        {
            config.AppSettings.Settings[key].Value = value ?? "";
        }
        // Modified writes back only the changed settings. A null value is stored as the empty
        // string.
        config.Save(ConfigurationSaveMode.Modified);
    }

    //读取 App_Data 下的配置 xml，根元素的各子元素为一行中的列
    public static DataTable ReadConfigXml(string path)
    {
        DataSet ds = new DataSet();
        ds.ReadXml(RealPath(HttpContext.Current.Server.MapPath(path)));
        // DataSet infers one table from the root's child elements, so the first table holds the
        // settings as columns of its rows.
        return ds.Tables[0];
    }

    //文件名区分大小写时（Linux），按不区分大小写找到实际的路径
    static string RealPath(string path)
    {
        // The recursion climbs until it reaches a path that exists, then rebuilds downwards. For
        // example, if /srv/app_data/config.xml exists but /srv/App_Data/Config.xml was asked for,
        // the parent resolves to /srv/app_data first, then Config.xml is matched ignoring case.
        if (File.Exists(path) || Directory.Exists(path)) return path;
        string parent = RealPath(Path.GetDirectoryName(path));
        string name = Path.GetFileName(path);
        string found = Directory.Exists(parent) ? Directory.GetFileSystemEntries(parent).FirstOrDefault(e => string.Equals(Path.GetFileName(e), name, StringComparison.OrdinalIgnoreCase)) : null;
        // When nothing matches, the path is kept as asked, so the later read fails on that name.
        return found ?? Path.Combine(parent, name);
    }

    public static object ReadConfigValue(DataTable dt, string name)
    {
        // Only the first row is read. An empty table or an unknown column name throws.
        return dt.Rows[0][name];
    }

    public static void Result(Page page, string msg)
    {
        // Both overloads register under the same type and key "result". The page accepts only the
        // first such registration, so a second call in the same request shows no message.
        page.ClientScript.RegisterStartupScript(page.GetType(), "result", "<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');</script>");
    }

    public static void Result(Page page, string msg, string url)
    {
        page.ClientScript.RegisterStartupScript(page.GetType(), "result", "<script>alert('" + HttpUtility.JavaScriptStringEncode(msg) + "');location.href='" + HttpUtility.JavaScriptStringEncode(url) + "';</script>");
    }

    //清除以 prefix 开头的缓存
    public static void Refresh(string prefix)
    {
        // The keys are copied into a list first, so the cache is not changed while it is being
        // enumerated.
        foreach (string key in HttpRuntime.Cache.Cast<DictionaryEntry>().Select(x => x.Key.ToString()).Where(k => k.StartsWith(prefix)).ToList())
        {
            HttpRuntime.Cache.Remove(key);
        }
    }

    public static object GetCache(string key, string sql)
    {
        object o = HttpRuntime.Cache[key];
        if (o == null)
        {
            o = DBHelper.Instance.ExeDataSet(sql);
            // The entry expires ten minutes after insertion whether or not it is used. Every
            // caller gets the same DataSet instance, so changes made to it are seen by later
            // callers.
            HttpRuntime.Cache.Insert(key, o, null, DateTime.Now.AddMinutes(10), Cache.NoSlidingExpiration);
        }
        return o;
    }

    public static string GetFullUrl(string relative)
    {
        // No separator is added, so the url setting and relative must together form the address.
        return GetWebconfig("url") + relative;
    }

    public static void PagedList(SiteUtils.CollectionPager cp, Repeater rpt, DataSet ds)
    {
        cp.DataSource = ds.Tables[0].DefaultView;
        rpt.DataSource = cp.DataSourcePaged;
        rpt.DataBind();
    }

    public static string Pagination(int total, int pagesize, int current, string prefix)
    {
        // This is a ceiling division: total 25 with pagesize 10 gives 3 pages. A total of 0 gives
        // no page links, and a pagesize of 0 throws.
        int pages = (total + pagesize - 1) / pagesize;
        StringBuilder sb = new StringBuilder("<div class=\"layui-box layui-laypage\">");
        for (int i = 1; i <= pages; i++)
        {
            if (i == current)
                sb.Append("<span class=\"layui-laypage-curr\"><em class=\"layui-laypage-em\"></em><em>" + i + "</em></span>");
            else
                sb.Append("<a href=\"" + prefix + "currentpage=" + i + "\">" + i + "</a>");
        }
        sb.Append("<span>共" + total + "条</span></div>");
        return sb.ToString();
    }

    public static bool IsSendmail
    {
        get { return GetWebconfig("IsSendmail") == "1"; }
    }

    //整理邮件列表：去空、去重，以 ; 分隔
    public static string FormatEmail(string list)
    {
        // Duplicates are dropped ignoring case, and the first spelling is kept; for example "a;b,
        // A" becomes "a;b".
        return string.Join(";", (list ?? "").Split(new char[] { ';', ',', ' ' }, StringSplitOptions.RemoveEmptyEntries).Distinct(StringComparer.OrdinalIgnoreCase));
    }
}
