/*
 * Wraps HTTP traffic to the configured REST host. It posts call-start and call-end records as
 * JSON, fetches account data and saves it to a per-user file, and writes log lines that can also
 * be posted to the server. Base addresses are built from DiningManager.protocal, url and port, so
 * those static values must be set before a DMHttpClient is constructed or before Log is asked to
 * send. Every request method blocks on .Result for the HTTP reply and sends a client_version
 * header of "L." plus UpdaterOfSelf.APP_VERSION.
 */
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using System;
using System.Text;
using System.Threading.Tasks;
using log4net;

namespace DiningManagerLg
{
    class DMHttpClient
    {
        /// <summary>
        /// Uses the logger name "MainForm", so lines written here and lines written from MainForm
        /// go to one logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("MainForm");
        /// <summary>
        /// Per-instance client whose base address is fixed in the constructor; each request method
        /// rewrites its default headers before sending.
        /// </summary>
        private System.Net.Http.HttpClient client = new System.Net.Http.HttpClient();
        /// <summary>
        /// Static client used only by Log, which replaces it with a freshly built client each time
        /// a message is sent to the server.
        /// </summary>
        private static System.Net.Http.HttpClient logClient = new System.Net.Http.HttpClient();

        public DMHttpClient()
        {
            this.client.BaseAddress = new System.Uri(
                                               String.Format("{0}://{1}:{2}",
                                                             DiningManager.protocal,
                                                             DiningManager.url,
                                                             DiningManager.port));

            this.client.DefaultRequestHeaders.Accept.Clear();
            // Clear in each request method drops all default headers, including this Accept
            // header, so it only applies until the first request.
            this.client.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));

        }

        /// <summary>
        /// Serializes call to JSON, POSTs it to api relative to the base address and waits
        /// synchronously for the reply; the response is returned unread and its status is not
        /// checked here.
        /// </summary>
        public System.Net.Http.HttpResponseMessage MakeCallAsync(string api, Call call)
        {
            // Clear removes every default header, so client_version is added again on each request
            // and becomes the only default header sent.
            this.client.DefaultRequestHeaders.Clear();
            this.client.DefaultRequestHeaders.Add("client_version", "L." + UpdaterOfSelf.APP_VERSION);
            System.Net.Http.HttpResponseMessage response = this.client.PostAsync(api, new System.Net.Http.StringContent(JsonConvert.SerializeObject(call), System.Text.Encoding.UTF8, "application/json")).Result;
            return response;
        }

        /// <summary>
        /// Same request shape as MakeCallAsync: the Call JSON is POSTed to api and the reply is
        /// returned after a blocking wait; MainForm passes the hang-up endpoint and a result code
        /// inside call.
        /// </summary>
        public System.Net.Http.HttpResponseMessage HangUpCallAsync(string api, Call call)
        {
            this.client.DefaultRequestHeaders.Clear();
            this.client.DefaultRequestHeaders.Add("client_version", "L." + UpdaterOfSelf.APP_VERSION);
            System.Net.Http.HttpResponseMessage response = this.client.PostAsync(api, 
                                                             new System.Net.Http.StringContent(
                                                           JsonConvert.SerializeObject(call), 
                                                             System.Text.Encoding.UTF8, "application/json")).Result;

            return response;
        }

        /// <summary>
        /// Always writes message to the local log, and also POSTs it when toServer is true. Returns
        /// the server response, or null when nothing was sent or when any exception occurred,
        /// because the catch discards every error.
        /// </summary>
        public static System.Net.Http.HttpResponseMessage Log(string message, bool toServer = false)
        {
            try
            {
                log.Info(message);
                if (toServer)
                {
                    // Building a new client here means the base address and headers reflect the
                    // DiningManager host settings current at the time of the call.
                    logClient = new System.Net.Http.HttpClient();
                    logClient.BaseAddress = new System.Uri(
                                                    String.Format("{0}://{1}:{2}",
                                                                  DiningManager.protocal,
                                                                  DiningManager.url,
                                                                  DiningManager.port));

                    logClient.DefaultRequestHeaders.Clear();
                    logClient.DefaultRequestHeaders.Accept.Clear();
                    logClient.DefaultRequestHeaders.Accept.Add(new System.Net.Http.Headers.MediaTypeWithQualityHeaderValue("application/json"));
                    logClient.DefaultRequestHeaders.Add("client_version", "L." + UpdaterOfSelf.APP_VERSION);
                    // STORE_PHONE and STORE_NO go into the query string as they are, without URL
                    // escaping.
                    string api = $"/api/store/client/log.do?phone={DiningManager.STORE_PHONE}&no={DiningManager.STORE_NO}";
                    System.Net.Http.HttpResponseMessage response = logClient.PostAsync(api, 
                                                                     new System.Net.Http.StringContent(
                                                                   JsonConvert.SerializeObject(message), 
                                                                   System.Text.Encoding.UTF8, "application/json")).Result;
                    return response;
                }
                return null;
            } catch(Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Fetches account data for the phone, id and password, adds the password under the key
        /// "password", and overwrites the user file in the roaming AppData DiningManagerLg folder
        /// with the result. Program.Main reads the code, no, id and password keys back from that
        /// file on the next start. The file is written whatever status code the server returned.
        /// </summary>
        public async Task<System.Net.Http.HttpResponseMessage> SaveAccount(string phoneNo, string id, string password)
        {
            // call the /call/account api for taking user info (extension no)
            this.client.DefaultRequestHeaders.Clear();
            this.client.DefaultRequestHeaders.Add("client_version", "L." + UpdaterOfSelf.APP_VERSION);
            // id and password go through Uri.EscapeDataString, so characters such as & or = stay
            // inside their values; phoneNo is inserted as is.
            System.Net.Http.HttpResponseMessage response = this.client.GetAsync(string.Format("/api/call/account?phone={0}&id={1}&pw={2}", phoneNo, Uri.EscapeDataString(id), Uri.EscapeDataString(password))).Result;
            string message = await response.Content.ReadAsStringAsync();
            JObject json = JsonConvert.DeserializeObject<JObject>(message);
            // The stored password is the one passed in, and it replaces any password key the
            // server sent.
            json["password"] = password;
            message = json.ToString();

            // write user config file
            string userInfoFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + "DiningManagerLg";
            string userInfoFileName = userInfoFilePath + System.IO.Path.DirectorySeparatorChar + "user";
            // WriteAllText replaces the whole file, so keys from an earlier save that the server
            // no longer returns are lost.
            System.IO.File.WriteAllText(userInfoFileName, message, System.Text.Encoding.UTF8);

            return response;
        }

        /// <summary>
        /// Refreshes the stored account by store number instead of by credentials. The server JSON
        /// is written as returned, with no password key added, so the file keeps a password only if
        /// the server includes one.
        /// </summary>
        public async Task<System.Net.Http.HttpResponseMessage> RefreshAccount(string phoneNo, string storeNo)
        {
            this.client.DefaultRequestHeaders.Clear();
            this.client.DefaultRequestHeaders.Add("client_version", "L." + UpdaterOfSelf.APP_VERSION);
            System.Net.Http.HttpResponseMessage response = this.client.GetAsync(string.Format("/api/call/account?phone={0}&no={1}", phoneNo, storeNo)).Result;
            string message = await response.Content.ReadAsStringAsync();
            JObject json = JsonConvert.DeserializeObject<JObject>(message);
            // An empty body or a literal null deserializes to null; the file is then left
            // untouched and the response is still returned.
            if (json != null)
            {
                message = json.ToString();

                // write user config file
                string userInfoFilePath = System.Environment.GetFolderPath(System.Environment.SpecialFolder.ApplicationData) + System.IO.Path.DirectorySeparatorChar + "DiningManagerLg";
                string userInfoFileName = userInfoFilePath + System.IO.Path.DirectorySeparatorChar + "user";
                System.IO.File.WriteAllText(userInfoFileName, message, System.Text.Encoding.UTF8);
            }
            return response;
        }
    }
}
