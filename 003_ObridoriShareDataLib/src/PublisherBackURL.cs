/*
 * Carries four strings that are set once by the constructor: a user GUID, a GUID, a URL and an
 * encrypted form of that URL. The private setters keep each instance unchanged after construction,
 * so it can be passed around as a plain value.
 */
namespace Obridor.iShareData.Lib
{
    public class PublisherBackURL
    {
        public PublisherBackURL(string userGUID, string guid, string url, string encryptedURL)
        {
            this.UserGUID = userGUID;
            this.GUID = guid;
            this.URL = url;
            this.EncryptedURL = encryptedURL;
        }
        public string UserGUID
        {
            get;
            private set;
        }
        public string GUID
        {
            get;
            private set;
        }
        public string URL
        {
            get;
            private set;
        }
        public string EncryptedURL
        {
            get;
            private set;
        }
    }
}
