/*
 * Maintains the edoc_folder tree. It lists live folders, fills an indented drop-down by recursing
 * from parent 0, and inserts, renames, soft-deletes, restores or removes folders. Subtrees are
 * found through the path column, so an insert must set path once the new id is known, and subtree
 * operations match every path that starts with the folder's own path.
 */
using System;
using System.Data;
using System.Data.SqlClient;
using System.Web.UI.WebControls;

/// <summary>
/// 文件夹树：path 为上级的 path 加上自身 id 和 "."，根为 "."
/// </summary>
public class PageTreeHelper
{
    static object Exe(string sql, bool scalar, params SqlParameter[] parms)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddRange(parms);
            con.Open();
            // Returns either the first column of the first row or the affected row count, boxed as
            // object.
            return scalar ? cmd.ExecuteScalar() : cmd.ExecuteNonQuery();
        }
    }

    static void ExeById(string sql, int id)
    {
        Exe(sql, false, new SqlParameter("@id", id));
    }

    public static DataTable GetPageTreeDataTable()
    {
        // Rows come in orderid, then id order, and AddLevel keeps that order among siblings.
        return DBHelper.Instance.ExeDataSet(" select id, foldername, parentid, path from edoc_folder where isdelete=0 order by orderid, id").Tables[0];
    }

    public static void CreateLevelDropDown(DropDownList ddl, DataTable dt)
    {
        ddl.Items.Clear();
        ddl.Items.Add(new ListItem("根目录", "0"));
        AddLevel(ddl, dt, 0, 1);
    }

    static void AddLevel(DropDownList ddl, DataTable dt, int parentid, int level)
    {
        foreach (DataRow dr in dt.Select("parentid=" + parentid))
        {
            // Each level adds one full-width space before ├. A child of the root gets one space,
            // and its children get two.
            ddl.Items.Add(new ListItem(new string('　', level) + "├" + dr["foldername"], dr["id"].ToString()));
            AddLevel(ddl, dt, (int)dr["id"], level + 1);
        }
    }

    public static object InsertPage(int parentid, string name, string title, int orderid, string url, string ishide, string islock, string note)
    {
        // A parent that is not found falls back to the root path ".".
        string path = parentid == 0 ? "." : (Exe("select path from edoc_folder where id=@id", true, new SqlParameter("@id", parentid)) ?? ".").ToString();
        // The row is inserted with an empty path because the id exists only after the insert.
        // SCOPE_IDENTITY returns a decimal, hence Convert.ToInt32. ishide and islock must be
        // integer strings, or int.Parse throws.
        int id = Convert.ToInt32(Exe(@"insert into edoc_folder (foldername,title,parentid,path,orderid,url,ishide,islock,note,notice,isdelete)
 values (@foldername,@title,@parentid,'',@orderid,@url,@ishide,@islock,@note,'0',0); select SCOPE_IDENTITY()", true,
            new SqlParameter("@foldername", name), new SqlParameter("@title", title), new SqlParameter("@parentid", parentid),
            new SqlParameter("@orderid", orderid), new SqlParameter("@url", url), new SqlParameter("@ishide", int.Parse(ishide)),
            new SqlParameter("@islock", int.Parse(islock)), new SqlParameter("@note", note)));
        // The path is the parent path plus id and a dot; for example parent .3. with new id 7
        // gives .3.7.
        Exe("update edoc_folder set path=@path where id=@id", false, new SqlParameter("@path", path + id + "."), new SqlParameter("@id", id));
        return id;
    }

    public static void UpdateFoldername(string name, int id, string note)
    {
        // title is always set to the same text as foldername.
        Exe("update edoc_folder set foldername=@foldername, title=@foldername, note=@note where id=@id", false,
            new SqlParameter("@foldername", name), new SqlParameter("@note", note), new SqlParameter("@id", id));
    }

    //放入回收站：文件夹及其下级
    public static void DelPage(int id)
    {
        // The prefix match on path .3. covers .3. itself and .3.7., but not .31., because of the
        // trailing dot. An unknown id gives a null pattern and changes nothing.
        ExeById("update edoc_folder set isdelete=1 where path like (select path from edoc_folder where id=@id)+'%'", id);
    }

    //彻底删除：文件夹及其下级、其权限
    public static void DelPageLong(int id)
    {
        // Security rows go first, because their folders are found through the edoc_folder rows
        // that the next statement deletes.
        ExeById("delete from edoc_foldersecurity where treeid in (select id from edoc_folder where path like (select path from edoc_folder where id=@id)+'%')", id);
        ExeById("delete from edoc_folder where path like (select path from edoc_folder where id=@id)+'%'", id);
    }

    public static void RestorePage(int id)
    {
        // Only this folder is restored, and its subfolders stay in the recycle bin. RestorePageSub
        // restores the whole subtree.
        ExeById("update edoc_folder set isdelete=0 where id=@id", id);
    }

    public static void RestorePageSub(int id)
    {
        ExeById("update edoc_folder set isdelete=0 where path like (select path from edoc_folder where id=@id)+'%'", id);
    }
}
