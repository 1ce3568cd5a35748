/*
 * Sends a file from the site's temp folder to the browser; these are the file links built by the
 * archive preview page. Any path that does not resolve under that folder gets a 404. The file is
 * read whole and sent inline under a new random name that keeps only the original extension.
 */
using System;
using System.Web;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.IO;

namespace edoc.edoc
{
    public class GetFile : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
            String fullFileName = Request.QueryString["path"];
            if (!IsInTempFolder(fullFileName))
            {
                Response.StatusCode = 404;
                Response.End();
                return;
            }
            fullFileName = Path.GetFullPath(fullFileName);
            String extension = Path.GetExtension(fullFileName);//后缀名
            Byte[] docs = File.ReadAllBytes(fullFileName);

            Response.ContentType = "application/xxx";
            Response.AddHeader("Content-Disposition", "inline;filename=" + Guid.NewGuid().ToString() + extension);
            Response.BinaryWrite(docs);
            Response.End();
        }

        private bool IsInTempFolder(string fullPath)
        {
            if (string.IsNullOrEmpty(fullPath)) return false;
            // The root is normalised to end with exactly one separator, so a sibling folder such
            // as temp2 fails the prefix test. The requested path is resolved first, so a path
            // using .. is compared only after it has been resolved.
            string tempRoot = Path.GetFullPath(Server.MapPath("../temp/")).TrimEnd(Path.DirectorySeparatorChar) + Path.DirectorySeparatorChar;
            return Path.GetFullPath(fullPath).StartsWith(tempRoot, StringComparison.OrdinalIgnoreCase);
        }
    }
}
