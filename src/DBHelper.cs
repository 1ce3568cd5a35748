/*
 * Runs SQL against the connection string from Helper.GetCon through one shared instance. Each call
 * opens its own connection and closes it before returning, except ExeDataReader, whose connection
 * stays open until the caller is done.
 */
using System.Data;
using System.Data.SqlClient;

/// <summary>
/// 数据库访问（连接串来自 web.config）
/// </summary>
public class DBHelper
{
    public static readonly DBHelper Instance = new DBHelper();

    public int ExeNonquery(string sql)
    {
        return ExeNonquery(sql, null);
    }

    public int ExeNonquery(string sql, SqlParameter[] parms)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            // Only this overload takes parameters. The other methods run their SQL text exactly as
            // given.
            if (parms != null) cmd.Parameters.AddRange(parms);
            con.Open();
            return cmd.ExecuteNonQuery();
        }
    }

    public DataSet ExeDataSet(string sql)
    {
        DataSet ds = new DataSet();
        using (SqlDataAdapter da = new SqlDataAdapter(sql, Helper.GetCon()))
        {
            // Fill opens the connection itself when it is closed and closes it again afterwards.
            da.Fill(ds);
        }
        return ds;
    }

    public object ExeScalar(string sql)
    {
        using (SqlConnection con = new SqlConnection(Helper.GetCon()))
        using (SqlCommand cmd = new SqlCommand(sql, con))
        {
            con.Open();
            return cmd.ExecuteScalar();
        }
    }

    //读取器关闭时连接一并关闭
    public SqlDataReader ExeDataReader(string sql)
    {
        SqlConnection con = new SqlConnection(Helper.GetCon());
        SqlCommand cmd = new SqlCommand(sql, con);
        con.Open();
        // Nothing here disposes the connection. It closes only when the caller closes the returned
        // reader, so a reader left open keeps its connection open.
        return cmd.ExecuteReader(CommandBehavior.CloseConnection);
    }
}
