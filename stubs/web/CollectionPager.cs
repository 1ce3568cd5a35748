// Stand-in for the SiteUtils.CollectionPager control (a third-party pager, not to be had here):
// pages a data source by the query string "page" and renders the page links.
using System.Collections;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace SiteUtils
{
    public class CollectionPager : Control
    {
        public int PageSize = 10;
        public IEnumerable DataSource;
        PagedDataSource paged;

        public PagedDataSource DataSourcePaged
        {
            get
            {
                paged = new PagedDataSource { DataSource = DataSource, AllowPaging = true, PageSize = PageSize };
                int page;
                int.TryParse(HttpContext.Current.Request.QueryString["page"], out page);
                paged.CurrentPageIndex = System.Math.Max(0, System.Math.Min(page - 1, paged.PageCount - 1));
                return paged;
            }
        }

        protected override void Render(HtmlTextWriter writer)
        {
            if (paged == null || paged.PageCount < 2) return;
            string url = Page.Request.Path + "?";
            foreach (string key in Page.Request.QueryString.AllKeys)
            {
                if (key != null && key != "page") url += key + "=" + HttpUtility.UrlEncode(Page.Request.QueryString[key]) + "&";
            }
            writer.Write("<div class=\"layui-box layui-laypage\">");
            for (int i = 1; i <= paged.PageCount; i++)
            {
                writer.Write(i == paged.CurrentPageIndex + 1 ? "<span class=\"layui-laypage-curr\"><em class=\"layui-laypage-em\"></em><em>" + i + "</em></span>" : "<a href=\"" + url + "page=" + i + "\">" + i + "</a>");
            }
            writer.Write("</div>");
        }
    }
}
