/*
 * Declares a result class that has no members apart from an empty parameterless constructor.
 */
namespace Obridor.iShareData.Lib
{
	#region :   DataShareResult   :


	public class DataShareResult
	{
		public DataShareResult()
		{

		}
	}

	#endregion 
} // end of namespace
