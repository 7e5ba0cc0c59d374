// Stand-in for the LG U+ centrex OpenAPI ActiveX control (AxLGUBaseOpenApi), a device and phone service
// that can't run here. It holds only what MainForm uses. Once logged in, it reads the switch's events
// from standard input, one line an event, and raises the event that the line's first field names
// (RINGEVENT, CHANNELLIST, CHANNELOUT, LOGINRESULT) on the UI thread; after DisconnectServer it raises none.
using System;
using System.ComponentModel;
using System.Threading;
using System.Windows.Forms;

namespace AxLGUBASEOPENAPILib
{
    public delegate void _DLGUBaseOpenApiEvents_SendRingEventEventHandler(object sender, _DLGUBaseOpenApiEvents_SendRingEventEvent e);
    public delegate void _DLGUBaseOpenApiEvents_SendChannelListEventEventHandler(object sender, _DLGUBaseOpenApiEvents_SendChannelListEventEvent e);
    public delegate void _DLGUBaseOpenApiEvents_SendChannelOutEventEventHandler(object sender, _DLGUBaseOpenApiEvents_SendChannelOutEventEvent e);
    public delegate void _DLGUBaseOpenApiEvents_SendLoginResultEventEventHandler(object sender, _DLGUBaseOpenApiEvents_SendLoginResultEventEvent e);

    public class _DLGUBaseOpenApiEvents_SendRingEventEvent
    {
        public string bstrRingEvent;
        public _DLGUBaseOpenApiEvents_SendRingEventEvent(string bstrRingEvent) { this.bstrRingEvent = bstrRingEvent; }
    }

    public class _DLGUBaseOpenApiEvents_SendChannelListEventEvent
    {
        public string bstrChannelList;
        public _DLGUBaseOpenApiEvents_SendChannelListEventEvent(string bstrChannelList) { this.bstrChannelList = bstrChannelList; }
    }

    public class _DLGUBaseOpenApiEvents_SendChannelOutEventEvent
    {
        public string bstrChannelOut;
        public _DLGUBaseOpenApiEvents_SendChannelOutEventEvent(string bstrChannelOut) { this.bstrChannelOut = bstrChannelOut; }
    }

    public class _DLGUBaseOpenApiEvents_SendLoginResultEventEvent
    {
        public string bstrLoginResult;
        public _DLGUBaseOpenApiEvents_SendLoginResultEventEvent(string bstrLoginResult) { this.bstrLoginResult = bstrLoginResult; }
    }

    public class AxLGUBaseOpenApi : Control, ISupportInitialize
    {
        private volatile bool loggedIn;
        private Thread reader;

        public event _DLGUBaseOpenApiEvents_SendRingEventEventHandler SendRingEvent;
        public event _DLGUBaseOpenApiEvents_SendChannelListEventEventHandler SendChannelListEvent;
        public event _DLGUBaseOpenApiEvents_SendChannelOutEventEventHandler SendChannelOutEvent;
        public event _DLGUBaseOpenApiEvents_SendLoginResultEventEventHandler SendLoginResultEvent;

        /// <summary>
        /// Only a stored auto-property here that nothing reads; on the AxHost-based ActiveX
        /// wrapper, OcxState holds the control's persisted state, which is loaded into the control
        /// when it is created.
        /// </summary>
        public AxHost.State OcxState { get; set; }

        public void BeginInit() { }

        public void EndInit() { }

        public bool LoginServer(string id, string password, string key)
        {
            this.loggedIn = !string.IsNullOrEmpty(id) && !string.IsNullOrEmpty(password);
            if (this.loggedIn && this.reader == null)
            {
                this.reader = new Thread(ReadEvents) { IsBackground = true };
                this.reader.Start(Console.In);
            }
            return this.loggedIn;
        }

        public void DisconnectServer()
        {
            this.loggedIn = false;
        }

        private void ReadEvents(object input)
        {
            string line;
            while ((line = ((System.IO.TextReader)input).ReadLine()) != null)
            {
                while (!this.IsHandleCreated)
                {
                    Thread.Sleep(100);
                }
                string eventLine = line;
                this.BeginInvoke((Action)(() => Raise(eventLine)));
            }
        }

        private void Raise(string line)
        {
            if (!this.loggedIn)
            {
                return;
            }
            switch (line.Split('|')[0])
            {
                case "RINGEVENT":
                    SendRingEvent?.Invoke(this, new _DLGUBaseOpenApiEvents_SendRingEventEvent(line));
                    break;
                case "CHANNELLIST":
                    SendChannelListEvent?.Invoke(this, new _DLGUBaseOpenApiEvents_SendChannelListEventEvent(line));
                    break;
                case "CHANNELOUT":
                    SendChannelOutEvent?.Invoke(this, new _DLGUBaseOpenApiEvents_SendChannelOutEventEvent(line));
                    break;
                case "LOGINRESULT":
                    SendLoginResultEvent?.Invoke(this, new _DLGUBaseOpenApiEvents_SendLoginResultEventEvent(line));
                    break;
            }
        }
    }
}
