/*
 * Static fields hold the server address, auth token, store details and login credentials that
 * other classes read; UpdaterOfSelf, for one, builds its download URL from protocal, url and port.
 * An instance owns one MainForm and forwards the API paths and kick-out setting to it, keeping
 * only the auto-login flag itself. Set the statics and call the setters before Run. Run sets up
 * the form's HTTP client and auth key, logs in with mode, ID and PASSWORD when auto-login is on,
 * then shows the form.
 */
using System.Windows.Forms;

namespace DiningManagerLg
{
    class DiningManager
    {
        public static string protocal;
        public static string url;
        public static int port;
        public static int mode;
        public static string AUTH_TOKEN;
        public static string STORE_PHONE;
        public static string STORE_NO;
        public static string STORE_PHONE_EXTEN;
        public static string ID;
        public static string PASSWORD;

        private MainForm mainForm = new MainForm();
        private bool autoLogin;

        public void SetMakeApi(string makeApi)
        {
            this.mainForm.SetMakeApi(makeApi);
        }

        public void SetHangupApi(string hangupApi)
        {
            this.mainForm.SetHangupApi(hangupApi);
        }

        public void SetKickOutOnLogin(bool isKickOutOnLogin)
        {
            this.mainForm.SetKickOutOnLogin(isKickOutOnLogin);
        }

        public void SetAutoLogin(bool autoLogin)
        {
            this.autoLogin = autoLogin;
        }

        public void Run()
        {
            this.mainForm.SetUpHttpClient();
            this.mainForm.SetCpAuthKey(AUTH_TOKEN);
            if (this.autoLogin)
            {
                this.mainForm.LGULogin(mode, ID, PASSWORD);
            }
            // Blocks the calling thread in the form's message loop until the form closes; the
            // tests run this on a thread of its own.
            Application.Run(this.mainForm);
        }
    }
}
