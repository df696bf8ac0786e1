/*
 * Prepares and starts the GamingAPP front end by way of the GamingApp_Service Windows service. At
 * startup it blocks until the service accepts a custom command, then talks to it only through
 * numeric ExecuteCommand codes and logs each step to a text file through Class_INI. WMI processor
 * and board queries decide whether GamingHotkey may run. If it may, and the UpdateFW value read
 * through Class_Registry is "0", the service is asked to start it and the code polls for its
 * process. A single-instance check that depends on the OS version follows, then the arguments
 * choose a debug, minimized or normal launch request, and every path ends in Environment.Exit.
 */
using System;
using System.Linq;
using System.Windows;
using System.ServiceProcess;
using System.IO;
using System.Management;
using System.Diagnostics;
using System.Threading;
using System.Windows.Interop;
using Microsoft.Win32;
using System.Globalization;

namespace Start_GamingAPP
{
    /// <summary>
    /// App.xaml 的互動邏輯
    /// </summary>
    public partial class App : Application
    {
        /// <summary>
        /// Created in OnStartup with this App. Inside this class the name hides
        /// Microsoft.Win32.Registry, so Registry.GetKeyValue always goes to Class_Registry.
        /// </summary>
        private Class_Registry Registry = null;
        //進入程式是否為DebugMode
        private bool DebugMode = false;
        //進入程式是否為Minimize
        private bool MinMode = false;
        //執行程式
        private Process process = new Process();
        //現在位置
        public string CurrentWorkPath = "";
        //Class_INI
        private Class_INI class_ini = null;
        //是否支援Hotkey
        private bool IsSupportHK = false;
        //是否HotKey執行中
        private bool HotKeyIsRunning = false;
        //是否MUAC執行中
        private bool MuacIsRunning = false;
        /// <summary>
        /// Calls from here to the end are ordered: service handshake, hardware checks, hotkey
        /// launch, argument parsing, instance check, launch request, closing log lines.
        /// </summary>
        protected override void OnStartup(StartupEventArgs e)
        {
            Registry = new Class_Registry(this);
            // Set again inside the processor loop with the same value.
            CurrentWorkPath = AppDomain.CurrentDomain.BaseDirectory;
            // ExecuteCommand sends a custom control code to this service, and Windows accepts only
            // codes from 128 to 255 for that purpose.
            ServiceController serviceController = new ServiceController("GamingApp_Service");
            //設定Class_INI物件
            class_ini = new Class_INI(Path.GetPathRoot(Environment.GetFolderPath(System.Environment.SpecialFolder.System)) + "PELRAVEL\\GamingApp\\GamingApp.txt");
            //寫入Log
            class_ini.IniWriteValue("Log", "string", "---   SGaming start   ---");
            //等待服務啟動
            bool service_status = false;
            // This loop has no delay and no retry limit. The first command that succeeds ends it;
            // until then OnStartup stays here.
            while (service_status == false)
            {
                try
                {
                    //驅動程式啟動成功回應
                    serviceController.ExecuteCommand(208);
                    // Reached only when ExecuteCommand did not throw, meaning the service accepted
                    // the command.
                    service_status = true;
                }
                catch
                {
                    service_status = false;

                }
            }
            // Any exception from here on falls into the empty catch at the end, so control goes
            // straight to the final Environment.Exit.
            try
            {
                //寫入Log
                class_ini.IniWriteValue("Log", "string", "   ");

                //驅動程式啟動成功回應
                serviceController.ExecuteCommand(208);

                // Keeps the Name of the last processor that has a ProcessorId. If there is none,
                // it stays empty, which later counts as non-Intel.
                string processorName = "";

                //偵測CPU是否為Intel Skylake架構
                ManagementObjectSearcher searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_Processor");
                // On a machine with several processors, each one is checked, and a match on any of
                // them is enough.
                foreach (ManagementObject queryObj_processor in searcher.Get())
                {
                    if (queryObj_processor["ProcessorId"] != null)
                    {
                        CurrentWorkPath = AppDomain.CurrentDomain.BaseDirectory;

                        // Trimmed and upper-cased so the fixed-offset comparison below is not
                        // thrown off by spacing or letter case.
                        string processorId = queryObj_processor["ProcessorId"].ToString().Trim().ToUpper();

                        processorName = queryObj_processor["Name"].ToString();

                        // Compares the four characters at index 11. An id shorter than 15
                        // characters makes Substring throw, which sends control to the outer
                        // catch.
                        if ((processorId.Substring(11, 4).Equals("506E")) || (processorId.Substring(11, 4).Equals("906E")))
                        {
                            //驅動程式可執行Hotkey
                            IsSupportHK = true;

                            //寫入Log
                            class_ini.IniWriteValue("Log", "string", "Skylake check");

                            //驅動程式啟動成功回應
                            serviceController.ExecuteCommand(208);
                        }
                    }
                }
                //偵測主機板型號是否支援Hotkey
                searcher = new ManagementObjectSearcher("root\\CIMV2", "SELECT * FROM Win32_BaseBoard");
                // A board whose Product is null makes ToString throw, and control then ends in the
                // outer catch.
                foreach (ManagementObject queryObj_board in searcher.Get())
                {
                    string MB_Product = queryObj_board["Product"].ToString();

                    //驅動程式可執行Hotkey
                    if (MB_Product.IndexOf("MS-7A20") >= 0 || MB_Product.IndexOf("MS-7A21") >= 0)
                    {
                        // IsSupportHK is only ever set to true in these checks, never cleared, so
                        // one match from any processor or board check is enough.
                        IsSupportHK = true;

                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "MS-7A20 or MS-7A21 check");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);
                    }

                    //驅動程式可執行Hotkey
                    if (MB_Product.IndexOf("X299") >= 0)
                    {
                        // Matches X299 anywhere in the product string, independent of the MS-
                        // model checks above.
                        IsSupportHK = true;

                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "X299 check");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);
                    }

                    //驅動程式可執行Hotkey
                    if (MB_Product.IndexOf("Z370") >= 0)
                    {
                        // The board checks are separate ifs, not else-ifs, so one product string
                        // can log more than one check line.
                        IsSupportHK = true;

                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "Z370 check");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);
                    }

                    // Applies only when the recorded processor name lacks "Intel", including the
                    // empty-name case.
                    if (processorName.IndexOf("Intel") < 0)
                    {
                        // "7A" also matches products such as MS-7A20. Unlike the branches above,
                        // this one writes no log line and sends no command.
                        if ((MB_Product.IndexOf("7992") >= 0) || (MB_Product.IndexOf("7A") >= 0) || (MB_Product.IndexOf("7B") >= 0))
                        {
                            // Enables the hotkey without the log line and service command that the
                            // other matches send.
                            IsSupportHK = true;
                        }
                    }
                }
                //驅動程式是否要執行補單
                serviceController.ExecuteCommand(207);

                //等待驅動程式補單
                Thread.CurrentThread.Join(1200);

                //判斷是否已有GamingHotkey執行中
                try
                {
                    // Returns an empty array when no such process exists, and HotKeyIsRunning then
                    // stays false.
                    Process[] myProcess = Process.GetProcessesByName("GamingHotkey");
                    // This loop variable hides the process field for the rest of the loop.
                    foreach (Process process in myProcess)
                    {
                        // Reading Handle can throw when the process cannot be opened, for example
                        // one running under another account. That case goes to the catch below
                        // instead of setting HotKeyIsRunning.
                        if (process.Handle != IntPtr.Zero)
                        {
                            // Any one instance with a usable handle is enough to skip the hotkey
                            // launch below.
                            HotKeyIsRunning = true;
                        }
                    }
                }
                catch
                {
                    //寫入Log
                    class_ini.IniWriteValue("Log", "string", "GamingHotkey catch : GamingHotkey is running");

                    //驅動程式啟動成功回應
                    serviceController.ExecuteCommand(208);

                    //寫入Log
                    class_ini.IniWriteValue("Log", "string", "Kill GamingHotkey");

                    //驅動程式要求關閉其他MSI程式
                    serviceController.ExecuteCommand(208);

                    //等待GamingHotkey關閉
                    Thread.CurrentThread.Join(1000);
                }

                //判斷是否要執行GamingHotkey
                if (((IsSupportHK == true) && HotKeyIsRunning == false) && Registry.GetKeyValue("", "UpdateFW") == "0")
                {
                    //寫入Log
                    class_ini.IniWriteValue("Log", "string", "Run GamingHotkey");

                    //驅動程式啟動成功回應
                    serviceController.ExecuteCommand(208);

                    //驅動程式要求準備開啟GamingHotkey
                    serviceController.ExecuteCommand(212);

                    // The process list is read again each round until GamingHotkey shows up. Count
                    // caps the wait at 100 rounds of 100 ms. Any exception ends the wait without an
                    // error.
                    int Count = 0;
                    // Reading Handle inside Any can throw for the same reason as above. The empty
                    // catch then ends the wait early.
                    try
                    {
                        // Any stops at the first instance with a usable handle, so one visible
                        // GamingHotkey ends the wait.
                        while (!Process.GetProcessesByName("GamingHotkey").Any(process => process.Handle != IntPtr.Zero) && Count <= 100)
                        {
                            Count++;
                            // Joining the current thread with a timeout blocks it for that long,
                            // as a sleep would.
                            Thread.CurrentThread.Join(100);
                        }
                    }
                    catch
                    {

                    }
                }


                //判斷程式開啟進入模式debug
                if (e.Args != null && e.Args.Length == 1 && e.Args[0].Equals("--debug" + DateTime.Now.ToString("MM")))
                {
                    //判斷程式開啟進入模式debug
                    DebugMode = true;
                }
                else
                {
                    //判斷程式開啟進入模式Minimize
                    if (e.Args != null && e.Args.Length == 1 && e.Args[0].Equals("--min"))
                    {
                        // Checked only when the debug argument did not match, and only with
                        // exactly one argument. For example, "--min --x" leaves both modes off.
                        // The debug argument carries the two-digit current month: in March it is
                        // "--debug03".
                        MinMode = true;
                    }
                }
                //確認啟動之前沒有別的程式在執行
                OperatingSystem os_version = Environment.OSVersion;
                // Major and minor come from Environment.OSVersion, which reports 5.x, 6.0 and 6.1
                // for XP, Vista and Windows 7, and 6.2 and 6.3 for Windows 8 and 8.1.
                int os_version_Major = os_version.Version.Major;
                int os_version_Minor = os_version.Version.Minor;

                // The first three characters of WINDIR give the system drive root. For example,
                // C:\Windows becomes C:\PELRAVEL\.
                string systemPath = Environment.GetEnvironmentVariable("WINDIR").Substring(0, 3) + "PELRAVEL\\";

                //確認路徑是否存在
                if (!Directory.Exists(systemPath))
                {
                    // MUN.txt is written into this folder later, and StreamWriter throws if the
                    // directory is missing.
                    Directory.CreateDirectory(systemPath);
                }

                // On these versions, any running process named GamingAPP, whoever owns it, makes
                // this launcher send 204 and exit.
                if (os_version_Major == 5 || (os_version_Major == 6 && (os_version_Minor == 0 || os_version_Minor == 1)))
                {
                    // Matches by process name only, across all sessions.
                    Process[] GamingAPP_MuacProcess = Process.GetProcessesByName("GamingAPP");
                    // If no GamingAPP is running, execution continues to the launch request below.
                    if (GamingAPP_MuacProcess.Length > 0)
                    {
                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "GamingAPP is running, send 204");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);

                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "---   SGaming End   ---");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);

                        //寫入Log
                        class_ini.IniWriteValue("Log", "string", "   ");

                        //驅動程式啟動成功回應
                        serviceController.ExecuteCommand(208);

                        //驅動程式通知MUAC要求關閉程式
                        serviceController.ExecuteCommand(204);

                        //關閉此程式
                        Environment.Exit(0);
                    }
                }
                else
                {
                    // Any version outside 5.x and 6.0 to 6.3 reaches the final else and exits
                    // without a launch request.
                    if (os_version_Major == 6 && (os_version_Minor == 2 || os_version_Minor == 3))
                    {
                        // Holds only the name of the last user who passed this check, because the
                        // file is deleted and rewritten each time.
                        string UserNameFile = systemPath + "MUN.txt";

                        string[] Username = System.Security.Principal.WindowsIdentity.GetCurrent().Name.Split('\\');

                        string User = "";
                        // Empty when the registry has no value for this user. In that case the
                        // process match is skipped and the launch goes ahead.
                        string UserProcessId = "";
                        //讀取Process('GamingAPP.exe') ID
                        Process[] GamingAPP_MuacProcess = Process.GetProcessesByName("GamingAPP");

                        // Any name that does not split into exactly two parts exits without
                        // sending a launch command.
                        if (Username != null && Username.Length == 2)
                        {
                            // Only the part after the backslash is used as the registry value
                            // name, so the domain is dropped.
                            User = Username[1];

                            // An empty user part, as from "DOMAIN\", also exits.
                            if (!string.IsNullOrEmpty(User))
                            {
                                // With an empty KeyPath, Class_Registry reads from the GamingAPP
                                // root followed by a trailing backslash. A missing key or value
                                // yields an empty string.
                                UserProcessId = Registry.GetKeyValue("", User);

                                //判斷此使用者的Process ID是否存在
                                if (!string.IsNullOrEmpty(UserProcessId))
                                {
                                    //讀取目前Process('GamingAPP.exe') ID

                                    foreach (Process p in GamingAPP_MuacProcess)
                                    {
                                        //若Process ID相同，則代表此Default登入已有另一個Console存在．需關閉此登入的Console
                                        if (p.Id.ToString().Equals(UserProcessId))
                                        {



                                            //寫入Log
                                            class_ini.IniWriteValue("Log", "string", "GamingAPP is running, send 204");

                                            //驅動程式啟動成功回應
                                            serviceController.ExecuteCommand(208);

                                            //寫入Log
                                            class_ini.IniWriteValue("Log", "string", "---   SGaming End   ---");

                                            //驅動程式啟動成功回應
                                            serviceController.ExecuteCommand(208);

                                            //寫入Log
                                            class_ini.IniWriteValue("Log", "string", "   ");

                                            //驅動程式啟動成功回應
                                            serviceController.ExecuteCommand(208);

                                            //驅動程式通知MUAC要求關閉程式
                                            serviceController.ExecuteCommand(204);
                                            //關閉程式
                                            Environment.Exit(0);
                                        }

                                    }
                                }
                                //刪除舊的記錄，存入目前使用者名稱
                                if (File.Exists(UserNameFile))
                                    File.Delete(UserNameFile);

                                // Written before the launch request, so the name is stored even if
                                // the later service commands fail.
                                using (StreamWriter outputFile = new StreamWriter(UserNameFile))
                                {
                                    outputFile.WriteLine(User);
                                }
                            }
                            else
                            {
                                //關閉程式
                                Environment.Exit(0);
                            }


                        }
                        else
                        {
                            //關閉程式
                            Environment.Exit(0);
                        }
                    }
                    else
                    {
                        //關閉程式
                        Environment.Exit(0);
                    }
                }

                // Launch requests go only to a service that reports Running. Otherwise only the
                // closing log lines are written.
                if (serviceController != null)
                {

                    // Status is read again at this point, after the earlier commands, rather than
                    // taken from the startup handshake.
                    if (serviceController.Status == ServiceControllerStatus.Running)
                    {
                        //DebugMode
                        if (DebugMode == true)
                        {
                            //驅動程式啟動成功回應
                            serviceController.ExecuteCommand(201);


                        }
                        else
                        {
                            //MinMode
                            if (MinMode == true)
                            {
                                //寫入Log
                                class_ini.IniWriteValue("Log", "string", "start Min Mode");

                                //驅動程式啟動成功回應
                                serviceController.ExecuteCommand(208);

                                //驅動程式啟動成功回應
                                serviceController.ExecuteCommand(209);
                            }
                            else
                            {
                                //寫入Log
                                class_ini.IniWriteValue("Log", "string", "start Normal Mode");

                                //驅動程式啟動成功回應
                                serviceController.ExecuteCommand(208);

                                //驅動程式啟動成功回應
                                serviceController.ExecuteCommand(202);
                            }
                        }
                    }
                }

                //寫入Log
                class_ini.IniWriteValue("Log", "string", "---   SGaming End   ---");

                //驅動程式啟動成功回應
                serviceController.ExecuteCommand(208);

                //寫入Log
                class_ini.IniWriteValue("Log", "string", "   ");

                //驅動程式啟動成功回應
                serviceController.ExecuteCommand(208);
            }
            catch
            {
            }
            // Reached both after a normal run and after any caught exception. Because this ends
            // the process, the application shows no window of its own.
            Environment.Exit(0);
        }
    }
}
