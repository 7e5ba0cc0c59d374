/*
 * Runs MainForm the way DiningManager runs it, logged in to the AxLGUBaseOpenApi control, and
 * checks what DiningServer prints for posts under /api/call/. RunningForm installs itself as
 * Console.In, so the control's reader thread takes the lines given to Send. A ring must post the
 * call to the make API. A CHANNELOUT must post the hangup with result 200 if a CHANNELLIST showed
 * the call up, or 202 if not. A LOGINRESULT must set the store extension, and after logout a ring
 * must post nothing.
 */
using System;
using System.Collections.Concurrent;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace DiningManagerLg.Tests
{
    // MainForm run as DiningManager runs it, logged in to the control stand-in, which reads the lines given to Send
    public class RunningForm : TextReader
    {
        /// <summary>
        /// ReadLine blocks on this queue until Send adds a line or Dispose completes it.
        /// </summary>
        private readonly BlockingCollection<string> input = new BlockingCollection<string>();
        private readonly Thread thread;
        public MainForm Form;

        public RunningForm()
        {
            // Must happen before Run, since the control reads whatever Console.In is when
            // LoginServer starts its reader.
            Console.SetIn(this);
            DiningManager.protocal = "http";
            DiningManager.url = "localhost";
            DiningManager.port = Server.PORT;
            DiningManager.ID = "user1";
            DiningManager.PASSWORD = "pw1";
            this.thread = new Thread(() =>
            {
                DiningManager manager = new DiningManager();
                manager.SetMakeApi("/api/call/make");
                manager.SetHangupApi("/api/call/hangup");
                manager.SetAutoLogin(true);
                manager.Run();
            });
            // The form's message loop runs on this thread; WinForms expects a single-threaded
            // apartment for it.
            this.thread.SetApartmentState(ApartmentState.STA);
            this.thread.Start();
            // Until polls every 100 ms up to 600 times and fails the test if no form with a handle
            // appears.
            Server.Until(() => Application.OpenForms.Count == 1 && Application.OpenForms[0].IsHandleCreated);
            this.Form = (MainForm)Application.OpenForms[0];
        }

        public void Send(params string[] lines)
        {
            foreach (string line in lines)
            {
                this.input.Add(line);
            }
        }

        public override string ReadLine()
        {
            string line;
            // With an infinite timeout TryTake returns false only once adding is complete and the
            // queue is empty. The null then ends the control's read loop.
            return this.input.TryTake(out line, Timeout.Infinite) ? line : null;
        }

        /// <summary>
        /// Adding is completed first so the reader thread can end. The form is closed on its own
        /// thread through Invoke, and Join then waits until Run returns.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            this.input.CompleteAdding();
            this.Form.Invoke((Action)this.Form.Close);
            this.thread.Join();
        }
    }

    [Collection("server")]
    public class MainFormTests
    {
        private readonly Server server;

        public MainFormTests(Server server)
        {
            this.server = server;
        }

        internal static string Ring(string channel, string caller)
        {
            // For example, Ring("SIP/101", "01011110000") sets CALLERID to 01011110000 and
            // UNIQUEID to SIP/101.1. The expected post takes caller from CALLERID, callee from
            // INEXTEN 1001, and clSeq from CHANNEL plus RECHANNEL, giving "SIP/101SIP/200".
            return "RINGEVENT|ISDIAL:0|CHANNEL:" + channel + "|RECHANNEL:SIP/200|INEXTEN:1001|AGENT:A|ATXFER:|CALLERID:" + caller + "|UNIQUEID:" + channel + ".1";
        }

        [Fact]
        public void RingPostsTheCallToTheMakeApiAndAShortRingPostsNothing()
        {
            using (RunningForm running = new RunningForm())
            {
                // The first line carries only a channel. Next returns the first CALL line printed,
                // so any post made for that line would come first and fail the equality.
                running.Send("RINGEVENT|ISDIAL:0|CHANNEL:SIP/101", Ring("SIP/101", "01011110000"));
                Assert.Equal("CALL /api/call/make {\"caller\":\"01011110000\",\"callee\":\"1001\",\"clSeq\":\"SIP/101SIP/200\",\"miSeq\":\"\",\"result\":\"\"}",
                             this.server.Next("CALL"));
            }
        }

        [Theory]
        [InlineData("SIP/102", true, "200")]
        [InlineData("SIP/103", false, "202")]
        public void HangupPostsTheCallWithItsResult(string channel, bool answered, string result)
        {
            using (RunningForm running = new RunningForm())
            {
                running.Send(Ring(channel, "01022220000"));
                if (answered)
                {
                    // Names the ringing channel as CHANNEL2 with STATE:UP, which the test treats
                    // as an answered call.
                    running.Send("CHANNELLIST|CHANNEL1:SIP/200|CHANNEL2:" + channel + "|CALLER1ID:1001|CALLER2ID:01022220000|STATE:UP|UNIQUEID1:" + channel + ".1|UNIQUEID2:9.9");
                }
                running.Send("CHANNELOUT|CHANNEL:" + channel + "|RECHANNEL:SIP/200");
                // The make post from the ring comes before the hangup post, so it is read and
                // skipped first.
                Assert.StartsWith("CALL /api/call/make ", this.server.Next("CALL"));
                Assert.Equal("CALL /api/call/hangup {\"caller\":\"01022220000\",\"callee\":\"1001\",\"clSeq\":\"" + channel + "SIP/200\",\"miSeq\":\"\",\"result\":\"" + result + "\"}",
                             this.server.Next("CALL"));
            }
        }

        [Fact]
        public void LoginResultSetsTheStorePhoneExtension()
        {
            using (RunningForm running = new RunningForm())
            {
                running.Send("LOGINRESULT|RESULT_CODE:0000|PACKLOGIN_YN:Y|USERID:user1|EXTEN:100");
                // Waits until the static becomes "Y", the line's PACKLOGIN_YN value.
                Server.Until(() => DiningManager.STORE_PHONE_EXTEN == "Y");
            }
        }

        [Fact]
        public void AfterLogoutARingPostsNothing()
        {
            using (RunningForm running = new RunningForm())
            {
                running.Form.Invoke((Action)running.Form.Logout);
                running.Send(Ring("SIP/104", "01044440000"));
                // A 2 s limit instead of the default 15 s keeps this negative check short.
                Assert.Null(this.server.Next("CALL", 2000));
            }
        }
    }
}
