using System;
using System.Web;
using System.Web.UI;

public class Company
{
    public static string Name
    {
        get { return Helper.GetWebconfig("company"); }
    }
}

//后台母版页的基类
public class AdmMaster : MasterPage
{
}

public class CopyRight
{
    //在页面底部加上版权声明
    public static void Check(Page page)
    {
        // A page without a server form gets the footer on the page itself.
        Control target = (Control)page.Form ?? page;
        target.Controls.Add(new LiteralControl("<div class=\"layui-footer\" style=\"text-align:center\">&copy; " + DateTime.Now.Year + " " + HttpUtility.HtmlEncode(Company.Name) + "</div>"));
    }
}
