/*
 * Checks DMHttpClient's account calls against DiningServer, which keeps accounts by phone and
 * gives each new one the next store number. Each test gets a fresh home with the sample config and
 * points XDG_CONFIG_HOME into it, so the user file is read from that home. SaveAccount must write
 * the server's account to the user file, including the password. RefreshAccount must rewrite that
 * file only when the server knows the phone and store number pair.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using Newtonsoft.Json.Linq;
using Xunit;

namespace DiningManagerLg.Tests
{
    [Collection("server")]
    public class AccountTests
    {
        private readonly string userFile;
        private readonly DMHttpClient client;

        public AccountTests(Server server)
        {
            string home = Server.Home();
            // This sets the variable for the whole test process; the harness turns off test
            // parallelization, so tests don't overwrite each other's value.
            Environment.SetEnvironmentVariable("XDG_CONFIG_HOME", Path.Combine(home, ".config"));
            this.userFile = Path.Combine(home, ".config", "DiningManagerLg", "user");
            DiningManager.protocal = "http";
            DiningManager.url = "localhost";
            DiningManager.port = Server.PORT;
            this.client = new DMHttpClient();
        }

        [Fact]
        public async Task SavingWritesTheServersAccountWithThePassword()
        {
            await this.client.SaveAccount("0211110000", "user1", "pw1");
            JObject user = JObject.Parse(File.ReadAllText(this.userFile));
            Assert.Equal("0211110000", user.Value<string>("code"));
            Assert.False(string.IsNullOrEmpty(user.Value<string>("no")));
            Assert.Equal("user1", user.Value<string>("id"));
            Assert.Equal("pw1", user.Value<string>("password"));
        }

        [Fact]
        public async Task RefreshingRewritesOnlyAStoreTheServerKnows()
        {
            // The & and + in the password must survive the query string. If unescaped, & would
            // split it into a new parameter and + would decode as a space, so the server would
            // store something other than "p&w+2".
            await this.client.SaveAccount("0222220000", "user2", "p&w+2");
            string storeNo = JObject.Parse(File.ReadAllText(this.userFile)).Value<string>("no");
            File.WriteAllText(this.userFile, "kept");

            // Appending "0" gives a wrong number (store "2" becomes "20"), so DiningServer answers
            // 404 and the file must still read "kept".
            await this.client.RefreshAccount("0222220000", storeNo + "0");
            Assert.Equal("kept", File.ReadAllText(this.userFile));

            await this.client.RefreshAccount("0222220000", storeNo);
            JObject user = JObject.Parse(File.ReadAllText(this.userFile));
            Assert.Equal(storeNo, user.Value<string>("no"));
            Assert.Equal("user2", user.Value<string>("id"));
            Assert.Equal("p&w+2", user.Value<string>("password"));
        }
    }
}
