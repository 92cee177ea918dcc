/*
 * Declares a class whose only member is a parameterless constructor with an empty body.
 */
using System.Windows.Forms;
using Obridor.MyAlerts.UserManager;


namespace Obridor.MyAlerts.Studio
{
	public class Ancilliary
	{
		public Ancilliary()
		{
		}
	}
}
