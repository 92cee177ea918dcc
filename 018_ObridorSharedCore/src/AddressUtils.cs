using System.Text.RegularExpressions;

namespace Obridor.Shared.Core
{
	/// <summary>
	/// Some address utilities
	/// </summary>
	public class AddressUtils
	{
		private Regex _postcodeValidator = null;

		public string sParsedPostcode = "";

		public AddressUtils()
		{
			_postcodeValidator = new Regex(@"([g][i][r][0][a][a])|((([a-pr-uwyz]{1}([0]|[1-9]\d?))|([a-pr-uwyz]{1}[a-hk-y]{1}([0]|[1-9]\d?))|([a-pr-uwyz]{1}[1-9][a-hjkps-uw]{1})|([a-pr-uwyz]{1}[a-hk-y]{1}[1-9][a-z]{1}))(\d[abd-hjlnp-uw-z]{2})?)$", RegexOptions.IgnoreCase);
		}

		public bool ParsePostcode(string rawPostcode)
		{
			bool bReturn = false;

			if (string.IsNullOrEmpty(rawPostcode))
			{
				return bReturn;
			}

			// Spaces are removed first, so a postcode typed with or without the inward space is
			// matched the same way.
			Match m = _postcodeValidator.Match(rawPostcode.Trim().Replace(" ", ""));
			if (m.Success)
			{
				string sPostcode = m.Captures[0].Value;
				if (sPostcode.Length > 4)
				{
					// Puts the space before the last three characters, so SW1A1AA becomes SW1A
					// 1AA; a result of four or fewer characters keeps no space.
					sPostcode = sPostcode.Insert(sPostcode.Length - 3, " ");
				}
				sParsedPostcode = sPostcode.ToUpper();
				bReturn = true;
			}
			else
			{
				sParsedPostcode = "";
			}
			return bReturn;
		}
	}
}
