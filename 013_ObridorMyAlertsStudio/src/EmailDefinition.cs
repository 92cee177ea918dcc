/*
 * Holds a user id, a user name and a transmission id. They are set once through the constructor
 * and exposed only through read-only properties, and no member changes them afterwards.
 */
using System.Windows.Forms;
using log4net;

using Obridor.MyAlerts.UserManager;

namespace Obridor.MyAlerts.Studio
{
    public class EmailDefinition
    {
        private static readonly ILog logger = LogManager.GetLogger("Obridor.MyAlerts.Studio");
        int _iUserId = 0;
        string _sUserName = string.Empty;
        string _sTransmissionId = string.Empty;
        public int UserId { get { return _iUserId; } }
        public string UserName { get { return _sUserName; } }
        public string TransmissionId { get { return _sTransmissionId; } }

        /// <summary>
        /// Stores the arguments as given, without checks, so null strings or a zero id pass through
        /// unchanged.
        /// </summary>
        public EmailDefinition(int iUserId, string sUserName, string sTransmissionId)
        {
            _iUserId = iUserId;
            _sUserName = sUserName;
            _sTransmissionId = sTransmissionId;
        }
    }
}
