/*
 * Sends ticket-event notices through WxHelper.SendNotice. Most of them carry a link to the
 * matching mobile ticket page. The recipient is looked up per event: the project's user for new or
 * denied tickets, the submitter for accepted or finished ones, and a caller-given name for
 * assignment. Two private helpers run the single-parameter queries the notices share. Every notice
 * method returns an empty string.
 */
using DNHelper;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Linq;

public class WxMsg
{
    //新工单通知
    public static string WX_New_Notice(string ticketID, string proj)
    {
        // The recipient is the username mapped to the project. With no matching row ExecuteScalar
        // returns null and ToString throws, so no notice goes out.
        string name = ExeScalar("select username from proj_user where projname=@proj", "@proj", proj).ToString();
        string url = Helper.GetFullUrl("m/ticket_assign.aspx?id=" + ticketID);//需要打开的地址                    
        string msg1 = "您好，有ID为" + ticketID + "工单等待您指派，详细请点击<a href=\"" + url + "\">指派工单</a>";

        WxHelper.SendNotice(name, msg1);

        return "";

    }

    //指派
    public static string WX_Assign_Notice(string name,string ticketID,string msg)
    {
        string url = Helper.GetFullUrl("m/Ticket_Accept.aspx?id=" + ticketID);//需要打开的地址                    
        // The link is appended to the caller's text, so msg should already read as a complete
        // sentence.
        msg +="详细请点击<a href=\"" + url + "\">接受或拒绝工单</a>";

        WxHelper.SendNotice(name, msg);

        return "";
    }
    //接受
    public static string WX_Accept_Notice(string ticketID)
    {

        string SQL = "select  step1name, step3name from helpdesk_lists where id=@id";
        System.Data.DataSet ds = ExeDataSet(SQL, "@id", ticketID);
        // Only the first row is read; an unknown id leaves no rows and the indexing throws.
        string step1name = ds.Tables[0].Rows[0]["step1name"].ToString();//提交人姓名
        string step3name = ds.Tables[0].Rows[0]["step3name"].ToString();//维修人姓名

        // Tells the submitter which engineer, step3name, took the ticket.
        string msg = "您的提交的ID为" + ticketID + "工单，已经被"+step3name+"工程师接单";

        WxHelper.SendNotice(step1name, msg);

        return "";
    }
    //拒绝
    public static string WX_Deny_Notice(string ticketID)
    {

        // Resolves the ticket's project first, then that project's user, so the person who assigns
        // new tickets is asked to reassign.
        string proj = ExeScalar(" select proj from helpdesk_lists where id=@id", "@id", ticketID).ToString();
        string name = ExeScalar("select username from proj_user where projname=@proj", "@proj", proj).ToString();

        string url = Helper.GetFullUrl("m/ticket_assign.aspx?id=" + ticketID);//需要打开的地址                    
        string msg1 = "您好，有ID为" + ticketID + "工单等待您重新派单，详细请点击<a href=\"" + url + "\">重新指派工单</a>";

        WxHelper.SendNotice(name, msg1);

        return "";
    }
    //完成
    public static string WX_Finish_Notice(string Uids,string ticketID)
    {

        string SQL = "select  step1name from helpdesk_lists where id=@id";
        // The submitter named in step1name receives the completion notice with a view link.
        string name = ExeScalar(SQL, "@id", ticketID).ToString();

        string url = Helper.GetFullUrl("m/Ticket_View.aspx?id=" + ticketID);//需要打开的地址                    
        string msg1 ="您好，有ID为" +ticketID + "工单已经完成维修，详细请点击<a href=\"" + url + "\">查看工单</a>";

        WxHelper.SendNotice(name, msg1);

        return "";
    }

    /// <summary>
    /// Opens and disposes its own connection on every call; a null value is sent as DBNull.
    /// </summary>
    private static object ExeScalar(string sql, string paramName, string value)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            cmd.Parameters.AddWithValue(paramName, (object)value ?? DBNull.Value);
            con.Open();
            return cmd.ExecuteScalar();
        }
    }

    /// <summary>
    /// Fill opens and closes the connection itself; the result holds one table.
    /// </summary>
    private static DataSet ExeDataSet(string sql, string paramName, string value)
    {
        DataSet ds = new DataSet();
        using (SqlDataAdapter da = new SqlDataAdapter(sql, Helper.GetCon()))
        {
            da.SelectCommand.Parameters.AddWithValue(paramName, (object)value ?? DBNull.Value);
            da.Fill(ds);
        }
        return ds;
    }
}
