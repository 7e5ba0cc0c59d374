/*
 * Starts the built DiningManagerLg.exe under mono with a home whose user file holds store 1 and
 * the user3 credentials. It expects the program to log in from that file and post a ring and its
 * hangup, fed through its standard input.
 */
using System.Diagnostics;
using Xunit;

namespace DiningManagerLg.Tests
{
    [Collection("server")]
    public class ProgramTests
    {
        private readonly Server server;

        public ProgramTests(Server server)
        {
            this.server = server;
        }

        [Fact]
        public void StartedProgramLogsInFromTheUserFileAndPostsARingAndItsHangup()
        {
            string home = Server.Home("{\"code\":\"0233330000\",\"no\":\"1\",\"id\":\"user3\",\"password\":\"pw3\"}");
            Process program = Server.Start("DiningManagerLg.exe", "", home);
            try
            {
                // Lines written before the program logs in wait in the pipe until the control's
                // reader starts.
                program.StandardInput.WriteLine(MainFormTests.Ring("SIP/105", "01055550000"));
                program.StandardInput.WriteLine("CHANNELOUT|CHANNEL:SIP/105|RECHANNEL:SIP/200");
                Assert.Equal("CALL /api/call/make {\"caller\":\"01055550000\",\"callee\":\"1001\",\"clSeq\":\"SIP/105SIP/200\",\"miSeq\":\"\",\"result\":\"\"}",
                             this.server.Next("CALL"));
                Assert.StartsWith("CALL /api/call/hangup {\"caller\":\"01055550000\"", this.server.Next("CALL"));
            }
            finally
            {
                // Kill in finally ends the program even when an assertion fails; otherwise it
                // keeps running its form.
                program.Kill();
            }
        }
    }
}
