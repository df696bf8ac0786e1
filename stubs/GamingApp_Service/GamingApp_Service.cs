// Stand-in for the product's GamingApp_Service Windows service, which is another program and not
// part of this project. It only takes custom commands and appends each command's number as one
// line to GamingApp_Service.txt beside its exe, so that what a start of Start_GamingAPP asked for
// can be read back in order. It starts no GamingHotkey and answers nothing.
using System;
using System.IO;
using System.ServiceProcess;

namespace GamingApp_Service
{
    public class GamingApp_Service : ServiceBase
    {
        public GamingApp_Service()
        {
            ServiceName = "GamingApp_Service";
        }

        /// <summary>
        /// 記錄收到的指令
        /// </summary>
        /// <param name="command">指令編號</param>
        protected override void OnCustomCommand(int command)
        {
            File.AppendAllText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "GamingApp_Service.txt"), command + Environment.NewLine);
        }

        public static void Main()
        {
            ServiceBase.Run(new GamingApp_Service());
        }
    }
}
