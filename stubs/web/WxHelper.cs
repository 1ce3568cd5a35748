// Stand-in for the WeChat Work (企业微信) message service, which can't be had here:
// SendNotice appends each message with its receiver to an outbox file
// (appSetting "wx_outbox", relative to the application folder; default App_Data/wx_outbox.txt).
using System;
using System.Configuration;
using System.IO;

namespace DNHelper
{
    public class WxHelper
    {
        public static void SendNotice(string name, string msg)
        {
            string file = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, ConfigurationManager.AppSettings["wx_outbox"] ?? "App_Data/wx_outbox.txt");
            File.AppendAllText(file, DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss") + "\t" + name + "\t" + msg + Environment.NewLine);
        }
    }
}
