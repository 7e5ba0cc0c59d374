/*
 * Starts the application. It restores saved account values from the user file, refuses a second
 * running copy unless launched with patchUpdater, and waits briefly for a network. It then starts
 * a background connectivity watcher, loads host, API and auth settings from config.xml into
 * DiningManager, runs update checks and hands control to manager.Run. Host settings must be loaded
 * before any DMHttpClient is built, since its constructor reads them. A config error logs the
 * message and ends the process.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.InteropServices.ComTypes;
using System.Security.Principal;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Forms;
using System.Xml;
using log4net;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace DiningManagerLg
{
    class Program
    {
        private static readonly ILog log = LogManager.GetLogger(typeof(Program).Name);

        /// <summary>
        /// True when the first argument is patchUpdater; a launch with that argument skips the
        /// single-instance check.
        /// </summary>
        public static bool IS_PATCH_UPDATER = false;
        /// <summary>
        /// Written by the background watcher: reset to 0 on each successful probe and increased on
        /// each failure.
        /// </summary>
        public static int NETWORK_FAIL_COUNT = 0;
        public static DiningManager manager;
        public static XmlDocument CONFIG_DOC;
        public static string CONFIG_PATH;
        /// <summary>
        ///  The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            // This is the file written by DMHttpClient.SaveAccount or RefreshAccount. Its code,
            // no, id and password keys seed the DiningManager statics, and a missing key yields
            // null.
            string userInfoPath = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + "DiningManagerLg" + System.IO.Path.DirectorySeparatorChar + "user";
            if (File.Exists(userInfoPath))
            {
                JObject o = JsonConvert.DeserializeObject<JObject>(File.ReadAllText(userInfoPath));
                DiningManager.STORE_PHONE = o.Value<string>("code");
                DiningManager.STORE_NO = o.Value<string>("no");
                DiningManager.ID = o.Value<string>("id");
                DiningManager.PASSWORD = o.Value<string>("password");
            }

            if (args.Length != 0 && args[0] == "patchUpdater")
            {
                IS_PATCH_UPDATER = true;
            }
            else
            {
                // The current process is counted too, so a length above 1 means another process
                // with the same name is running.
                Process[] processCollection = Process.GetProcessesByName("DiningManagerLg");
                if (processCollection.Length > 1)
                {
                    System.Windows.Forms.MessageBox.Show("DiningManagerLg already executed...", "Information", System.Windows.Forms.MessageBoxButtons.OK, System.Windows.Forms.MessageBoxIcon.Information);
                    Application.Exit();
                    return;
                }
            }

            // Polls every 500 ms. After 21 failed checks, about 10.5 seconds, the loop gives up
            // with the counter at 21, which later skips the update check.
            int networkWaitingTimer = 0;
            while (!System.Net.NetworkInformation.NetworkInterface.GetIsNetworkAvailable())
            {
                Thread.Sleep(500);
                networkWaitingTimer++;
                if (networkWaitingTimer > 20)
                {
                    DMHttpClient.Log("Network is not available... Update Canceld...");
                    break;
                }
            }

            // Runs for the life of the process: every 10 seconds it opens a fixed address, and any
            // exception counts as a failure.
            Task.Factory.StartNew(() =>
            {
                while (true)
                {
                    Thread.Sleep(10000);
                    try
                    {
                        using (System.Net.WebClient client = new System.Net.WebClient())
                        {
                            using (client.OpenRead("http://www.connectivity-check.example"))
                            {
                                NETWORK_FAIL_COUNT = 0;
                            }
                        }
                    }
                    catch
                    {
                        NETWORK_FAIL_COUNT++;
                        // Eleven consecutive failures, at least about 110 seconds, raise an error
                        // box. This thread waits inside MessageBox.Show until the box is closed,
                        // and closing it resets the count.
                        if (NETWORK_FAIL_COUNT > 10)
                        {
                            DialogResult dialogResult = MessageBox.Show("네트워크가 원할하지 않습니다.\n연결상태를 확인하십시오", "심각", MessageBoxButtons.OK, MessageBoxIcon.Error);
                            if (dialogResult == DialogResult.OK)
                            {
                                NETWORK_FAIL_COUNT = 0;
                            }
                        }
                    }
                }
            });

            manager = new DiningManager();
            try
            {
                CONFIG_DOC = new XmlDocument();
                CONFIG_PATH = Environment.GetFolderPath(Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + "DiningManagerLg\\config.xml";
                CONFIG_DOC.Load(CONFIG_PATH);
                // Each setting is an add element with key and value attributes. A missing section,
                // element or attribute throws NullReferenceException, and an unparsable value
                // throws from Convert; the catch below handles both.
                XmlNode hostSection = CONFIG_DOC.SelectSingleNode("/configuration/restHostSection");
                bool secured = System.Convert.ToBoolean(
                                    hostSection.SelectSingleNode("./add[@key='secured']").Attributes["value"].Value);
                string url = hostSection.SelectSingleNode("./add[@key='url']").Attributes["value"].Value;
                int port = System.Convert.ToInt32(
                                    hostSection.SelectSingleNode("./add[@key='port']").Attributes["value"].Value);

                DiningManager.url = url;
                DiningManager.port = port;
                DiningManager.protocal = secured ? "https" : "http";

                XmlNode apiSection = CONFIG_DOC.SelectSingleNode("/configuration/restApiSection");
                string makeApi = apiSection.SelectSingleNode("./add[@key='make']").Attributes["value"].Value;
                string hangupApi = apiSection.SelectSingleNode("./add[@key='hangup']").Attributes["value"].Value;
                manager.SetMakeApi(makeApi);
                manager.SetHangupApi(hangupApi);

                XmlNode authSection = CONFIG_DOC.SelectSingleNode("/configuration/lgAuthSection");
                string authToken = authSection.SelectSingleNode("./add[@key='authToken']").Attributes["value"].Value;
                DiningManager.AUTH_TOKEN = authToken;
                bool kickout = System.Convert.ToBoolean(
                                    authSection.SelectSingleNode("./add[@key='kickout']").Attributes["value"].Value);
                bool autoLogin = System.Convert.ToBoolean(
                                    authSection.SelectSingleNode("./add[@key='autoLogin']").Attributes["value"].Value);
                // A debug value of true maps to mode 0, and false maps to mode 1.
                int mode = System.Convert.ToBoolean(
                                        authSection.SelectSingleNode("./add[@key='debug']").Attributes["value"].Value) ? 0 : 1;
                DiningManager.mode = mode;
                manager.SetKickOutOnLogin(kickout);
                manager.SetAutoLogin(autoLogin);

            } catch (Exception e)
            {
                log.Error(e.Message);
                // Stops the process before the update checks and manager.Run.
                Environment.Exit(0);
            }
            
            // Runs only when the network came up within the wait. It checks once now and once more
            // after 10,800,000 ms (three hours); the delayed check runs a single time, not
            // repeatedly.
            if(networkWaitingTimer <= 20)
            {
                CheckUpdate();
                Task.Factory.StartNew(() =>
                {
                    Thread.Sleep(10800000);
                    CheckUpdate();
                });
            }

            manager.Run();
        }

        private static void OnErrorDataReceived(object sender, DataReceivedEventArgs e)
        {

        }

        private static void OnOutputDataReceived(object sender, DataReceivedEventArgs e)
        {

        }

        /// <summary>
        /// Returns true only when the current Windows identity is in the built-in Administrators
        /// role.
        /// </summary>
        public static bool IsAdministrator()
        {
            WindowsIdentity identity = WindowsIdentity.GetCurrent();
            WindowsPrincipal principal = new WindowsPrincipal(identity);
            return principal.IsInRole(WindowsBuiltInRole.Administrator);
        }

        private static void CheckUpdate()
        {
            try
            {
                DMHttpClient.Log("Checking for DiningManagerLg update");
                // UpdateUpdater runs before UpdateApp, so an exception from the first skips the
                // second; any error is logged with its stack trace and not rethrown.
                UpdaterOfSelf.UpdateUpdater();
                UpdaterOfSelf.UpdateApp();
            }
            catch (Exception ex)
            {
                log.Error(ex.Message + ":" + ex.StackTrace);
            }
        }

        public static void LoadConfig()
        {
        }
    }
}
