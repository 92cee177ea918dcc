using System;
using System.Data;
using System.IO;
using System.Web;
using Obridor.MyAlerts.Studio;
using Obridor.MyAlerts.UserManager;
using Obridor.Shared.Config;
using Xunit;

namespace Obridor.Tests
{
    /// <summary>
    /// The MyAlerts user manager (014) and the Studio module's saving (013) against the myalert
    /// schema shipped in 014_Obridor/sql (loaded by config/db/setup.sh), with the shipped settings.
    /// </summary>
    public class MyAlertsTests
    {
        private readonly int _client;
        private readonly string _key;

        /// <summary>
        /// xUnit builds a new instance for each test, so each test signs in afresh with the
        /// configured MyAlerts account.
        /// </summary>
        public MyAlertsTests()
        {
            RepoRoot.Enter();
            var account = App.Config.MyAlertsService.Account;
            var signIn = new UserSecurity().CreateSessionKey(account.Username, account.Password, account.Key);
            Assert.True(signIn.Success);
            _client = signIn.ClientId;
            _key = signIn.SessionKey;
        }

        private UserManagerStructures.User NewUser()
        {
            // The "N" format gives 32 hex digits with no hyphens. The first 10 make the username
            // and email unique, so users left by an aborted run don't collide.
            string id = Guid.NewGuid().ToString("N").Substring(0, 10);
            return new UserManagerStructures.User { Firstname = "Test", Lastname = "User", Nickname = "T", Email = "t" + id + "@example.test", Tel = "0", Username = "t" + id, Password = "pw" };
        }

        [Fact]
        public void CreateUserAddLocationReadBackAndDelete()
        {
            var users = new UserConfiguration();
            var user = NewUser();
            int id = users.CreateUser(_client, _key, user, "").UserId;
            try
            {
                Assert.Equal(user.Username, users.GetUserDetails(_client, _key, id).UserDetails.Username);
                // A new user starts with an interval of 1.
                Assert.Equal(1, users.GetUserInterval(_client, _key, id).Interval);

                string loc = users.AddLocation(_client, _key, id, 1, "POINT(1 2)", "U1").LocationId;
                // Distance 300 and active flag 1 read back as 300d and true.
                Assert.True(users.SetLocationValues(_client, _key, id, loc, "Home", 300, 1).Success);
                var read = (UserManagerStructures.UserLocationDefinition)users.GetUserLocations(_client, _key, id).Locations[0];
                Assert.Equal(("Home", 300d, true), (read.LocationName, read.Distance, read.Active));
                Assert.True(users.LocationExist(_client, _key, id, "", "U1").LocationExist);
            }
            finally
            {
                // Deleting in finally leaves no test user behind even when a check fails.
                Assert.True(new UserConfiguration().DeleteUser(_client, _key, user.Email).Success);
            }
            // Once no user has the email, the lookup answers 0.
            Assert.Equal(0, users.getUserIdFromEmail(user.Email));
        }

        [Fact]
        public void StudioSavesDetailsIntervalAndAdministratorAndTransmissionsCount()
        {
            var users = new UserConfiguration();
            var user = NewUser();
            int id = users.CreateUser(_client, _key, user, "").UserId;
            try
            {
                var studio = new Studio(null) { MyAlertsClientId = _client, MyAlertsSessionKey = _key };
                var def = new UserDefinition(studio, id);
                // Each value is set together with its own Changed flag.
                def.Telephone = "01234 5"; def.UserDetailChanged = true;
                def.Interval = "1 Week"; def.ScheduleChanged = true;
                def.Administrator = true; def.AdminChanged = true;
                Assert.True(studio.SaveUser(def));
                Assert.True(users.AddTrnasmissionEntry(_client, _key, id, user.Email, "from@example.test", "localhost", "Subject", "Body").Success);

                var back = new UserDefinition(studio, id);
                // Contacts reads "1" after the single transmission entry added above.
                Assert.Equal(("01234 5", "1 Week", true, "1"), (back.Telephone, back.Interval, back.Administrator, back.Contacts));
            }
            finally
            {
                new UserConfiguration().DeleteUser(_client, _key, user.Email);
            }
        }

        [Fact]
        public void StudioSaveWritesTheUsersChangedLocations()
        {
            var users = new UserConfiguration();
            var user = NewUser();
            int id = users.CreateUser(_client, _key, user, "").UserId;
            // Read so finally can put the settings files back after studio.Save.
            string paths = File.ReadAllText(App.PathsFile), data = File.ReadAllText(App.DataFile);
            try
            {
                users.AddLocation(_client, _key, id, 1, "POINT(1 2)", "U1");
                var studio = new Studio(null) { MyAlertsClientId = _client, MyAlertsSessionKey = _key };
                // UserCollection is built from a table with userid and username columns, one row
                // per user.
                var ids = new DataTable();
                ids.Columns.Add("userid", typeof(int));
                ids.Columns.Add("username");
                ids.Rows.Add(id, user.Username);
                studio.Users = new UserCollection(studio, ids);
                var uld = (UserManagerStructures.UserLocationDefinition)users.GetUserLocations(_client, _key, id).Locations[0];
                uld.Distance = 750;
                // The location is flagged as changed, and the new distance of 750 must read back
                // from the database after Save.
                studio.Locations.Add(new LocationDefinition(studio.Users.GetUser(id), uld) { Changes = true });

                Assert.True(studio.Save());
                Assert.Equal(750d, ((UserManagerStructures.UserLocationDefinition)users.GetUserLocations(_client, _key, id).Locations[0]).Distance);
            }
            finally
            {
                File.WriteAllText(App.PathsFile, paths);
                File.WriteAllText(App.DataFile, data);
                new UserConfiguration().DeleteUser(_client, _key, user.Email);
            }
        }

        [Fact]
        public void StatsScreenTitleIsTallerThanItsLine()
        {
            using (var stats = new FormStats())
            {
                stats.Show();
                var title = (System.Windows.Forms.Label)stats.Controls.Find("lblDisplayName", true)[0];
                // The title label must be taller than a single line of its font.
                Assert.True(title.Height > title.Font.Height);
            }
        }

        [Fact]
        public void AWrongSessionKeyIsRefused()
        {
            // A bad key is refused everywhere: ValidSession is false, CreateSessionKey does not
            // succeed, and a service call returns error code 1001.
            Assert.False(new UserSecurity().ValidSession(_client, 0, "wrong-key"));
            Assert.False(new UserSecurity().CreateSessionKey("studio", "wrong-password", App.Config.MyAlertsService.Account.Key).Success);
            var result = new UserConfiguration().GetUserDetails(_client, "wrong-key", 1);
            Assert.False(result.Success);
            Assert.Equal("1001", result.Error.Code);
        }

        [Fact]
        public void PasswordsAndResetTokensAreChecked()
        {
            var users = new UserConfiguration();
            var user = NewUser();
            int id = users.CreateUser(_client, _key, user, "").UserId;
            try
            {
                // The password "pw" from NewUser changes to "new" only when the old one matches.
                // After that, deleting with "pw" fails and deleting with "new" succeeds.
                Assert.Equal(new UserManagerStructures().InvalidPasswordForUserError().Code, new UserConfiguration().UpdatePassword(_client, _key, id, "not-it", "new").Error.Code);
                Assert.True(new UserConfiguration().UpdatePassword(_client, _key, id, "pw", "new").Success);
                Assert.Equal(new UserManagerStructures().EmailOrPasswordError().Code, new UserConfiguration().DeleteUser(_client, _key, user.Email, "pw").Error.Code);
                Assert.True(new UserConfiguration().DeleteUser(_client, _key, user.Email, "new").Success);
            }
            finally
            {
                // The result is not checked because the try block may already have deleted the
                // user.
                new UserConfiguration().DeleteUser(_client, _key, user.Email);
            }

            // This relies on a reset token named sample-reset-token already in the database. An
            // unknown token gives the same error from CheckToken and from ResetPassword.
            Assert.True(new UserConfiguration().CheckToken(_client, _key, "sample-reset-token").Success);
            Assert.Equal(new UserManagerStructures().BadOrExpiredTokenError().Code, new UserConfiguration().CheckToken(_client, _key, "no-such-token").Error.Code);
            Assert.Equal(new UserManagerStructures().BadOrExpiredTokenError().Code, new UserConfiguration().ResetPassword(_client, _key, "no-such-token", "x").Error.Code);
        }

        [Fact]
        public void CookiesAreEncryptedAndDecrypted()
        {
            var cookie = new HttpCookie("MyAlerts", "userid=1&session=abc");
            var encrypted = HttpCookieEncryption.Encrypt(cookie);
            Assert.NotEqual(cookie.Value, encrypted.Value);
            Assert.Equal(cookie.Value, HttpCookieEncryption.Decrypt(encrypted).Value);
            // what cannot be decrypted comes back as no cookie, not as plain text
            var plain = new HttpCookie("MyAlerts", "not-encrypted");
            Assert.Null(HttpCookieEncryption.Decrypt(plain));
        }
    }
}
