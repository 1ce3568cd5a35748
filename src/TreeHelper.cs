/*
 * Returns the folders not marked deleted as id, foldername and parentid, in orderid then id order,
 * for building a tree.
 */
using System.Data;

namespace EDoc.BLL
{
    public class TreeHelper
    {
        //文件夹表：id, foldername, parentid
        public static DataTable BuildTree()
        {
            return DBHelper.Instance.ExeDataSet(" select id, foldername, parentid from edoc_folder where isdelete=0 order by orderid, id").Tables[0];
        }
    }
}
