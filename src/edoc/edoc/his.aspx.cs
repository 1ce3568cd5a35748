/*
 * Page code-behind whose load handler does nothing.
 */
using System;

namespace edoc.edoc
{
    public class HistoryPage : System.Web.UI.Page
    {
        protected void Page_Load(object sender, EventArgs e)
        {
        }
         
        
    }
}
