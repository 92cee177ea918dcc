using System;
using System.Web;
using Obridor.MyAlerts.UserManager;
using Obridor.Shared.Config;

namespace MyAlertsExample
{
    /// <summary>
    /// The web-side calls of the MyAlerts user manager: sign in, create a user, add a location,
    /// read them back, encrypt and decrypt a cookie. Run from the repository root.
    /// </summary>
    class Program
    {
        static int Main()
        {
            var account = App.Config.MyAlertsService.Account;
            var signIn = new UserSecurity().CreateSessionKey(account.Username, account.Password, account.Key);
            Console.WriteLine("Sign in as '{0}': success={1}, client id={2}, session key={3}", account.Username, signIn.Success, signIn.ClientId, signIn.SessionKey);
            // Returns exit code 1 when sign-in fails, since every later call needs the client id
            // and the session key.
            if (!signIn.Success) return 1;
            int client = signIn.ClientId;
            string key = signIn.SessionKey;

            var users = new UserConfiguration();
            // The timestamp makes the email and the username new on each run, down to the second.
            string stamp = DateTime.Now.ToString("yyyyMMddHHmmss");
            var user = new UserManagerStructures.User { Firstname = "Example", Lastname = "User", Nickname = "Ex", Email = "example." + stamp + "@example.org", Tel = "01234 000000", Username = "example" + stamp, Password = "secret" };
            var created = users.CreateUser(client, key, user, "");
            Console.WriteLine("CreateUser {0}: success={1}, user id={2}", user.Email, created.Success, created.UserId);

            var details = users.GetUserDetails(client, key, created.UserId).UserDetails;
            Console.WriteLine("GetUserDetails: {0} {1} ({2}), {3}, {4}", details.Firstname, details.Lastname, details.Username, details.Email, details.Tel);
            var interval = users.GetUserInterval(client, key, created.UserId);
            Console.WriteLine("GetUserInterval: every {0} day(s), last run {1:yyyy-MM-dd}", interval.Interval, interval.LastRun);

            // The location is given as WKT point text.
            var added = users.AddLocation(client, key, created.UserId, 1, "POINT(451500 207000)", "100012399999");
            Console.WriteLine("AddLocation: success={0}, location id={1}", added.Success, added.LocationId);
            users.SetLocationValues(client, key, created.UserId, added.LocationId, "Example home", 750, 1);
            foreach (UserManagerStructures.UserLocationDefinition loc in users.GetUserLocations(client, key, created.UserId).Locations)
                Console.WriteLine("GetUserLocations: {0} '{1}' at {2}, distance {3} m, active={4}", loc.LocationId, loc.LocationName, loc.Geography, loc.Distance, loc.Active);

            // Shows a rejected session. The result is printed, not checked.
            Console.WriteLine("ValidSession with a wrong key: {0}", new UserSecurity().ValidSession(client, 0, "wrong-key"));

            var cookie = new HttpCookie("MyAlerts", "userid=" + created.UserId + "&session=" + key);
            var encrypted = HttpCookieEncryption.Encrypt(cookie);
            Console.WriteLine("Encrypted cookie: {0}", encrypted.Value);
            // Decrypt is applied to Encrypt's output to show the round trip.
            Console.WriteLine("Decrypted cookie: {0}", HttpCookieEncryption.Decrypt(encrypted).Value);

            // Removes the user created above, looked up by email.
            var deleted = users.DeleteUser(client, key, user.Email);
            Console.WriteLine("DeleteUser: success={0}, user id={1}", deleted.Success, deleted.UserId);
            // Returns 0 even when CreateUser, AddLocation or DeleteUser report failure.
            return 0;
        }
    }
}
