using System.Text;
using System.Web.Security;

namespace System.Web
{
    public class HttpCookieEncryption
    {
        public static HttpCookie Decrypt(HttpCookie cookie)
        {
            if (cookie == null)
                throw new ArgumentNullException("cookie");
            // An empty value is handed back as the same instance, without a decode attempt.
            if (cookie.Value.Length == 0)
                return cookie;

            // Any decode failure, such as a tampered value or a different machine key, gives null,
            // the same as a missing cookie.
            try
            {
                byte[] rawData = MachineKey.Decode(cookie.Value, MachineKeyProtection.Encryption);
                // Unicode here must match the encoding in Encrypt, or the decoded text will be
                // garbled.
                string rawCookie = Encoding.Unicode.GetString(rawData);

                // Clones the cookie so the request's cookie keeps its encrypted value, while name,
                // expiry, path, domain and flags carry over.
                HttpCookie result = CloneCookie(cookie);
                result.Value = rawCookie;
                return result;
            }
            catch
            {
                // We like exceptions on our code - just not in the website!
                // Send back nothing, as if the cookie were absent
                return null;
            }
        }

        public static HttpCookie Decrypt(HttpContext context, string cookieName)
        {
            HttpCookie cookie = context.Request.Cookies[cookieName];
            if (cookie == null)
                return null;
            return Decrypt(cookie);
        }

        public static HttpCookie Encrypt(HttpCookie source)
        {
            try
            {
                string encryptedCookie = MachineKey.Encode(Encoding.Unicode.GetBytes(source.Value), MachineKeyProtection.Encryption);

                HttpCookie result = CloneCookie(source);
                result.Value = encryptedCookie;
                return result;
            }
            catch (Exception e)
            {
                throw new HttpException("Unable to encrypt the cookie.", e);
            }
        }
        public static HttpCookie Encrypt(HttpContext context, string cookieName)
        {
            HttpCookie originalCookie = context.Response.Cookies[cookieName];
            HttpCookie encryptedCookie = Encrypt(originalCookie);
            // Set replaces the plaintext response cookie of that name with the encrypted copy.
            context.Response.Cookies.Set(encryptedCookie);
            return encryptedCookie;
        }

        private static HttpCookie CloneCookie(HttpCookie source)
        {
            return new HttpCookie(source.Name)
            {
                Expires = source.Expires,
                Path = source.Path,
                Secure = source.Secure,
                HttpOnly = source.HttpOnly,
                Domain = source.Domain,
                Value = source.Value
            };
        }
    }
}
