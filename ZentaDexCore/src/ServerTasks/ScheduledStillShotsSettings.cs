/*
 * Loads, saves and evaluates the schedule for periodic still-shot exports, kept as named values
 * under one registry key below the relay server root. The constructor calls Load, so each instance
 * starts from the stored values, and Load can be called again to pick up later changes. Save
 * writes the schedule, email and FTP fields back but not LastExport; only UpdateLastExport writes
 * that, stamping the current local time. IsTimeToRun compares the clock with the in-memory
 * LastExport, which changes only on Load, so UpdateLastExport alone does not make IsTimeToRun
 * return false.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Mail;
using ZentaDex.Core;

namespace ZentaDex.Core.ServerTasks
{
		internal class ScheduledStillShotsSettings
		{
				/// <summary>
				/// Both enums are stored as their integer values (Original is 0, Daily is 0, Weekly
				/// 1, Minutes 2), so reordering members changes what already-stored settings mean.
				/// </summary>
				public enum EnumImageSize { Original, Thumbnail, Small, Medium, Large }
				public enum EnumScheduleType { Daily, Weekly, Minutes }

				/// <summary>
				/// Most properties have private setters and change only through Load; Interval,
				/// EmailEnabled and the three recipient lists can also be set from outside.
				/// </summary>
				public List<int> Cameras { get; private set; }
				public EnumImageSize ImageSize { get; private set; }
				public EnumScheduleType ScheduleType { get; private set; }
				public TimeSpan TimeOfDay { get; private set; }
				public DayOfWeek ScheduleDayOfWeek { get; private set; }
				/// <summary>
				/// Minutes between exports for the Minutes schedule; the Daily and Weekly branches
				/// of IsTimeToRun ignore it.
				/// </summary>
				public int Interval { get; set; }
				public DateTime LastExport { get; private set; }

				public bool EmailEnabled { get; set; }
				public string EmailFromAddress { get; private set; }
				public string EmailFromName { get; private set; }
				public string EmailSubject { get; private set; }
				public string EmailBody { get; private set; }
				public List<string> EmailRecipients { get; set; }
				public List<string> EmailRecipientsCc { get; set; }
				public List<string> EmailRecipientsBcc { get; set; }

				public bool FTPEnabled { get; private set; }
				public string FTPAddress { get; private set; }
				public int FTPPort { get; private set; }
				public bool FTPUseSSL { get; private set; }
				public string FTPUsername { get; private set; }
				public string FTPPassword { get; private set; }
				public string FTPPath { get; private set; }
				public int FTPTimeoutSeconds { get; private set; }

				/// <summary>
				/// Relative key path; every read and write pairs it with
				/// RelayEngine.RELAY_SERVER_REGISTRY_ROOT.
				/// </summary>
				private const string SettingsBaseRegistryPath = "Software\\ZenleBex\\Vigil DVR\\ScheduledStillShots";

				public ScheduledStillShotsSettings()
				{
						Load();
				}

		/// <summary>
		/// Reload scheduled task settings from the registry (after potential change via webserver)
		/// </summary>
				public void Load()
				{
						List<int> cameras = new List<int>();
						// Cameras are stored as one semicolon-separated string; entries that do
						// not parse as integers, including the empty entry from an empty value,
						// are dropped, so "1;3;x;;7" gives [1, 3, 7].
						string[] cameraNumbers = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "Cameras", "").Split(';');
						foreach (string cameraNum in cameraNumbers)
						{
								int num;
								if (Int32.TryParse(cameraNum, out num))
										cameras.Add(num);
						}
						Cameras = cameras;

						// Stored integers are cast straight to the enum types, with Original and
						// Daily passed as the defaults.
						ImageSize = (EnumImageSize)Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "ImageSize", (Int32)EnumImageSize.Original);
						ScheduleType = (EnumScheduleType)Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "ScheduleType", (Int32)EnumScheduleType.Daily);
						TimeSpan time;
						// If the stored text is empty or does not parse, TimeOfDay keeps its
						// previous value: zero (midnight) on the first Load, or the last good
						// value on a reload.
						if (TimeSpan.TryParse(Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "TimeOfDay", ""), out time))
								TimeOfDay = time;
						// Stored as the DayOfWeek integer, where Sunday is 0 and Saturday is 6.
						ScheduleDayOfWeek = (DayOfWeek)Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "DayOfWeek", (Int32)DayOfWeek.Sunday);
						Interval = Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "Interval", 1);

						EmailEnabled = Utils.RegistryUtil.ReadBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailEnabled");
						EmailFromName = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailFromName", "");
						EmailFromAddress = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailFromAddress", "");
						EmailSubject = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailSubject", "");
						EmailBody = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailBody", "");
						// Recipient lists split on ';' and drop empty entries, so an empty value
						// gives an empty list and "a;;b" gives two entries; Save joins them with
						// ';' again.
						EmailRecipients = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipients", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
						EmailRecipientsCc = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipientsCc", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();
						EmailRecipientsBcc = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipientsBcc", "").Split(new char[] { ';' }, StringSplitOptions.RemoveEmptyEntries).ToList();

						FTPEnabled = Utils.RegistryUtil.ReadBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPEnabled");
						FTPAddress = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPAddress", "");
						// The FTP port defaults to 21 and the timeout to 30 seconds.
						FTPPort = Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPort", 21);
						FTPUseSSL = Utils.RegistryUtil.ReadBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPUseSSL");
						FTPUsername = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPUsername", "");
						// Unlike the other fields, the password goes through the encrypted-string
						// read and write helpers.
						FTPPassword = Utils.RegistryUtil.ReadEncryptedStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPassword", "");
						FTPPath = Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPath", "");
						FTPTimeoutSeconds = Utils.RegistryUtil.ReadIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPTimeoutSeconds", 30);

						// Reset to MinValue first, so a missing, unparsable or future timestamp
						// leaves no older value behind; with MinValue every schedule type's
						// elapsed-time check passes.
						LastExport = DateTime.MinValue;
						DateTime lastExport;
						if (DateTime.TryParse(Utils.RegistryUtil.ReadStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "LastExport", ""), out lastExport))
						{
								// A stored time later than now is ignored and LastExport stays
								// MinValue, so the schedule counts as overdue instead of waiting
								// until that future time has passed.
								if(lastExport <= DateTime.Now)
										LastExport = lastExport;
						}
				}

				public void Save()
				{
						// Cameras are joined in the same format Load splits, so [1, 3, 7] is
						// written as "1;3;7".
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "Cameras", String.Join(";", this.Cameras.Select(c => c.ToString())));
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "ImageSize", (Int32)ImageSize);
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "ScheduleType", (Int32)ScheduleType);
						// The hh:mm:ss format keeps only hours, minutes and seconds; any days part
						// of TimeOfDay is not written.
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "TimeOfDay", TimeOfDay.ToString(@"hh\:mm\:ss"));
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "DayOfWeek", (Int32)ScheduleDayOfWeek);
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "Interval", Interval);

						Utils.RegistryUtil.WriteBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailEnabled", EmailEnabled);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailFromName", EmailFromName);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailFromAddress", EmailFromAddress);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailSubject", EmailSubject);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailBody", EmailBody);
						// The recipient lists must not be null when Save runs, since String.Join
						// throws on a null collection.
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipients", String.Join(";", this.EmailRecipients));
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipientsCc", String.Join(";", this.EmailRecipientsCc));
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "EmailRecipientsBcc", String.Join(";", this.EmailRecipientsBcc));


						Utils.RegistryUtil.WriteBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPEnabled", FTPEnabled);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPAddress", FTPAddress);
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPort", FTPPort);
						Utils.RegistryUtil.WriteBoolValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPUseSSL", FTPUseSSL);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPUsername", FTPUsername);
						Utils.RegistryUtil.WriteEncryptedStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPassword", FTPPassword);
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPPath", FTPPath);
						Utils.RegistryUtil.WriteIntValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "FTPTimeoutSeconds", FTPTimeoutSeconds);
				}

				public void UpdateLastExport()
				{
						// Writes the current local time as yyyy-MM-dd HH:mm:ss, dropping fractions
						// of a second; the LastExport property itself is not changed here.
						Utils.RegistryUtil.WriteStringValue(RelayEngine.RELAY_SERVER_REGISTRY_ROOT, SettingsBaseRegistryPath, "LastExport", DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss"));
		}

		/// <summary>
		/// This implementation assumes that at most one export is ever late; a late export is run once, not repeated for every missed slot.
		/// </summary>
		public bool IsTimeToRun()
		{
				// No schedule type is due while both email and FTP are disabled.
				if (!EmailEnabled && !FTPEnabled)
						return false;

				if (ScheduleType == EnumScheduleType.Daily)
				{
						// Daily: due once at least 24 hours have passed since LastExport and the
						// clock is at or past TimeOfDay. Example: with TimeOfDay 08:00 and the
						// last export yesterday at 08:00:05, only 23h59m55s have passed at 08:00
						// today, so it becomes due at 08:00:05.
						if ((DateTime.Now - LastExport).TotalDays >= 1)
								return DateTime.Now.TimeOfDay >= TimeOfDay;
				}
				else if (ScheduleType == EnumScheduleType.Weekly)
				{
						// Weekly: needs at least 7 days since LastExport, today equal to
						// ScheduleDayOfWeek, and the time at or past TimeOfDay; on any other
						// weekday it returns false even when overdue.
						if ((DateTime.Now - LastExport).TotalDays >= 7)
								if (DateTime.Now.DayOfWeek == ScheduleDayOfWeek)
										return DateTime.Now.TimeOfDay >= TimeOfDay;
				}
				else if (ScheduleType == EnumScheduleType.Minutes)
				{
						// Minutes: due once Interval minutes have passed, whatever TimeOfDay or
						// the weekday; with Interval 15 and the last export at 10:00, it is due
						// from 10:15.
						return (DateTime.Now - LastExport).TotalMinutes >= Interval;
				}

				// Reached when the daily or weekly conditions are not met, or when ScheduleType
				// holds a value outside the three members.
				return false;
		}
		}
}
