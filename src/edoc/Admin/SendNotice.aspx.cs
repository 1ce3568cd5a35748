/*
 * Emails a daily digest of new documents, one mail per folder. GetData groups documents created on
 * a given day by folder, builds an HTML link list for each, and looks up the folder's recipients.
 * Do mails every folder that has both recipients and links. Send fills the mail template, sends
 * with SMTP settings from app_data/email.xml, and logs successful sends to send_log. A preview
 * button only shows the table; a send button, or a request with from=exe (today's date unless dt
 * is given), sends.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.HtmlControls;
using System.Data.SqlClient;
using System.Data;
using System.IO;
using System.Net;
using System.Net.Mail;

namespace edoc.admin
{
    public class SendNotice : System.Web.UI.Page
    {
        protected HtmlForm form1;
        protected TextBox txt_dt;
        protected Button Button1;
        protected Button send;
        protected Literal cnt;

        protected void Page_Load(object sender, EventArgs e)
        {
            // from=exe sends during page load on any request, and the page then still renders
            // normally.
            if (Request.QueryString["from"] == "exe")
            {
                if (Request.QueryString["dt"] != null)
                {
                    Do(Request.QueryString["dt"]);
                }
                else
                {
                    Do(System.DateTime.Today.ToString("yyyy-MM-dd"));
                }
            }
            if (!Page.IsPostBack)
            {


                txt_dt.Text = System.DateTime.Now.ToString("yyyy-MM-dd");
            }
        }
        protected void Button1_Click(object sender, EventArgs e)
        {

            List<FolderNotice> notices = GetData(txt_dt.Text);

            string content = "";
            foreach (FolderNotice v in notices)
            {

                // Preview only: docs is already an HTML link list and is placed into the table as
                // it is.
                content += "<tr> <td> <div class=div1>" + v.treeid + " </div></td>   <td> <div class=div2>" + v.email + " </div></td> <td><div class=div3>" + v.docs + " </div></td> </tr> ";


            }
            cnt.Text = content;
        }

        public List<FolderNotice> GetData(string dt)
        {
            dt = (dt ?? "").Replace("'", "''");

            // Two result sets in one batch: the distinct folder ids that received documents that
            // day, and every such document with its folder. DATEDIFF(day, ...)=0 matches any time
            // on the given calendar date.
            string sql = "select treeid from edoc_docs where DATEDIFF(day,createdate,'" + dt + "')=0  and  isdelete=0 group by treeid; ";
            sql += @" select  treeid, filename from edoc_docs where DATEDIFF(day,createdate,'" + dt + "')=0   and isdelete=0   ";

            DataSet ds = DBHelper.Instance.ExeDataSet(sql);

            List<FolderNotice> notices = new List<FolderNotice>();
            string list = "";
            string treeid = "";
            string email = "";
            int docindex = 0;

            foreach (DataRow row in ds.Tables[0].Rows)
            {
                treeid = row["treeid"].ToString();
                docindex = 0;
                list = "";
                email = "";

                // Each folder scans all of the day's documents, so the work grows with folders
                // times documents.
                foreach (DataRow row2 in ds.Tables[1].Rows)
                {
                    if (row2["treeid"].ToString() == treeid)
                    {
                        // Each link uses the $url$ placeholder, which Send replaces with one
                        // folder address, so every link in a mail points to the folder.
                        list += "<a href=\"$url$\" target=_blank>" + HttpUtility.HtmlEncode(row2["filename"]?.ToString()) + "</a> <br> ";
                        docindex++;
                    }
                }

                email = ExtUser.GetTreeEmail(treeid);
                FolderNotice v = new FolderNotice();
                v.treeid = treeid;
                v.email = email;
                v.docs = list;
                v.count = docindex;
                notices.Add(v);

            }
            return notices;
        }

        public void Do(string dt)
        {


            List<FolderNotice> notices = GetData(dt);

            foreach (FolderNotice v in notices)
            {
                // Only folders with a non-blank address and at least one link are mailed.
                if (v.email.Trim() != "" && v.docs.Trim() != "")
                {

                    Send(v.treeid, v.email, v.docs, v.count);
                }

            }

        }
        protected void send_Click(object sender, EventArgs e)
        {
            Do(txt_dt.Text);
            Helper.Result(this, "发送成功");
        }
        public void Send(string treeid, string mailTo, string content, int count)
        {

            // When Helper.IsSendmail is false, nothing is sent or logged.
            if (!Helper.IsSendmail) return;

            string body = File.ReadAllText(Server.MapPath("../template/mail.html"));

            string url = Helper.GetWebconfig("url");

            string path = (DBHelper.Instance.ExeScalar(" select path from  edoc_folder where id=" + treeid))?.ToString() ?? "";
            // Same dotted-path trick: '.3.8.' becomes ',3,8,', giving the id list -1,3,8,-2, whose
            // folder names form the '#/A/B' route.
            path = path.Replace(".", ",");

            DataSet ds2 = DBHelper.Instance.ExeDataSet(" select foldername from edoc_folder where id in (-1" + path + "-2)");
            string _path = "#";
            foreach (DataRow row2 in ds2.Tables[0].Rows)
            {
                _path += "/" + row2["foldername"]?.ToString();
            }

            // $content$ is replaced first, so the $url$ placeholders inside the inserted links are
            // replaced in the next step together with any in the template.
            body = body.Replace("$content$", content);
            body = body.Replace("$url$", url + "edoc/docs.aspx" + _path);

            // The subject carries the number of documents counted for this folder.
            string title = "【" + Company.Name + "文件通知】您有" + count + "份文件待查看";
            bool b = SendmailViaNet(mailTo, title, body);
            if (b)
            {
                string sql = " insert into send_log (senddate, sendto, mailtitle, mailcontent ) values (GETDATE(),@sendto, @mailtitle, @mailcontent) ";
                SqlParameter[] ps = new SqlParameter[]{
                    new SqlParameter("@sendto",mailTo),
                    new SqlParameter("@mailtitle",title),
                    new SqlParameter("@mailcontent",body)
                };
                // A failed log insert is ignored, so a mail that was sent is still treated as
                // done.
                try
                {
                    DBHelper.Instance.ExeNonquery(sql, ps);
                }
                catch
                {
                }
            }


        }

        public static bool SendmailViaNet(string emaillist, string title, string content)
        {
            // Port falls back to 25 and SSL to off when their settings are missing or don't parse;
            // the other settings are used as read.
            emaillist = Helper.FormatEmail(emaillist);
            DataTable config = Helper.ReadConfigXml("~/app_data/email.xml");
            string username = Helper.ReadConfigValue(config, "username").ToString();
            string password = Helper.ReadConfigValue(config, "password").ToString();
            string smtp = Helper.ReadConfigValue(config, "smtp").ToString();
            string mail = Helper.ReadConfigValue(config, "mail").ToString();
            string friendlyname = Helper.ReadConfigValue(config, "friendlyname").ToString();

            bool isssl = false;
            int port = 25;
            try
            {
                port = int.Parse(Helper.ReadConfigValue(config, "port").ToString());
            }
            catch
            {
            }
            try
            {
                isssl = Helper.ReadConfigValue(config, "isssl").ToString() == "1";
            }
            catch
            {
            }

            string mailto = "";
            try
            {
                // Semicolons become commas because MailAddressCollection.Add accepts a
                // comma-separated list.
                mailto = emaillist.Replace(";", ",");
                using (SmtpClient client = new SmtpClient())
                using (MailMessage message = new MailMessage())
                {
                client.Host = smtp;
                // With SSL on and port 465, the SmtpClient's default port is kept; every other
                // combination uses the configured port.
                if (!isssl || port != 465)
                {
                    client.Port = port;
                }
                client.EnableSsl = isssl;
                client.UseDefaultCredentials = false;
                client.Credentials = new NetworkCredential(username, password);

                message.From = new MailAddress(mail, friendlyname);
                // All recipients go in Bcc, so none of them sees the others.
                message.Bcc.Add(mailto);
                message.Subject = title;
                message.IsBodyHtml = true;
                message.Body = content;
                client.Send(message);
                return true;
                }
            }
            catch (Exception)
            {
                // Any failure, such as a bad address or an SMTP error, returns false, and Send
                // then writes no log row.
                return false;
            }
        }


        /// <summary>
        /// One folder's digest: its id, recipient list, HTML link list and document count.
        /// </summary>
        public class FolderNotice
        {
            public string treeid;
            public string email;
            public string docs;
            public int count;
        }

    }
}
