using System.Xml;

namespace Obridor.Shared.Core
{
    /// <summary>
    /// Summary description for BaseSecurityLevelDefnition.
    /// </summary>
    public class BaseSecurityLevelDefnition
	{
		#region Members

		private string GroupName;
		private int Level;
		private string LevelName; 

		#endregion

		/// <summary>
		/// Default constructor
		/// </summary>
		public BaseSecurityLevelDefnition()
		{
			GroupName = "";
			// Level starts at -1, the same value that GetCurrentUserSecurityLevel returns.
			Level=-1;
			LevelName = "";
		}

		/// <summary>
		/// Not currently used
		/// </summary>
		/// <param name="configNode">node which defines configuration security</param>
		public void Load(XmlNode configNode)
		{
		}

		private void StopWarnings()
		{
			// Reads the private fields so the compiler does not warn that they are assigned but
			// never used.
			if (GroupName.Length >0 || LevelName.Length >0 || Level>=0)
			{ }
		}
	}
}
