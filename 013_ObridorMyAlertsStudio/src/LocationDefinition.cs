/*
 * Pairs one location definition with the user record it belongs to, reading the user's id and name
 * through that record and holding a flag that callers set to mark unsaved changes.
 */
using Obridor.MyAlerts.UserManager;
using static Obridor.MyAlerts.UserManager.UserManagerStructures;

namespace Obridor.MyAlerts.Studio
{
    // A location definition, including its properties
    public class LocationDefinition
    {
        private UserLocationDefinition _uld;

        private UserDefinition _userDef;

        /// <summary>
        /// Starts false and changes only through the Changes setter.
        /// </summary>
        private bool _bChanges;

        public int UserId
        {
            get { return _userDef.UserId; }
        }

        public string UserName
        {
            get { return _userDef.UserName; }
        }

        public UserLocationDefinition uld
        { get { return _uld; } }

        // Did the location object have unsaved changes applied to it
        public bool Changes
        {
            get { return _bChanges; }
            set { _bChanges = value; }
        }

        public UserDefinition userDef
        {
            get { return _userDef; }
            // Replacing the user changes what UserId and UserName return; uld keeps the value
            // given to the constructor.
            set { _userDef = value; }
        }

        // constructor
        public LocationDefinition( UserDefinition userDef, UserLocationDefinition uld )
        {
            _userDef = userDef;
            _uld = uld;
        }
    }
}
