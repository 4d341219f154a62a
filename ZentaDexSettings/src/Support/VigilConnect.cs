using System.Text;
using ZentaDex.Net;

namespace ZentaDex.Settings.Support
{
	/// <summary>
	/// The wrapper class shares its name with ZentaDex.Net.VigilConnect, so calls to the network
	/// layer below spell out the full namespace.
	/// </summary>
	public static class VigilConnect
	{
		/// <summary>
		/// Exception for Change Name - Empty Name
		/// </summary>
		public class AliasNameEmptyException : Exception
		{

		}

		/// <summary>
		/// Exception for Change Name - Invalid Chars
		/// </summary>
		public class AliasNameInvalidCharsException : Exception
		{

		}

		/// <summary>
		/// Exception for Change Name - All Dashes
		/// </summary>
		public class AliasNameAllDashesException : Exception
		{

		}

		/// <summary>
		/// Show a link to the help wsbsite for direct connection setup.
		/// </summary>
		public static void ShowDirectConnectionHelp()
		{
			PlatformUtil.LaunchURL("https://help.vendor.example/vigilhelp/Content/3_Support%20Documents/Quick%20Guides/180017%20G%20VIGIL%20VMS%20-%20VIGIL%20Services%20%20-%20Network%20Deployment%20Guide.htm");
		}

		/// <summary>
		/// Show link to the vendor's web site to test if an alias name currently in use (by a device owned by 
		/// another user) with this server has been mistakenly lost by a shipping / delivery service that has 
		/// already discard the package / device and the server that is having the alias name issue with
		/// VigilConnect is not supposed to be using the alias name.
		/// </summary>
		/// <param name="serial">The server serial nummber that owns the alias name.</param>
		/// <param name="alias">The alias name currently in use by another owner that is currently causing issues
		/// when registering this server with it.</param>
		public static void ShowReplaceAlias(string serial, string alias)
		{
			// The alias is Base64 encoded from UTF-8, so "-" becomes "LQ==". The serial number is
			// appended exactly as passed.
			PlatformUtil.LaunchURL("https://www.vendorweb.example/api/zentadex/alias/update.php?serialnumber=" + serial + "&alias=" + Convert.ToBase64String(Encoding.UTF8.GetBytes(alias)));
		}

		/// <summary>
		/// Validate the alias name to register with VigilConnect.
		/// </summary>
		/// <param name="alias">Alias name string</param>
		/// <exception cref="AliasNameEmptyException"></exception>
		/// <exception cref="AliasNameInvalidCharsException"></exception>
		/// <exception cref="AliasNameAllDashesException"></exception>
		public static void ValidateAliasName(string alias)
		{
			// Surrounding whitespace is dropped before any check, so "  " counts as empty rather
			// than as invalid characters.
			alias = alias.Trim();
			if (alias.Length == 0)
			{
				throw new AliasNameEmptyException();
			}

			// All printable low ASCII characters. Lower case, UpperCase, common symbols (not every symbol)
			// No unicode, accents, plus some other characters that can cause issue on the WEB. 
			if (alias.Any(c => (c < 33 || c > 126)))
			{
				throw new AliasNameInvalidCharsException();
			}

			// These symbols fall inside 33 to 126 but are still rejected. After this loop only
			// letters, digits, '-' and '_' remain allowed.
			foreach (char ch in new char[] { '~', '`', '!', '@', '#', '$', '%', '^', '&', '*', '+', '=', '{', '}', '[', ']', '(', ')', '|', '\\', '/', '?', '\'', '"', '<', '>', ',', '.', ':', ';', ' ' })
			{
				if (alias.Contains(ch))
				{
					throw new AliasNameInvalidCharsException();
				}
			}

			// A string of dashes as long as the trimmed alias equals it only when every character
			// is '-', for example "---".
			if ((new string('-', alias.Length)) == alias)
			{
				throw new AliasNameAllDashesException();
			}
		}

		/// <summary>
		/// This function Checks if the Alias name can be used or not. 
		/// </summary>
		/// <param name="alias">Alias name for check</param>
		/// <param name="mac">Mac adress of server</param>
		/// <returns>true - if alias not in use </returns>
		/// <returns>false- Alias is already in use</returns>
		/// <returns>null - Function failed</returns>
		public static async Task<bool?> CheckAliasNameToConnectServers(string alias, string mac)
		{
			// Every call in this class sends SERVERS_CHANGE_CONNECT and picks the operation with
			// the SubCommand parameter.
			VigilRequest ar = new VigilRequest();
			ar.ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT;
			ar.AddParam("SubCommand", ((int)VigilRequest.ServersChangeConnectSubCommands.EDIT_GET_ALIAS_IN_USE).ToString());
			ar.AddParam("MAC", mac.Trim());
			ar.AddParam("Alias", alias.Trim());

			try
			{
				VigilParser rp = await ZentaDex.Net.VigilConnect.SendVigilConnectRequest(ar);
				int aliasInUse;
				// A missing or non-numeric Result parses to 0 because TryParse's failure value is
				// used unchanged.
				int.TryParse(rp.Field("Result", ""), out aliasInUse);
				return aliasInUse != 0;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Get Vigil Connect Region List
		/// </summary>
		/// <returns>List of Regions</returns>
		public static async Task<List<string>?> GetVigilConnectRegionList()
		{
			VigilRequest ar = new VigilRequest();
			ar.ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT;
			ar.AddParam("SubCommand", ((int)VigilRequest.ServersChangeConnectSubCommands.ADDRESS_GET_LOCATION_LIST).ToString());

			try
			{
				VigilParser parser = await ZentaDex.Net.VigilConnect.SendVigilConnectRequest(ar);
				List<string> sl = new List<string>();
				// Each record contributes one location. Records with an empty location are skipped
				// and are not an error.
				while (!parser.IsEOF())
				{
					string region = parser.Field("location", "");
					if (!string.IsNullOrEmpty(region))
					{
						sl.Add(region);
					}

					parser.MoveNext();
				}

				return sl;
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Get the Server Region. 
		/// </summary>
		/// <param name="serial">Server serial number</param>
		/// <returns>Server Region Name if successful</returns>
		/// <returns>null if fails.</returns>
		public static async Task<string?> GetServerRegion(string serial)
		{
			VigilRequest ar = new VigilRequest();
			ar.ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT;
			ar.AddParam("SubCommand", ((int)VigilRequest.ServersChangeConnectSubCommands.ADDRESS_GET_LOCATION).ToString());
			// The serial number is sent under the parameter name "MAC".
			ar.AddParam("MAC", serial);

			try
			{
				VigilParser parser = await ZentaDex.Net.VigilConnect.SendVigilConnectRequest(ar);
				// A missing field gives "" rather than null. Null is returned only when the
				// request throws.
				return parser.Field("location", "");
			}
			catch
			{
				return null;
			}
		}

		/// <summary>
		/// Set the server region to a new name
		/// </summary>
		/// <param name="serial">Server serial number</param>
		/// <param name="region">Local region name.</param>
		/// <returns></returns>
		public static async Task<bool> SetServerRegion(string serial, string region)
		{
			VigilRequest ar = new VigilRequest();
			ar.ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT;
			ar.AddParam("SubCommand", ((int)VigilRequest.ServersChangeConnectSubCommands.ADDRESS_SET_LOCATION).ToString());
			ar.AddParam("MAC", serial);
			ar.AddParam("Location", region);

			try
			{
				VigilParser parser = await ZentaDex.Net.VigilConnect.SendVigilConnectRequest(ar);
				// Only the exact string "1" counts as success. Any other value, or an exception,
				// returns false.
				return parser.Field("Result", "") == "1";
			}
			catch
			{
				return false;
			}
		}

		/// <summary>
		/// Check Vigil connect. 
		/// </summary>
		/// <param name="serial">Serial number</param>
		/// <param name="port">Server port that needs to be forwarded. 8200 for example</param>
		/// <returns>true - Connection can be made. Server port has been forwarded with UPNP</returns>
		/// <returns>false - Connection failed</returns>
		public static async Task<bool> CheckConnection(string serial, int port, bool checkServer)
		{
			VigilRequest ar = new VigilRequest();
			ar.ServerCommand = VigilRequest.Command.SERVERS_CHANGE_CONNECT;
			ar.AddParam("SubCommand", ((int)VigilRequest.ServersChangeConnectSubCommands.CHECK_SERVER_STATUS).ToString());
			ar.AddParam("SerialNumber", serial);
			ar.AddParam("Port", port.ToString());
			// The flag is sent to the service as "1" or "0".
			ar.AddParam("CheckServer", checkServer ? "1" : "0");

			try
			{
				VigilParser parser = await ZentaDex.Net.VigilConnect.SendVigilConnectRequest(ar);
				return parser.Field("Result", "") == "1";
			}
			catch
			{
				return false;
			}
		}
	}
}
