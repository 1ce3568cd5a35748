/*
 * Replaces all tags of one document: it deletes that edocid's rows, then inserts one row per
 * non-empty tag over a single open connection.
 */
using System;
using System.Linq;
using System.Web;
using System.Data.SqlClient;
using DNHelper;

public class TagHelper
{
    public static void AddTag(string tags, int edocid)
    {
        // Runs before the empty check, so passing "" just clears the document's tags.
        DBHelper.Instance.ExeNonquery(" delete from tags where edocid=" + edocid.ToString());
        if (tags == "") return;

        // Full-width comma, full-width semicolon and ';' all become ',', so "a；b;c" yields a, b
        // and c.
        tags = tags.Replace("，", ",").Replace("；", ",").Replace(";", ",");
        string[] tagss = tags.Split(',');

        SqlConnection con = new SqlConnection(Helper.GetCon());
        SqlCommand cmd = new SqlCommand();
        cmd.Connection = con;
        con.Open();
        try
        {
        foreach (string tag in tagss)
        {
            // Skips the empty pieces left by doubled or trailing separators; repeated tags are
            // each inserted.
            if (tag != "")
            {
                cmd.Parameters.AddWithValue("@tagname", tag);
                cmd.CommandText = " insert into tags (tagname,createdate,edocid) values (@tagname,GETDATE()," + edocid.ToString() + ") ";
                cmd.ExecuteNonQuery();
                // Clearing leaves the command holding only the next tag's parameter.
                cmd.Parameters.Clear();
            }
        }
        }
        finally
        {
        con.Close();
        }
    }
}
