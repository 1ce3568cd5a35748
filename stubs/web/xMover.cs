// Stand-in for the Dotnetcms.Controls.xMover control (a third-party list mover, not to be had here):
// two lists with move buttons; LeftItems and RightItems are kept across postbacks.
using System.Collections.Specialized;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;

namespace Dotnetcms.Controls
{
    public class xMover : WebControl, IPostBackDataHandler
    {
        public ListItemCollection LeftItems = new ListItemCollection();
        public ListItemCollection RightItems = new ListItemCollection();

        protected override void OnInit(System.EventArgs e)
        {
            base.OnInit(e);
            Page.RegisterRequiresPostBack(this);
        }

        protected override object SaveViewState()
        {
            return new object[] { base.SaveViewState(), ToPairs(LeftItems), ToPairs(RightItems) };
        }

        protected override void LoadViewState(object state)
        {
            object[] s = (object[])state;
            base.LoadViewState(s[0]);
            FromPairs(LeftItems, (string[])s[1]);
            FromPairs(RightItems, (string[])s[2]);
        }

        static string[] ToPairs(ListItemCollection items)
        {
            return items.Cast<ListItem>().Select(i => i.Value + "\t" + i.Text).ToArray();
        }

        static void FromPairs(ListItemCollection items, string[] pairs)
        {
            items.Clear();
            foreach (string p in pairs)
            {
                string[] vt = p.Split('\t');
                items.Add(new ListItem(vt[1], vt[0]));
            }
        }

        //隐藏域中是右边列表的值，以换行分隔
        public bool LoadPostData(string postDataKey, NameValueCollection postCollection)
        {
            string posted = postCollection[UniqueID + "$right"];
            if (posted == null) return false;
            ListItem[] all = LeftItems.Cast<ListItem>().Concat(RightItems.Cast<ListItem>()).ToArray();
            string[] values = posted.Split(new[] { '\n' }, System.StringSplitOptions.RemoveEmptyEntries);
            LeftItems.Clear();
            RightItems.Clear();
            foreach (string v in values)
            {
                ListItem li = all.FirstOrDefault(i => i.Value == v);
                if (li != null) RightItems.Add(li);
            }
            foreach (ListItem li in all)
            {
                if (!values.Contains(li.Value)) LeftItems.Add(li);
            }
            return false;
        }

        public void RaisePostDataChangedEvent()
        {
        }

        protected override void Render(HtmlTextWriter writer)
        {
            string id = ClientID;
            writer.Write("<table id=\"" + id + "\"><tr><td>");
            WriteList(writer, id + "_l", LeftItems);
            writer.Write("</td><td><input type=\"button\" class=\"layui-btn layui-btn-sm\" value=\"&gt;\" onclick=\"xMove('" + id + "','_l','_r')\"><br/><input type=\"button\" class=\"layui-btn layui-btn-sm\" value=\"&lt;\" onclick=\"xMove('" + id + "','_r','_l')\"></td><td>");
            WriteList(writer, id + "_r", RightItems);
            writer.Write("</td></tr></table><input type=\"hidden\" id=\"" + id + "_v\" name=\"" + UniqueID + "$right\" value=\"" + HttpUtility.HtmlAttributeEncode(string.Join("\n", RightItems.Cast<ListItem>().Select(i => i.Value))) + "\">");
            writer.Write("<script>function xMove(id,a,b){var f=document.getElementById(id+a),t=document.getElementById(id+b);"
                + "for(var i=f.options.length-1;i>=0;i--){if(f.options[i].selected){t.appendChild(f.options[i]);}}"
                + "var r=document.getElementById(id+'_r'),v=[];for(var j=0;j<r.options.length;j++){v.push(r.options[j].value);}"
                + "document.getElementById(id+'_v').value=v.join('\\n');}</script>");
        }

        static void WriteList(HtmlTextWriter writer, string id, ListItemCollection items)
        {
            writer.Write("<select id=\"" + id + "\" multiple=\"multiple\" size=\"12\" style=\"min-width:200px\">");
            foreach (ListItem li in items)
            {
                writer.Write("<option value=\"" + HttpUtility.HtmlAttributeEncode(li.Value) + "\">" + HttpUtility.HtmlEncode(li.Text) + "</option>");
            }
            writer.Write("</select>");
        }
    }
}
