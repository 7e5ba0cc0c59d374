/*
 * Hosts the telephony ActiveX control and turns its pipe-delimited event strings into call records
 * sent to the REST server, alongside buttons for login, logout and account upkeep. A ring event
 * stores a RingEventTracer in the shared dictionary under CHANNEL plus RECHANNEL and POSTs a make
 * record. A channel-list event with the same key fills in the second leg's fields. A channel-out
 * event POSTs a hang-up record with result 200 or 202 and removes the key. SetMakeApi,
 * SetHangupApi and SetUpHttpClient must run before call events arrive, since the handlers use
 * those values directly.
 */
using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Runtime.InteropServices.ComTypes;
using System.Windows.Forms;

using AxLGUBASEOPENAPILib;
using log4net;

namespace DiningManagerLg
{
    public partial class MainForm : Form
    {
        /// <summary>
        /// Same logger name as DMHttpClient; logging in this class goes through DMHttpClient.Log,
        /// which writes to that logger.
        /// </summary>
        private static readonly ILog log = LogManager.GetLogger("MainForm");

        /// <summary>
        /// Created by SetUpHttpClient. The account methods create it when it is null, but the event
        /// handlers use it directly and need it to exist already.
        /// </summary>
        private DMHttpClient httpClient;

        /// <summary>
        /// Relative endpoint paths for call start and call end, passed unchanged to DMHttpClient.
        /// </summary>
        private string makeApi;
        private string hangupApi;

        private string cpAuthKey;
        private bool isKickOutOnLogin;
        /// <summary>
        /// Static, so it is shared by every MainForm instance; an entry lives from its ring event
        /// until the matching channel-out event removes it.
        /// </summary>
        private static Dictionary<string, RingEventTracer> _dicCallKeys = new Dictionary<string, RingEventTracer>();

        /// <summary>
        /// PreserveSig = false makes a failing HRESULT from LoadTypeLib surface as a thrown
        /// exception instead of a return value.
        /// </summary>
        [DllImport("oleaut32.dll", EntryPoint = "LoadTypeLib", ExactSpelling = true, CharSet = CharSet.Unicode, PreserveSig = false)]
        private static extern IntPtr LoadTypeLib(string fileName, out ITypeLib typeLib);

        /// <summary>
        /// Pre-fills the login boxes from DiningManager.ID and PASSWORD, which Program.Main loads
        /// from the saved user file, and logs the control's product name and version.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
            this.textBoxId.Text = DiningManager.ID;
            this.textBoxPassword.Text = DiningManager.PASSWORD;
            string productName = this.axLGUBaseOpenApi1.ProductName;
            DMHttpClient.Log(productName);
            string productVersion = this.axLGUBaseOpenApi1.ProductVersion;
            DMHttpClient.Log(productVersion);
        }

        public void SetUpHttpClient()
        {
            this.httpClient = new DMHttpClient();
            DMHttpClient.Log(string.Format("Host => {0}:{1}", DiningManager.url, DiningManager.port));
        }

        public void SetMakeApi(string makeApi)
        {
            this.makeApi = makeApi;
        }

        public void SetHangupApi(string hangupApi)
        {
            this.hangupApi = hangupApi;
        }

        public void SetCpAuthKey(string cpAuthKey)
        {
            this.cpAuthKey = cpAuthKey;
        }

        public void SetKickOutOnLogin(bool isKickOutOnLogin)
        {
            this.isKickOutOnLogin = isKickOutOnLogin;
        }

        /// <summary>
        /// Logs the attempt and the boolean returned by the control's LoginServer, then returns
        /// that boolean unchanged.
        /// </summary>
        public bool LGULogin(int mode, string id, string password)
        {
            DMHttpClient.Log(string.Format("Trying Login : {0}", id));
            bool loginResult = this.axLGUBaseOpenApi1.LoginServer(id, password, "");
            DMHttpClient.Log(string.Format("Login Result : {0}", loginResult));
            if (!loginResult)
            {
                DMHttpClient.Log($"LGU OpenAPI - Login Server Failed.");
            }
            else
            {
                DMHttpClient.Log($"LGU OpenAPI - Login Server Successfully.");
            }
            return loginResult;
        }

        public void Logout()
        {
            DMHttpClient.Log($"logout");
            this.axLGUBaseOpenApi1.DisconnectServer();
        }

        /// <summary>
        /// Shows instructions, then opens the password reset page in the default browser; always
        /// returns 1.
        /// </summary>
        public int RegisterPassword()
        {
            MessageBox.Show("https://centrex.uplus.co.kr/ 페이지에서 [비밀번호초기화]를 이용하여 패스워드를 생성합니다.\n\n[아이디] 입력란에 [전화번호]를 입력하고,\n[비밀번호 초기화]버튼을 클릭하여 변경합니다.\n\n확인을 누르면 비밀번호 초기화 페이지로 이동 합니다.");
            System.Diagnostics.Process.Start("http://centrex.uplus.co.kr/");
            return 1;
        }

        /// <summary>
        /// Shows the same instructions as RegisterPassword and opens the same page in the default
        /// browser.
        /// </summary>
        public void FindPassword(int nServer)
        {
            MessageBox.Show("https://centrex.uplus.co.kr/ 페이지로 이동하여 패스워드를 변경합니다.\n\n[아이디] 입력란에 [전화번호]를 입력하고,\n[비밀번호 초기화]버튼을 클릭하여 변경합니다.\n\n확인을 누르면 비밀번호 초기화 페이지로 이동 합니다.");
            System.Diagnostics.Process.Start("http://centrex.uplus.co.kr/");
        }

        /// <summary>
        /// Because this is async void, the caller regains control at the first await and cannot
        /// observe the result or any exception from the request.
        /// </summary>
        public async void RefreshAccount(string phoneNo, string storeNo)
        {
            if (this.httpClient == null)
            {
                this.SetUpHttpClient();
            }

            await this.httpClient.RefreshAccount(phoneNo, storeNo);
        }

        /// <summary>
        /// Sends the ID and PASSWORD currently held in DiningManager, so the button handler copies
        /// the text boxes there first.
        /// </summary>
        public async void SaveAccount()
        {
            DMHttpClient.Log("Password changed");
            if (this.httpClient == null)
            {
                this.SetUpHttpClient();
            }

            await this.httpClient.SaveAccount(DiningManager.STORE_PHONE, DiningManager.ID, DiningManager.PASSWORD);
        }

        /// <summary>
        /// Fields are separated by '|' and each holds name:value; the value read is the text
        /// between the first and second colon. Example: fields "CHANNEL:A" and "RECHANNEL:B" at
        /// indexes 2 and 3 give ringKey "AB".
        /// </summary>
        private void AxLGUBaseOpenApi1_SendRingEvent(object sender, _DLGUBaseOpenApiEvents_SendRingEventEvent e)
        {
            DMHttpClient.Log($"LGU+ SendRingEvent : " + e.bstrRingEvent);
            // An empty string ends handling here; a non-empty string with too few fields is logged
            // in the else branch instead.
            if(e.bstrRingEvent == string.Empty)
                return;
            string[] splitedArray = e.bstrRingEvent.Split('|');
            // Nine fields are needed because indexes 1 to 8 are read; any extra fields are
            // ignored.
            if (splitedArray.Length >= 9)
            {
                RingEventTracer ringEvent = new RingEventTracer();
                ringEvent.EVENTNAME = "RINGEVENT";
                ringEvent.ISDIAL = splitedArray[1].Split(':')[1];
                ringEvent.CHANNEL = splitedArray[2].Split(':')[1];
                ringEvent.RECHANNEL = splitedArray[3].Split(':')[1];
                ringEvent.INEXTEN = splitedArray[4].Split(':')[1];
                ringEvent.AGENT = splitedArray[5].Split(':')[1];
                ringEvent.ATXFER = splitedArray[6].Split(':')[1];
                ringEvent.CALLERID = splitedArray[7].Split(':')[1];
                ringEvent.UNIQUEID = splitedArray[8].Split(':')[1];
                string ringKey = ringEvent.CHANNEL + ringEvent.RECHANNEL;
                // Dictionary.Add throws when the key is already present, so a second ring with the
                // same CHANNEL and RECHANNEL before its channel-out makes this handler throw.
                _dicCallKeys.Add(ringKey, ringEvent);

                Call call = new Call
                {
                    caller = ringEvent.CALLERID,
                    callee = ringEvent.INEXTEN,
                    clSeq = ringKey,
                    miSeq = "",
                    result = ""
                };
                // The response is discarded, and this thread waits until the server answers
                // because MakeCallAsync blocks on the request.
                this.httpClient.MakeCallAsync(this.makeApi, call);
            } else
            {
                DMHttpClient.Log("Unhandled SendRingEvent: " + e.bstrRingEvent);
            }

        }

        /// <summary>
        /// Handles only strings whose first field is LOGINRESULT and that have at least five
        /// fields; the value of the third field is stored in DiningManager.STORE_PHONE_EXTEN.
        /// </summary>
        private void AxLGUBaseOpenApi1_SendLoginResultEvent(object sender, _DLGUBaseOpenApiEvents_SendLoginResultEventEvent e)
        {
            DMHttpClient.Log($"LGU+ SendLoginResultEvent: " + e.bstrLoginResult);
            string[] splitedArray = e.bstrLoginResult.Split('|');
            if (splitedArray.Length >= 5 && "LOGINRESULT".Equals(splitedArray[0]))
            {
                string result_code = splitedArray[1].Split(':')[1];
                string packlogin_yn = splitedArray[2].Split(':')[1];
                DiningManager.STORE_PHONE_EXTEN = packlogin_yn;
                string userid = splitedArray[3].Split(':')[1];
                string exten = splitedArray[4].Split(':')[1];
            }
        }

        private void AxLGUBaseOpenApi1_SendChannelListEvent(object sender, _DLGUBaseOpenApiEvents_SendChannelListEventEvent e)
        {
            DMHttpClient.Log($"LGU+ SendChannelListEvent: " + e.bstrChannelList);
            string[] splitedArray = e.bstrChannelList.Split('|');
            // The key is field 2 followed by field 1, the reverse of the ring-event order, so it
            // matches a tracer when field 2 here carries the ring's CHANNEL and field 1 its
            // RECHANNEL.
            string ringKey = splitedArray[2].Split(':')[1] + splitedArray[1].Split(':')[1];
            // 'key' is a combination of the 'channel' and the 'rechannel', this RING-event key is shared by the CHANNELLIST-event
            RingEventTracer track = null;
            // An unmatched key is ignored; for a match, indexes up to 7 are read (index 5 is
            // skipped), so the string needs at least eight fields.
            if (_dicCallKeys.TryGetValue(ringKey, out track))
            {
                track.CHANNEL1 = splitedArray[1].Split(':')[1];
                track.CHANNEL2 = splitedArray[2].Split(':')[1];
                track.CALLER1ID = splitedArray[3].Split(':')[1];
                track.CALLER2ID = splitedArray[4].Split(':')[1];
                track.UNIQUEID1 = splitedArray[6].Split(':')[1];
                track.UNIQUEID2 = splitedArray[7].Split(':')[1];
                DMHttpClient.Log($"LGU+ SendChannelListEvent: RingEventTracer updated.");
            }
        }

        /// <summary>
        /// The key here is field 1 followed by field 2, the same order as in the ring event. It is
        /// removed at the end whether or not it matched, and Remove does nothing for a missing key.
        /// </summary>
        private void AxLGUBaseOpenApi1_SendChannelOutEvent(object sender, _DLGUBaseOpenApiEvents_SendChannelOutEventEvent e)
        {
            DMHttpClient.Log($"LGU+ SendChannelOutEvent: " + e.bstrChannelOut);
            string[] splitedArray = e.bstrChannelOut.Split('|');
            string ringKey = splitedArray[1].Split(':')[1] + splitedArray[2].Split(':')[1];
            RingEventTracer ringTrace = null;
            if(_dicCallKeys.TryGetValue(ringKey, out ringTrace))
            {
                Call call = new Call
                {
                    caller = ringTrace.CALLERID,
                    callee = ringTrace.INEXTEN,
                    clSeq = ringKey,
                    miSeq = "",
                    result = ""
                };
                // Result is 200 when the ring's UNIQUEID equals the UNIQUEID1 recorded from the
                // channel-list event, and 202 otherwise.
                if (ringTrace.UNIQUEID.Equals(ringTrace.UNIQUEID1))
                {
                    call.result = "200";
                }
                else
                {
                    call.result = "202";
                }
                DMHttpClient.Log($"SendChannelOutEvent: HangUpCallAsync with result code " + call.result);
                // As in the ring handler, this thread waits for the server reply and the reply is
                // ignored.
                this.httpClient.HangUpCallAsync(this.hangupApi, call);
            }else {
                DMHttpClient.Log("Unhandled SendChannelOutEvent: " + e.bstrChannelOut);
            }
            _dicCallKeys.Remove(ringKey);
        }

        /// <summary>
        /// Copies the text boxes into DiningManager before logging in, so a later SaveAccount sends
        /// the same credentials.
        /// </summary>
        private void ButtonLogin_Click(object sender, EventArgs e)
        {
            DiningManager.ID = this.textBoxId.Text;
            DiningManager.PASSWORD = this.textBoxPassword.Text;
            this.LGULogin(DiningManager.mode, DiningManager.ID, DiningManager.PASSWORD);
        }

        private void ButtonLogout_Click(object sender, EventArgs e)
        {
            this.Logout();
        }

        /// <summary>
        /// SaveAccount reads DiningManager.ID and PASSWORD, so they are updated from the boxes
        /// first.
        /// </summary>
        private void ButtonSaveAccount_Click(object sender, EventArgs e)
        {
            DiningManager.ID = this.textBoxId.Text;
            DiningManager.PASSWORD = this.textBoxPassword.Text;
            this.SaveAccount();
        }

        /// <summary>
        /// Uses the store phone and number that Program.Main loads from the user file when that
        /// file exists.
        /// </summary>
        private void ButtonRefreshAccount_Click(object sender, EventArgs e)
        {
            this.RefreshAccount(DiningManager.STORE_PHONE, DiningManager.STORE_NO);
        }

        private void ButtonRegisterPassword_Click(object sender, EventArgs e)
        {
            this.RegisterPassword();
        }

        private void ButtonFindPassword_Click(object sender, EventArgs e)
        {
            // DiningManager.mode comes from the config's debug flag: 0 when debug is true, 1
            // otherwise.
            this.FindPassword(DiningManager.mode);
        }

    }
}
