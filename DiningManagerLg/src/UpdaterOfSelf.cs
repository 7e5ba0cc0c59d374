/*
 * Starts the separate updater executable from the application folder. When
 * Program.IS_PATCH_UPDATER is set, it can first replace that executable with the copy served under
 * /dist/lgu/ on the configured server. APP_VERSION is the assembly version cut to three parts,
 * such as 1.0.0.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Reflection;

namespace DiningManagerLg
{
    class UpdaterOfSelf
    {
        private static readonly string UPDATER_FILE_NAME = "DiningManagerLgUpdater.exe";

        public static readonly string APP_VERSION = Assembly.GetExecutingAssembly().GetName().Version.ToString(3);

        public static void UpdateApp()
        {
            Process.Start(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UPDATER_FILE_NAME));
        }

        public static void UpdateUpdater()
        {
            if (!Program.IS_PATCH_UPDATER)
            {
                return;
            }
            string updaterUrl = string.Format("{0}://{1}:{2}/dist/lgu/{3}", DiningManager.protocal, DiningManager.url, DiningManager.port, UPDATER_FILE_NAME);
            DMHttpClient.Log("Updating updater from " + updaterUrl);
            using (WebClient client = new WebClient())
            {
                // Overwrites the updater next to the application; a failed download throws a
                // WebException out of this method.
                client.DownloadFile(updaterUrl, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, UPDATER_FILE_NAME));
            }
        }
    }
}
