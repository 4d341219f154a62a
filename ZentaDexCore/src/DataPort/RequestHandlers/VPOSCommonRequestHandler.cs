/*
 * Dispatches data-port requests by their SubCommand to code that reads and writes the
 * point-of-sale database and local registry settings. Each row is written as repeated Response
 * parameters, and success ends with Result=OK. Settings travel as
 * field_name/field_value/field_type triples: "Local" entries live under one 32-bit HKLM key and
 * "Global" entries in GlobalSettings. Both save paths walk the Request records until EOF, then
 * restart a Windows service and set a SettingsChanged registry value to 1. With alarm flags
 * enabled, the save also rewinds the Request and reads the same records a second time.
 */
using ATLPARSERLib;
using ATLREQUESTLib;
using System;
using System.Data;
using System.Data.SqlClient;
using System.Net.Sockets;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;
using ZentaDex.Core.VigilServices;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
	class VPOSCommonRequestHandler : RequestHandler
	{
		//
		// VPOS audio file constants
		//
		private const string REG_KEY_AUDIO_FILE_ENABLED = "AudioFileEnabled";
		/// <summary>
		/// Registry value names under the key used throughout this handler; VPOSLoadLocalSettings
		/// reads each one paired with its DEFAULT_ counterpart.
		/// </summary>
		private const string REG_KEY_AUDIO_FILE_PATH = "AudioFilePath";

		//
		// VPOS Options constants
		//
		private const string REG_KEY_LOAD_DISTINCT_ITEMS = "LoadDistinctItems";
		private const string REG_KEY_LOGIN_ENABLED = "LoginEnabled";
		private const string REG_KEY_PASSWORD = "LoginPWD";
		private const string REG_KEY_PLAYBACK_TIME_FRAME = "PlaybackTimeFrame";
		private const string REG_KEY_USERNAME = "LoginName";
		private const string REG_KEY_SUPPRESS_ALARMS_DURING_PLAYBACK = "SuppressAlarmsDuringPlayback";
		private const string REG_KEY_CLOSE_ON_SAVE = "PlaybackCloseOnSave";

		//
		// VPOS audio file default values
		//
		private const string DEFAULT_AUDIO_FILE_ENABLED = "0";
		/// <summary>
		/// Defaults are strings, even for numeric flags, because every local setting is read back
		/// through ReadStringValue.
		/// </summary>
		private const string DEFAULT_AUDIO_FILE_PATH = "";

		//
		// VPOS Options default values
		//
		private const string DEFAULT_LOAD_DISTINCT_ITEMS = "0";
		private const string DEFAULT_LOGIN_ENABLED = "1";
		private const string DEFAULT_PASSWORD = "";
		private const string DEFAULT_PLAYBACK_TIME_FRAME = "1";
		private const string DEFAULT_USERNAME = "";
		private const string DEFAULT_SUPPRESS_ALARMS_DURING_PLAYBACK = "0";
		private const string DEFAULT_CLOSE_ON_SAVE = "1";

		public VPOSCommonRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext) : base(request, socket, serverContext)
		{ }

		/// <summary>
		/// A missing or unknown SubCommand matches no case, so nothing is added to the response,
		/// not even a Result parameter.
		/// </summary>
		public override void BuildResponse()
		{
			string subcommand = Request.Field("SubCommand", "");
			switch (subcommand)
			{
				case "GetAlarms":
					GetAlarms();
					break;

				case "RunSQL":
					RunSQL();
					break;

				case "GetAlarmFlag":
					GetAlarmFlag();
					break;

				case "SaveExceptions":
					SaveExceptions();
					break;

				case "GetSettings":
					GetSettings();
					break;

				case "SaveSettings":
					SaveSettings(true);
					break;

				// This shares the SaveSettings path but skips the alarm flag rewrite, so existing
				// alarm flags stay untouched.
				case "SaveEmailSettings":
					SaveSettings(false);
					break;
			}
		}

		public void GetAlarms()
		{
			// The SQL text is taken from the request as is. Its result set must contain every
			// column read in the loop below, with types matching the casts.
			string sSQL = Request.Field("SQL", "");

			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			using (var sqlComm = new SqlCommand(sSQL, sqlConn))
			using (var dr = sqlComm.ExecuteReader())
			{
				// Each row appends the same 23 parameter names again, so one row's values follow
				// another's in order. Direct casts throw on DBNull, while the nullable GetDecimal
				// and GetInt helpers turn null into an empty string.
				while (dr.Read())
				{
					Response.AddParam("alarm_idx", ((long)dr["alarm_idx"]).ToString());
					Response.AddParam("exception_idx", ((int)dr["exception_idx"]).ToString());
					Response.AddParam("acknowledged", (bool)dr["acknowledged"] ? "1" : "0");
					Response.AddParam("visible", (bool)dr["visible"] ? "1" : "0");
					Response.AddParam("pos_idx", ((long)dr["pos_idx"]).ToString());
					Response.AddParam("va_checked", (bool)dr["va_checked"] ? "1" : "0");
					Response.AddParam("alarmflag", ((int)dr["flag"]).ToString());
					Response.AddParam("alarmnotes", (string)dr["notes"]);
					Response.AddParam("exception_description", (string)dr["exception_description"]);
					Response.AddParam("idx", ((long)dr["idx"]).ToString());
					Response.AddParam("receipt_no", dr.GetString("receipt_no", false));
					// Times use a 24-hour clock, so a time of 2:05:09 pm is written as 14:05:09
					// after the date.
					Response.AddParam("register_time", ((DateTime)dr["register_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
					Response.AddParam("server_time", ((DateTime)dr["server_time"]).ToString("yyyy-MM-dd HH:mm:ss"));
					Response.AddParam("item", dr.GetString("item", false));
					Response.AddParam("value_char", dr.GetString("value_char", false));
					// F2 fixes two decimals, so 3.5 becomes "3.50", using the current culture's
					// separator.
					Response.AddParam("value_num", dr.GetDecimal("value_num")?.ToString("F2") ?? "");
					Response.AddParam("sequence_num", dr.GetInt("sequence_num")?.ToString() ?? "");
					Response.AddParam("register_num", dr.GetInt("register_num")?.ToString() ?? "");
					Response.AddParam("terminal_num", ((int)dr["terminal_num"]).ToString());
					Response.AddParam("void", (bool)dr["void"] ? "1" : "0");
					Response.AddParam("nosale", (bool)dr["nosale"] ? "1" : "0");
					Response.AddParam("quantity", dr.GetDecimal("quantity")?.ToString("F2") ?? "");
					Response.AddParam("cashier", dr.GetString("cashier", false));
				}
			}

			Response.AddParam("Result", "OK");
		}

		public void RunSQL()
		{
			// An empty SQL field leaves the response without any parameters, not even Result.
			if (!string.IsNullOrEmpty(Request.Field("SQL", "")))
			{
				DataTable dt;
				dt = DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.VIGILPOS, Request.Field("SQL", ""));

				RequestHelper.AddDataTable(dt, Response);
				Response.AddParam("Result", "OK");
			}
		}

		public void GetAlarmFlag()
		{
			// This uses the same procedure as LoadAlarmFlagSettings but emits only Name and Color,
			// without the index.
			string sSQL = "EXEC sp_get_alarm_flags";

			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			using (var sqlComm = new SqlCommand(sSQL, sqlConn))
			using (var dr = sqlComm.ExecuteReader())
			{
				while (dr.Read())
				{
					Response.AddParam("Name", (string)dr["Name"]);
					Response.AddParam("Color", ((int)dr["Color"]).ToString());
				}
			}

			Response.AddParam("Result", "OK");
		}

		public void SaveExceptions()
		{
			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			{
				// One connection serves every statement, with one Request record per statement. A
				// record with an empty SQL field is skipped but still advances the cursor. An
				// exception stops the loop, so the restart and the registry flag below run only
				// after every statement has succeeded.
				while (!Request.IsEOF())
				{
					string sSQL = Request.Field("SQL", "");

					if (!string.IsNullOrEmpty(sSQL))
						using (var sqlComm = new SqlCommand(sSQL, sqlConn))
							sqlComm.ExecuteNonQuery();

					Request.MoveNext();
				}
			}

			ServiceManager.RestartService("vigil.scavenger");
			RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZENLELIX Tech\Vigil POS\", "SettingsChanged", 1, RegistryView.Registry32);

			Response.AddParam("Result", "OK");
		}

		public void GetSettings()
		{
			// Local entries carry field_type Local, and the query tags database rows as Global.
			// These are the same two values that SaveSettings dispatches on, so the output can be
			// sent back unchanged.
			VPOSLoadLocalSettings();

			// Load the db settings.
			string sSQL = "SELECT field_name, field_value, 'Global' as field_type from GlobalSettings";
			DataTable dt = DatabaseUtil.GetDataTable(Vigil.Dvr.Server.Database.DatabaseLocationType.VIGILPOS, sSQL);
			RequestHelper.AddDataTable(dt, Response);

			// Fetch the Alarm Flag.
			LoadAlarmFlagSettings();

			Response.AddParam("Result", "OK");
		}

		public void SaveSettings(bool bSaveAlarmFlags = true)
		{
			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			{
				while (!Request.IsEOF())
				{
					var field_name = Request.Field("field_name", "");
					var field_value = Request.Field("field_value", "");
					// Reg_Type falls back to 0 when it is missing or not numeric. Zero matches
					// neither registry branch, so such a Local row writes nothing.
					var reg_type = Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(Request.Field("Reg_Type", ""), 0);

					if (!string.IsNullOrEmpty(field_name))
					{
						// Rows whose field_type is neither Global nor Local are skipped without
						// error.
						if (Request.Field("field_type", "") == "Global")
						{
							// Save settings.
							var sSQL = "EXEC sp_set_global_setting @field_name, @field_value";

							using (var sqlComm = new SqlCommand(sSQL, sqlConn))
							{
								sqlComm.Parameters.AddWithValue("@field_name", field_name);
								sqlComm.Parameters.AddWithValue("@field_value", field_value);
								sqlComm.ExecuteNonQuery();
							}
						}
						else if (Request.Field("field_type", "") == "Local")
						{
							// Type 1 stores the text as a string value. Type 4 parses it as a
							// 32-bit integer, so unparsable text such as "abc" is stored as 0.
							if (reg_type == 1) // RT_SZ
								RegistryUtil.WriteStringValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZENLELIX Tech\Vigil POS\", field_name, field_value, RegistryView.Registry32);
							else if (reg_type == 4) // RT_DWORD
								RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZENLELIX Tech\Vigil POS\", field_name, Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(field_value, 0), RegistryView.Registry32);
						}
					}

					Request.MoveNext();
				}
			}

			// SaveAlarmFlagSettings rewinds the Request with MoveFirst and rereads the same
			// records for alarm flag fields. It must therefore run after the settings loop has
			// finished with the cursor.
			if (bSaveAlarmFlags)
				SaveAlarmFlagSettings();
			ServiceManager.RestartService("vigil.scavenger");
			RegistryUtil.WriteIntValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZENLELIX Tech\Vigil POS\", "SettingsChanged", 1, RegistryView.Registry32);

			Response.AddParam("Result", "OK");
		}

		private void VPOSLoadLocalSettings()
		{
			VPOSReadLocalSetting(REG_KEY_AUDIO_FILE_ENABLED, DEFAULT_AUDIO_FILE_ENABLED);
			VPOSReadLocalSetting(REG_KEY_AUDIO_FILE_PATH, DEFAULT_AUDIO_FILE_PATH);
			VPOSReadLocalSetting(REG_KEY_LOAD_DISTINCT_ITEMS, DEFAULT_LOAD_DISTINCT_ITEMS);
			VPOSReadLocalSetting(REG_KEY_LOGIN_ENABLED, DEFAULT_LOGIN_ENABLED);
			VPOSReadLocalSetting(REG_KEY_PASSWORD, DEFAULT_PASSWORD);
			VPOSReadLocalSetting(REG_KEY_PLAYBACK_TIME_FRAME, DEFAULT_PLAYBACK_TIME_FRAME);
			VPOSReadLocalSetting(REG_KEY_USERNAME, DEFAULT_USERNAME);
			VPOSReadLocalSetting(REG_KEY_SUPPRESS_ALARMS_DURING_PLAYBACK, DEFAULT_SUPPRESS_ALARMS_DURING_PLAYBACK);
			VPOSReadLocalSetting(REG_KEY_CLOSE_ON_SAVE, DEFAULT_CLOSE_ON_SAVE);
		}

		/// <summary>
		/// Emits one field_name/field_value/field_type triple, passing sDefaultValue to the
		/// registry read as the fallback.
		/// </summary>
		private void VPOSReadLocalSetting(string sFieldName, string sDefaultValue)
		{
			Response.AddParam("field_name", sFieldName);
			Response.AddParam("field_value", RegistryUtil.ReadStringValue(RegistryHive.HKEY_LOCAL_MACHINE, @"SOFTWARE\ZENLELIX Tech\Vigil POS\", sFieldName, sDefaultValue, RegistryView.Registry32));
			Response.AddParam("field_type", "Local");
		}

		private void LoadAlarmFlagSettings()
		{
			string sSQL = "EXEC sp_get_alarm_flags";

			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			using (var sqlComm = new SqlCommand(sSQL, sqlConn))
			using (var dr = sqlComm.ExecuteReader())
				while (dr.Read())
				{
					Response.AddParam("alarmflag_idx", ((int)dr["idx"]).ToString());
					Response.AddParam("alarmflag_name", (string)dr["name"]);
					Response.AddParam("alarmflag_color", ((int)dr["color"]).ToString());
				}
		}

		private void SaveAlarmFlagSettings()
		{
			Request.MoveFirst();

			using (var sqlConn = DatabaseUtil.GetVigilPosDB())
			{
				// All flags are cleared before the request's flags are re-added, so any flag
				// absent from the request is dropped.
				using (var sqlCommDelete = new SqlCommand("EXEC sp_clear_alarm_flags", sqlConn))
					sqlCommDelete.ExecuteNonQuery();

				while (!Request.IsEOF())
				{
					var alarmflag_idx = Request.Field("alarmflag_idx", "");
					var alarmflag_name = Request.Field("alarmflag_name", "");
					var alarmflag_color = Request.Field("alarmflag_color", "");

					// Records lacking an idx or a name are skipped. The idx is passed as text, and
					// the color falls back to 0 when it is not numeric.
					if ((alarmflag_idx.Length > 0) && (alarmflag_name.Length > 0))
					{
						string sSQL;
						sSQL = @"EXEC sp_add_alarm_flag @alarmflag_idx, @alarmflag_name, @alarmflag_color";

						using (var sqlComm = new SqlCommand(sSQL, sqlConn))
						{
							sqlComm.Parameters.AddWithValue("@alarmflag_idx", alarmflag_idx);
							sqlComm.Parameters.AddWithValue("@alarmflag_name", alarmflag_name);
							sqlComm.Parameters.AddWithValue("@alarmflag_color", Vigil.Utils.NoneExceptionConvert.ToInt32WithDefault(alarmflag_color, 0));
							sqlComm.ExecuteNonQuery();
						}
					}

					Request.MoveNext();
				}
			}
		}
	}
}
