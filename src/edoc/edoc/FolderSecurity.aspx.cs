/*
 * Code-behind for a folder's rights list. The folder and role type come from the query string, and
 * only users who may design the folder can view the page or post back. The grid is filled by the
 * page's data source. The add link opens the add-rights dialog for the same folder and role type,
 * and the two public helpers turn stored values into labels for display.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Data.SqlClient;
using System.Runtime.Serialization.Json;
using System.Security.Cryptography;
using System.Web.UI.HtmlControls;
using System.Data.SqlTypes;
using System.Diagnostics.PerformanceData;

namespace edoc.edoc
{
    public class FolderSecurity : System.Web.UI.Page
    { 
        protected HyperLink hl_addright;
        protected GridView GridView1;
        protected SqlDataSource SqlDataSource1;
        protected HiddenField hf_menuid;

         public string treeid = "";
        public string roletype = "";

        protected void Page_Load(object sender, EventArgs e)
        {
            treeid = Request.QueryString["treeid"];
            roletype = Request.QueryString["roletype"];
            // The role type is copied into a hidden field on every request, postbacks included.
            hf_menuid.Value = roletype;
            if (!this.Page.IsPostBack)
            {
                PageSecurity ps = new PageSecurity(int.Parse(treeid));
                if (!ps.MayDesignTree)
                {
                    Helper.Result(this, "无权访问", "../deny.aspx");
                    return;
                }
                if (roletype != null)
                {
                     hl_addright.Visible = true;
                    // The role type is URL-encoded into the dialog address. The link itself points
                    // to "#", and its click handler opens a 700 by 550 popup instead of
                    // navigating.
                    string url = "foldersecrityadd.aspx?treeid=" + treeid + "&roletype=" + HttpUtility.UrlEncode(Request.QueryString["roletype"]);
                    hl_addright.NavigateUrl = "#";
                    hl_addright.Attributes.Add("onclick", "Pop('" + url + "', 700,550,'添加权限'); return false;");
                  
                }
                else
                {
                    hl_addright.Visible = false;
                }

      
            
            }
            // Postbacks repeat the design-permission check and clear the same cache keys that the
            // add dialog clears.
            if (this.Page.IsPostBack)
            {
                if (!new PageSecurity(int.Parse(treeid)).MayDesignTree)
                {
                    Response.Redirect("../deny.aspx");
                }
                Helper.Refresh("Sec_" + Request.QueryString["treeid"] + "_");
                Cache.Remove("edoc_foldersecurity");
            }
            // This runs after the first-load branch, so an empty or "0" folder id hides the add
            // link even when a role type was given.
            if (treeid == "" || treeid == "0")
            {
                hl_addright.Visible = false;
            }
        }

        /// <summary>
        /// Returns the download label unless the first value is "0" and sectype is empty. For
        /// example, ("1", "") and ("0", "download") both show it, while ("0", "") shows nothing.
        /// </summary>
        public string GetDownName(object i,object sectype)
        {
            if (i.ToString() == "0")
            {
                if (sectype.ToString() == "")
                {
                    return "";
                }
                else
                {
                    return "下载Download";
                }
            }
            else
                return "下载Download";
        }
        
        /// <summary>
        /// Maps "0", "1" and "2" to the read, write and design labels; any other value gives an
        /// empty string.
        /// </summary>
        public string GetRightName(object i)
        {
            if (i.ToString() == "0")
            {
                return "只读Read";
            }
            else if (i.ToString() == "1")
            {
                return "读写Write";
            }
            else if (i.ToString() == "2")
            {
                return "设计Design";
            }
            else
                return "";
        }
    }
}
