/*
 * Integration tests for the server's database-backed commands. Each test seeds rows into the DVR,
 * POS or audit database through the static Exec and Scalar helpers, sends commands with
 * server.Ask, and reads the answer with All and First, which walk every row. Users and groups are
 * created through eAccessControl by AddUser and removed again in finally blocks. The settings
 * tests read the settings JSON, change one section, write the whole document back and restore it.
 * The logon limit, the failsafe administrator and the database port are set in the registry and
 * put back in finally, so later tests on the shared server are not affected.
 */
using System.Data;
using System.Data.SqlClient;
using System.Security.Cryptography;
using System.Text;
using Vigil.PInvoke;
using Vigil.PInvoke.Helpers;
using ZentaDex.Core.SystemHealth;
using ZentaDex.Core.Users;
using ZentaDex.Core.Utils;
using ZentaDex.Net;
using ZentaDex.Settings.Configuration;
using ZentaDex.Settings.Configuration.Data;
using ZentaDex.Settings.Configuration.EmailOverview;
using ZentaDex.Settings.Configuration.RelaysAlarms;
using ZentaDex.Settings.Configuration.Users;
using ZentaDex.Settings.Support;
using ZentaDex.Tests;
using static Vigil.Dvr.Server.Database;

namespace ZentaDex.Core.Tests;

/// <summary>
/// The jobs that read or write the database, each asked on the data port of the test server (or called as the
/// program calls it) against the SQL Server stand-in; rows a search needs are inserted first, each test on its own
/// dates, names and cameras.
/// </summary>
[Collection("Server")]
public class DatabaseJobTests(ServerFixture fixture)
{
    /// <summary>
    /// Registry key under LocalMachine that holds the failsafe administrator values; with
    /// "\Database" appended it holds the SQL port that the health check reads.
    /// </summary>
    const string Dvr = @"Software\ZENLELIX Tech\Vigil DVR";
    /// <summary>
    /// Administrator account the server is expected to have; many tests log on with it or use it as
    /// the owner of saved data.
    /// </summary>
    const string Admin = "admin", AdminPassword = "zentadex-admin";
    /// <summary>
    /// Comes from the shared fixture, so every test in the "Server" collection talks to the same
    /// server and database. Rows and users that a test leaves behind stay visible to the others.
    /// </summary>
    readonly TestServer server = fixture.Server;

    // ---- login ----------------------------------------------------------------------------------------------

    [Fact]
    public void LoginChecksThePasswordInTheDatabase()
    {
        VigilParser right = Login(Admin, AdminPassword);
        // logged_on reports the password check separately from Result, so a correct password is
        // shown by logged_on alone.
        Assert.Equal("True", First(right, "logged_on"));
        Assert.Equal("Failed", First(right, "Result")); // the licence stand-in refuses (DESIGN.md)
        // Each permission comes back as its own row with a PermID field; All gathers them from
        // every row.
        Assert.Contains("70", All(right, "PermID"));
        // The same password sent as lowercase hex MD5 with IsHashed set to 1 is accepted as well.
        Assert.Equal("True", First(server.Ask("eLogin", ("UserName", Admin), ("Password", Md5Hex(AdminPassword)), ("IsHashed", "1")), "logged_on"));

        // A wrong password gives logged_on False. Result is "Failed" here as well, so only
        // logged_on tells the two logins apart.
        VigilParser wrong = Login(Admin, "wrong");
        Assert.Equal("False", First(wrong, "logged_on"));
        Assert.Equal("Failed", First(wrong, "Result"));
    }

    [Fact]
    public void LoginLocksOutAUserAfterThreeFailuresButNeverAnAdministrator()
    {
        // This user gets one permission and its own group, so it is an ordinary user and not an
        // administrator.
        AddUser("lock-user", "lock-pass", "LockGroup", 60);
        // The logon limit is switched on for this test only. The finally block turns it off again
        // so that the failed logins here cannot lock out other tests.
        using (var settings = new ATLVIGILLib.Settings())
            settings.EnableLogonLimit = true;
        try
        {
            // Three failed attempts are made from the same client id for both the user and the
            // administrator.
            for (int i = 0; i < 3; i++)
            {
                Assert.Equal("Failed", First(Login("lock-user", "bad", "client-a"), "Result"));
                // The administrator's failures are interleaved and their answers are not checked;
                // the assertion further down shows they never block the administrator.
                Login(Admin, "bad", "client-a");
            }
            // After three failures, even the correct password from the same client answers Result
            // "Invalid".
            Assert.Equal("Invalid", First(Login("lock-user", "lock-pass", "client-a"), "Result"));
            // A different client id is not blocked, so failures are counted per user and client id
            // pair.
            Assert.Equal("True", First(Login("lock-user", "lock-pass", "client-b"), "logged_on"));
            Assert.Equal("True", First(Login(Admin, AdminPassword, "client-a"), "logged_on"));

            // RESETINVALIDLOGINS clears the counters, after which the blocked client can log on
            // again.
            Assert.Equal("OK", server.Ask("eRemoteServerSettingsCommand", ("Operator", "RESETINVALIDLOGINS")).Field("Result"));
            Assert.Equal("True", First(Login("lock-user", "lock-pass", "client-a"), "logged_on"));
        }
        finally
        {
            // Runs even when an assertion fails, so the limit never stays on for the tests that
            // follow.
            using (var settings = new ATLVIGILLib.Settings())
                settings.EnableLogonLimit = false;
            RemoveUser("lock-user", "LockGroup");
        }
    }

    [Fact]
    public void FailsafeAdministratorOfTheEncryptedRegistryValuesLogsOn()
    {
        // Both values are written encrypted, in the form the server reads for its failsafe
        // account.
        RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, Dvr, "FailsafeAdminUsername", "rescue");
        RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, Dvr, "FailsafeAdminPassword", "rescue-pass");
        try
        {
            // The name is sent in a different case from the stored one and still logs on, so the
            // name compare ignores case. The password compare does not.
            VigilParser login = Login("Rescue", "rescue-pass");
            Assert.Equal("True", First(login, "logged_on"));
            Assert.Equal("True", First(login, "IsFailsafeAdmin"));
            // The failsafe login carries PermID 73 among its permissions.
            Assert.Contains("73", All(login, "PermID"));
            // The right name with a wrong password is refused.
            Assert.Equal("False", First(Login("rescue", "rescue-other"), "logged_on"));
        }
        finally
        {
            // Both values are overwritten in finally, whether or not the assertions passed.
            RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, Dvr, "FailsafeAdminUsername", "");
            RegistryUtil.WriteEncryptedStringValue(RegistryHive.LocalMachine, Dvr, "FailsafeAdminPassword", "");
        }
    }

    [Fact]
    public void CompositeLoginAnswersItsEmbeddedRequestsForTheUsersCameras()
    {
        AddUser("viewer", "view-pass", "Viewers", 60, 100); // camera 1 only
        try
        {
            // Both camera-name commands are embedded in the one login request; each must answer
            // only for the viewer's permitted cameras.
            string[] commands = { "eGetCameraNames", "eGetCameraNamesForSearch" };
            var request = new VigilRequest();
            // IsCompositeCmd marks the login as carrying embedded commands.
            foreach (var (key, value) in new[] { ("Command", "eLogin"), ("UserName", "viewer"), ("Password", "view-pass"), ("IsCompositeCmd", "1") })
                request.AddParam(key, value);
            foreach (string command in commands)
            {
                // Each embedded command is built as a full request of its own. Its raw data is
                // encoded and carried in a parameter whose key names the command in brackets.
                var embedded = new VigilRequest();
                embedded.AddParam("Command", command);
                embedded.AddParam("UserName", "viewer");
                request.AddParam($"CompositeEmbeddedCmdName[{command}]", RequestCompositeEncoder.EncodeRawData(embedded.Data));
            }

            // A single round trip logs on and answers every embedded command.
            VigilParser login = server.Ask(request);
            Assert.Equal("1", First(login, "CompositeLoginSupported"));
            foreach (string command in commands)
            {
                // Each embedded answer comes back under the same bracketed key. It is decoded into
                // a fresh parser, and DataEnd is called before any field is read.
                var answer = new VigilParser { Data = RequestCompositeEncoder.DecodeRawData(First(login, $"CompositeEmbeddedCmdName[{command}]")) };
                answer.DataEnd();
                // Channel0Name holds "Camera 1", so channel indexes here are zero-based.
                Assert.Equal("Camera 1", First(answer, "Channel0Name"));
                // First returns "" both for a missing field and for an empty one. This line
                // therefore checks that the second channel is absent or blank.
                Assert.Equal("", First(answer, "Channel1Name"));
            }
        }
        finally
        {
            RemoveUser("viewer", "Viewers");
        }
    }

    // ---- users, groups, permissions ---------------------------------------------------------------------

    [Fact]
    public void AccessControlAddsAssignsListsAndRemovesUsersGroupsAndPermissions()
    {
        // Creates AclGroup with permissions 60 and 200 and puts acl-user in it; each step is
        // asserted inside AddUser.
        AddUser("acl-user", "acl-pass", "AclGroup", 60, 200);
        // A UserGroup query keyed by the user returns the user's groups in Field1.
        Assert.Equal(new[] { "AclGroup" }, All(AccessGet("UserGroup", "acl-user", ""), "Field1"));
        // Group permissions come back in the order they were assigned.
        Assert.Equal(new[] { "60", "200" }, All(AccessGet("GroupPermission", "", "AclGroup"), "Field1"));
        // Field1 of a Users row is the stored password hash in hex. Case is ignored because only
        // the digits matter.
        Assert.Equal(Md5Hex("acl-pass"), First(AccessGet("Users", "acl-user", ""), "Field1"), ignoreCase: true);

        // Removing a permission takes the group as Value1 and the permission number as Value2.
        Assert.Equal("OK", Access("Remove", "Permission", "AclGroup", "200"));
        Assert.Equal(new[] { "60" }, All(AccessGet("GroupPermission", "", "AclGroup"), "Field1"));
        Assert.Equal("OK", Access("Remove", "User", "acl-user", ""));
        // All drops empty values, so an empty list means no row with a user name came back.
        Assert.Empty(All(AccessGet("Users", "acl-user", ""), "Field0"));
        Assert.Equal("OK", Access("Remove", "Group", "AclGroup", ""));
        Assert.DoesNotContain("AclGroup", All(AccessGet("Groups", "", ""), "Field0"));
    }

    /// <summary>A 32-digit hex password is taken as the MD5 already; both go in as parameters, quotes and all.</summary>
    [Fact]
    public void AccessControlAddTakesA32DigitHexPasswordAsItsHash()
    {
        try
        {
            // The two calls differ only in the form of the password: one is already a hash, the
            // other is clear text.
            Assert.True(AccessControl.AccessControlAdd("User", "o'hashed", Md5Hex("secret"), false));
            Assert.True(AccessControl.AccessControlAdd("User", "o'clear", "secret", false));
            foreach (string user in new[] { "o'hashed", "o'clear" })
            {
                using DataTable table = AccessControl.AccessControlGet("Users", user);
                // Both rows must hold the same 16 raw MD5 bytes of "secret" in account_hashpass.
                // One is taken as given and the other is hashed on the way in.
                Assert.Equal(MD5.HashData(Encoding.UTF8.GetBytes("secret")), (byte[])table.Rows.Cast<DataRow>().Single()["account_hashpass"]);
            }
        }
        finally
        {
            // Runs in finally and ignores the results, so cleanup also happens when an Add failed.
            AccessControl.AccessControlRemove("User", "o'hashed", "");
            AccessControl.AccessControlRemove("User", "o'clear", "");
        }
    }

    [Fact]
    public void UsersSectionOfServerSettingsIsSavedAndReadBack()
    {
        // Reads the whole settings document, so the later save sends back every section and not
        // only Users.
        VigilConfigurationRoot config = GetSettings();
        config.Users.Groups.Add("Night");
        config.Users.GroupPermissions["Night"] = new() { 60, 300 };
        // The password is given in clear text with PasswordHashed false, so the server must hash
        // it when it stores it.
        config.Users.Users.Add(new VigilUser { Username = "night-guard", Password = "moon", PasswordHashed = false });
        config.Users.UserGroups["night-guard"] = new() { "Night" };
        try
        {
            Assert.Equal("OK", SetSettings(config));
            VigilUsersRoot users = GetSettings().Users;
            // The saved password comes back as the MD5 hex of "moon"; hex case is ignored.
            Assert.Equal(Md5Hex("moon"), users.Users.Single(u => u.Username == "night-guard").Password, ignoreCase: true);
            Assert.Equal(new[] { "Night" }, users.UserGroups["night-guard"]);
            Assert.Equal(new[] { 60, 300 }, users.GroupPermissions["Night"]);
            // Existing users, the administrator among them, survive a save that adds a user.
            Assert.Contains(Admin, users.Users.Select(u => u.Username));
            // A user created through settings can log on with the clear password.
            Assert.Equal("True", First(Login("night-guard", "moon"), "logged_on"));
        }
        finally
        {
            // The user is removed through access control rather than by saving settings again.
            RemoveUser("night-guard", "Night");
        }
    }

    // ---- footage, audio, timeline, tags -------------------------------------------------------------------

    [Fact]
    public void FootageSearchTotalsTheEventsOfTheCamerasAUserMaySee()
    {
        // Camera 0 gets two constant-recording events of 1800 s and 600 s; camera 1 gets one 600 s
        // motion event.
        InsertEvent(0, "2031-03-03 10:00:00", "2031-03-03 10:30:00", 18000, constant: true);
        InsertEvent(0, "2031-03-03 11:00:00", "2031-03-03 11:10:00", 6000, constant: true);
        InsertEvent(1, "2031-03-03 10:10:00", "2031-03-03 10:20:00", 3000, motion: true);
        AddUser("cam1-viewer", "cam1-pass", "Cam1Group", 60, 100);
        try
        {
            // Mode "-1" takes every recording kind, so both cameras appear, one row per camera.
            VigilParser all = SearchFootage(Admin, AdminPassword, "-1");
            Assert.Equal(new[] { "0", "1" }, All(all, "CameraNumber"));
            // Totals are summed per camera: 1800 + 600 = 2400 for camera 0, and 600 for camera 1.
            Assert.Equal(new[] { "2400", "600" }, All(all, "TotalSecs"));
            // Frames are summed the same way: 18000 + 6000 = 24000.
            Assert.Equal(new[] { "24000", "3000" }, All(all, "Frames"));
            // EndTime is the latest end among a camera's events, which is 11:10 for camera 0.
            Assert.Equal(new[] { "2031-03-03 11:10:00", "2031-03-03 10:20:00" }, All(all, "EndTime"));

            Assert.Equal(new[] { "1" }, All(SearchFootage(Admin, AdminPassword, "1"), "CameraNumber")); // motion only
            // The user holds permission 100 and sees CameraNumber 0 only, because event camera
            // numbers are zero-based.
            Assert.Equal(new[] { "0" }, All(SearchFootage("cam1-viewer", "cam1-pass", "-1"), "CameraNumber"));
            // A wrong password gets an empty answer rather than an error row.
            Assert.Empty(All(SearchFootage(Admin, "wrong", "-1"), "CameraNumber"));
        }
        finally
        {
            RemoveUser("cam1-viewer", "Cam1Group");
        }
    }

    [Fact]
    public void AudioSearchListsTheFilesOfTheChannelInTheTimeRange()
    {
        // Directory row 31 supplies the path that is joined to each file name.
        Exec(DatabaseLocationType.VigilDVR, "INSERT INTO audio_directory (idx, directory) VALUES (31, @d)", ("@d", "/audio/"));
        // Two files on channel 1, at 08:00–08:15 and 09:00–09:05.
        Exec(DatabaseLocationType.VigilDVR, "INSERT INTO audioevents (channel_number, start_time, end_time, directory_id, footage_filename) VALUES " +
             "(1, '2031-03-04 08:00:00', '2031-03-04 08:15:00', 31, 'a1-0800.wav'), (1, '2031-03-04 09:00:00', '2031-03-04 09:05:00', 31, 'a1-0900.wav')");

        // The range 08:10–08:30 overlaps the first file even though that file starts before the
        // range. The second file lies outside it.
        VigilParser found = server.Ask("eSearchAudio", ("UserName", Admin), ("Password", AdminPassword), ("Channel", "1"),
            ("StartTime", "2031-03-04 08:10:00"), ("EndTime", "2031-03-04 08:30:00"));
        // AudioFile is the directory path and the file name joined: "/audio/" + "a1-0800.wav".
        Assert.Equal(new[] { "/audio/a1-0800.wav" }, All(found, "AudioFile"));
        Assert.Equal("1", First(found, "Count"));
    }

    [Fact]
    public void TimelineGivesTheDaysOfVideoAndTheFootageOfADay()
    {
        // Camera 2's event runs past midnight, so it touches two days.
        InsertEvent(1, "2031-03-05 07:00:00", "2031-03-05 07:45:00", 100, constant: true);
        InsertEvent(2, "2031-03-05 23:50:00", "2031-03-06 00:10:00", 100, constant: true);

        // Days are returned as Date rows set at midnight.
        VigilParser days = server.Ask("eTimeLineCommand", ("SubCommand", "GetDaysofVideo"));
        // Contains rather than Equal is used because events from other tests add days of their
        // own.
        Assert.Contains("2031-03-05 00:00:00", All(days, "Date"));
        // The count subcommand must agree with the number of Date rows listed.
        Assert.Equal(All(days, "Date").Count.ToString(), First(server.Ask("eTimeLineCommand", ("SubCommand", "CountDaysofVideo")), "Count"));

        // Camera "-1" means every camera. The second day returns only camera 2's event, found by
        // its overlap even though it starts the evening before.
        VigilParser day = server.Ask("eTimeLineCommand", ("SubCommand", "GetData"), ("Date", "2031-03-06"), ("Camera", "-1"));
        Assert.Equal(new[] { "2" }, All(day, "Camera"));
        Assert.Equal(new[] { "2031-03-05 23:50:00" }, All(day, "StartTime"));
        // A camera filter on the first day keeps only camera 1's event.
        Assert.Equal(new[] { "1" }, All(server.Ask("eTimeLineCommand", ("SubCommand", "GetData"), ("Date", "2031-03-05"), ("Camera", "1")), "Camera"));
    }

    [Fact]
    public void FootageStatsGiveTheRangeOfEachChannelOfAPartition()
    {
        // One channel, two events on consecutive days, both in partition 2.
        InsertEvent(3, "2031-03-09 08:00:00", "2031-03-09 09:00:00", 100, constant: true, partition: 2);
        InsertEvent(3, "2031-03-10 08:00:00", "2031-03-10 09:00:00", 100, constant: true, partition: 2);

        VigilParser stats = server.Ask("eFootageStatsCommand", ("Operation", "GetDetailedFootageRange"), ("PartitionType", "2"));
        Assert.Equal("OK", First(stats, "Result"));
        // One row per channel: the earliest start and the latest end across both events.
        Assert.Equal(new[] { "3" }, All(stats, "Channel"));
        Assert.Equal(new[] { "2031-03-09 08:00:00" }, All(stats, "StartTime"));
        Assert.Equal(new[] { "2031-03-10 09:00:00" }, All(stats, "EndTime"));
    }

    /// <summary>
    /// A tag is added with IDX "0", changed by sending its own idx back through the same Add
    /// operation, and then removed.
    /// </summary>
    [Fact]
    public void TaggedFootageIsAddedChangedListedAndRemoved()
    {
        (string, string)[] Tag(string idx, string notes) => new[] {
            ("Operation", "Add"), ("IDX", idx), ("CameraNumber", "2"), ("StartTime", "2031-03-11 08:00:00"), ("EndTime", "2031-03-11 08:10:00"),
            ("CueTime", "2031-03-11 08:05:00"), ("Description", "Driver's door"), ("Notes", notes), ("Username", "tagger"),
            ("digital_preset", "1"), ("physical_preset", "2") };
        // Lists the tags saved under the user name "tagger".
        VigilParser Tags() => server.Ask("eTagFootageCommand", ("Operation", "Get"), ("Username", "tagger"), ("Limit", "0"), ("MaxIDX", "0"));

        Assert.Equal("OK", server.Ask("eTagFootageCommand", Tag("0", "first")).Field("Result"));
        VigilParser added = Tags();
        // The new tag's idx is taken from the listing and reused for the update and the removal.
        string idx = First(added, "idx");
        Assert.Equal("Driver's door", First(added, "description"));
        Assert.Equal("2031-03-11 08:05:00", First(added, "cue_time"));

        // An Add that carries an existing idx updates that tag. The list still holds a single idx,
        // now with the new notes.
        Assert.Equal("OK", server.Ask("eTagFootageCommand", Tag(idx, "second")).Field("Result"));
        VigilParser changed = Tags();
        Assert.Equal(new[] { idx }, All(changed, "idx"));
        Assert.Equal("second", First(changed, "notes"));

        Assert.Equal("OK", server.Ask("eTagFootageCommand", ("Operation", "Remove"), ("IDX", idx)).Field("Result"));
        // Once the only tag is gone, Get answers Result "Fail" instead of an empty OK.
        Assert.Equal("Fail", Tags().Field("Result"));
    }

    // ---- alarms -------------------------------------------------------------------------------------------

    [Fact]
    public void AlarmsArePolledSearchedAndKeepTheirNotes()
    {
        // ISNULL turns an empty table into 0, so the baseline idx always parses.
        long last = Convert.ToInt64(Scalar(DatabaseLocationType.VigilDVR, "SELECT ISNULL(MAX(idx), 0) FROM alarmevents"));
        // The old_* columns hold large integers. The search further down gives its range in the
        // same integers, and only the first alarm's old_start_time falls inside that range.
        Exec(DatabaseLocationType.VigilDVR, "INSERT INTO alarmevents (alarm_type, alarm_guid, alarm_input, alarm_name, camera_numbers, new_start_time, " +
             "old_start_time, old_end_time, priority, notes) VALUES (1, 'door-alarm', 1, 'Door', '0007', '2031-03-12 08:00:00', 136000000000000000, 136000000600000000, 2, ''), " +
             "(2, 'yard-alarm', 2, 'Yard', '0008', '2031-03-12 09:00:00', 136000036000000000, NULL, 9, '')");

        // Given the baseline idx, GetLiveAlarm returns the rows added after it, which are exactly
        // these two, in insert order.
        VigilParser live = server.Ask("eSrvAlarmCommon", ("SubCommand", "GetLiveAlarm"), ("idx", last.ToString()));
        Assert.Equal(new[] { "door-alarm", "yard-alarm" }, All(live, "alarm_guid"));
        Assert.Equal(new[] { "2031-03-12 08:00:00", "2031-03-12 09:00:00" }, All(live, "new_start_time"));

        // camera_numbers "7" matches the stored "0007", and alarm_type "-1" matches any type.
        VigilParser found = server.Ask("eSrvAlarmCommon", ("SubCommand", "SearchAlarms"), ("alarm_type", "-1"), ("max_record", "10"), ("camera_numbers", "7"),
            ("start_time", "135999000000000000"), ("end_time", "136000010000000000"));
        Assert.Equal(new[] { "door-alarm" }, All(found, "alarm_guid"));
        // old_end_time is returned as the stored integer, not converted.
        Assert.Equal(new[] { "136000000600000000" }, All(found, "old_end_time"));

        // SetNotes takes repeated AlarmGUID and Notes pairs matched in order. The apostrophe in a
        // note must survive the save.
        Assert.Equal("OK", server.Ask("eSrvAlarmCommon", ("SubCommand", "SetNotes"), ("AlarmGUID", "door-alarm"), ("Notes", "guard's check"),
            ("AlarmGUID", "yard-alarm"), ("Notes", "cat")).Field("Result"));
        // GetNotes with repeated GUIDs returns the notes in the order the GUIDs were given.
        VigilParser notes = server.Ask("eSrvAlarmCommon", ("SubCommand", "GetNotes"), ("AlarmGUID", "door-alarm"), ("AlarmGUID", "yard-alarm"));
        Assert.Equal(new[] { "guard's check", "cat" }, All(notes, "Notes"));
    }

    // ---- POS ------------------------------------------------------------------------------------------------

    [Fact]
    public void PosSearchAndLivePosAnswerFromThePosRecords()
    {
        // Baseline idx for the live POS query further down.
        long last = Convert.ToInt64(Scalar(DatabaseLocationType.VigilPOS, "SELECT ISNULL(MAX(idx), 0) FROM posdata"));
        InsertPos("2031-03-13 08:00:00", "Coffee", 2.5m, "T-R1");
        InsertPos("2031-03-13 08:00:10", "Bagel", 3.25m, "T-R1");
        InsertPos("2031-03-13 08:30:00", "Milk", 1.1m, "T-R2");

        // Both items of receipt T-R1 come back newest first: Bagel at 08:00:10 ahead of Coffee at
        // 08:00:00.
        Assert.Equal(new[] { "Bagel", "Coffee" }, All(server.Ask("eSearchPOS", ("ReceiptNo", "T-R1")), "item"));
        // With these bounds and AND, Bagel at 3.25 is dropped and Coffee at 2.50 and Milk at 1.10
        // stay. ASC orders the rows by time.
        VigilParser range = server.Ask("eSearchPOS", ("StartTime", "2031-03-13 00:00:00"), ("EndTime", "2031-03-13 23:59:59"), ("Order", "ASC"),
            ("MinValue", "3"), ("MaxValue", "1"), ("andor", "AND"));
        Assert.Equal(new[] { "Coffee", "Milk" }, All(range, "item"));
        // value_num is formatted with two decimals: 2.5 becomes "2.50".
        Assert.Equal(new[] { "2.50", "1.10" }, All(range, "value_num"));

        // Coffee, the first row inserted after the baseline, is left out, so only rows after the
        // given idx come back.
        VigilParser live = server.Ask("eLivePOS", ("idx", (last + 1).ToString()));
        Assert.Equal(new[] { "Bagel", "Milk" }, All(live, "item"));
        Assert.Equal(new[] { "T-R1", "T-R2" }, All(live, "receipt_no"));
    }

    [Fact]
    public void VposCommonSavesAndReadsExceptionsSettingsAlarmFlagsAndAlarms()
    {
        // SaveExceptions runs the SQL it is given; the Exception table is named without a database
        // prefix.
        Assert.Equal("OK", server.Ask("eVPOSCommon", ("SubCommand", "SaveExceptions"),
            ("SQL", "INSERT INTO Exception (exception_idx, exception_description) VALUES (41, N'Big refund')")).Field("Result"));
        // RunSQL returns the result columns of any query as fields, here read with a fully
        // qualified table name.
        Assert.Equal(new[] { "Big refund" }, All(server.Ask("eVPOSCommon", ("SubCommand", "RunSQL"),
            ("SQL", "SELECT exception_description FROM [Vigil-POS].[dbo].[Exception] WHERE exception_idx = 41")), "exception_description"));

        // The refund row's idx links the alarm below to it.
        long pos = InsertPos("2031-03-14 08:00:00", "Refund", -40m, "T-R9");
        Exec(DatabaseLocationType.VigilPOS, "INSERT INTO Alarm (exception_idx, pos_idx, flag, notes) VALUES (41, @p, 1, 'seen')", ("@p", pos));
        // GetAlarms runs the caller's query on vw_alarms. The view adds the exception's
        // description and the POS value to each alarm.
        VigilParser alarms = server.Ask("eVPOSCommon", ("SubCommand", "GetAlarms"), ("SQL", "SELECT TOP 10 * FROM vw_alarms WITH (NOLOCK) WHERE exception_idx = 41"));
        Assert.Equal(new[] { "Big refund" }, All(alarms, "exception_description"));
        Assert.Equal(new[] { pos.ToString() }, All(alarms, "pos_idx"));
        // A negative value keeps its sign and two decimals: -40 becomes "-40.00".
        Assert.Equal(new[] { "-40.00" }, All(alarms, "value_num"));

        var save = new VigilRequest();
        // The keys repeat, and each run of keys forms one row. One request thus saves a settings
        // field and two alarm flags.
        foreach (var (key, value) in new[] { ("Command", "eVPOSCommon"), ("SubCommand", "SaveSettings"), ("field_name", "MaxRefund"), ("field_value", "50"),
                     ("field_type", "Global"), ("alarmflag_idx", "1"), ("alarmflag_name", "Red"), ("alarmflag_color", "255"),
                     ("field_name", ""), ("alarmflag_idx", "2"), ("alarmflag_name", "Green"), ("alarmflag_color", "65280") })
            save.AddParam(key, value);
        Assert.Equal("OK", server.Ask(save).Field("Result"));

        VigilParser settings = server.Ask("eVPOSCommon", ("SubCommand", "GetSettings"));
        // The row is found by name because other settings rows may already exist.
        int row = All(settings, "field_name").IndexOf("MaxRefund");
        Assert.Equal("Global", All(settings, "field_type")[row]);
        Assert.Equal(new[] { "Red", "Green" }, All(settings, "alarmflag_name"));
        // GetAlarmFlag answers each flag's colour under the field name Color.
        Assert.Equal(new[] { "255", "65280" }, All(server.Ask("eVPOSCommon", ("SubCommand", "GetAlarmFlag")), "Color"));
    }

    [Fact]
    public void DataSectionKeepsPosConnectionsPriorityCamerasAndIgnoreText()
    {
        VigilConfigurationRoot config = GetSettings();
        // Key 1 gets one enabled TCP server connection on port 5001.
        config.Data.POSConnectionSettings[1] = new VigilPOSConnectionSettings { Enabled = true, ConnectionType = EnumPOSConnectionType.TCPServer, IPPort = 5001 };
        config.Data.PriorityCameras[1] = new() { new VigilPOSPriorityCamera { Register = 1, Camera = 2, Preset = 3 } };
        config.Data.POSIgnoreFields = new() { new VigilPOSIgnoreText { Field = EnumPOSIgnoreTextField.Code, Text = "it's" } };
        try
        {
            Assert.Equal("OK", SetSettings(config));
            VigilDataRoot data = GetSettings().Data;
            Assert.Equal("it's", data.POSIgnoreFields.Single().Text);
            Assert.Equal(EnumPOSIgnoreTextField.Code, data.POSIgnoreFields.Single().Field);

            Assert.Equal("1", First(server.Ask("eGetRegisterInfo"), "POSCount"));
            Assert.Equal("0001:2:3", First(server.Ask("eGetPOSMappings"), "POSMap1"));
            VigilParser priority = server.Ask("eGetPOSPriorityCameras");
            // The answer is zero-based where the settings are not. Register 1 becomes register 0
            // and camera 2 becomes camera 1, while the preset stays 3.
            Assert.Equal(("0", "0", "1", "3"), (First(priority, "TerminalNumber"), First(priority, "RegisterNumber"), First(priority, "CameraNumber"), First(priority, "Preset")));
            // A lookup by the same zero-based terminal and register gives camera 1, matching the
            // priority camera above.
            Assert.Equal("1", First(server.Ask("eGetCameraFromRegister", ("TerminalNumber", "0"), ("RegisterNumber", "0")), "CameraFromRegister"));
        }
        finally
        {
            // The sections are cleared and saved again. The result is not checked, so a failed
            // restore shows up only in later tests.
            config.Data.POSConnectionSettings.Clear();
            config.Data.PriorityCameras[1] = new();
            config.Data.POSIgnoreFields.Clear();
            SetSettings(config);
        }
    }

    // ---- schedules, relays/alarms, e-mail ---------------------------------------------------------------

    [Fact]
    public void ProcessScheduleReplacesAndReadsACamerasSchedule()
    {
        // Operation "2" writes schedule rows and Operation "1" reads them; Set prepends the write
        // operation to the rows it is given.
        VigilParser Set(params (string, string)[] rows) => server.Ask("eProcessSchedule", rows.Prepend(("Operation", "2")).ToArray());
        // A row for day 4 is written first, so the replacing call below has something to remove.
        Set(("CameraNumber", "3"), ("DayOfWeek", "4"), ("StartTime", "0"), ("StopTime", "60"), ("RecordMode", "0"));
        // The answer echoes Operation "2" when the write succeeds.
        Assert.Equal("2", Set(("CameraNumber", "3"), ("DayOfWeek", ""), // an empty day clears the camera first
            ("CameraNumber", "3"), ("DayOfWeek", "1"), ("StartTime", "0"), ("StopTime", "720"), ("RecordMode", "0"),
            ("CameraNumber", "3"), ("DayOfWeek", "2"), ("StartTime", "480"), ("StopTime", "1080"), ("RecordMode", "1")).Field("Operation"));

        VigilParser schedule = server.Ask("eProcessSchedule", ("Operation", "1"), ("CameraNumber", "3"));
        // Only days 1 and 2 remain; the day 4 row from the first call has been replaced.
        Assert.Equal(new[] { "1", "2" }, All(schedule, "DayOfWeek"));
        Assert.Equal(new[] { "720", "1080" }, All(schedule, "StopTime"));
        Assert.Equal(new[] { "0", "1" }, All(schedule, "RecordMode"));
    }

    [Fact]
    public void RelaysAlarmsAndEmailSectionsKeepDioAlarmsAndTheirMail()
    {
        // The unchanged copy is kept so that the finally block can restore it; only the clone is
        // edited.
        VigilConfigurationRoot original = GetSettings();
        VigilConfigurationRoot config = original.Clone();
        // The device declares two inputs but names only the first.
        config.RelaysAlarms.DIODevices.Add(new VigilDIODevice { DeviceType = 8, DeviceNumber = 1, NumInputs = 2, StartInputNum = 1, InputNames = new() { "Door" } }); // the second input is unnamed
        config.RelaysAlarms.DIOSettings.Add(new VigilDIOSettings { DioEnabled = true, DwellSeconds = 7, AlarmCameras = new() { 1, 2 }, AlarmAudioChannels = new() { 1 },
            ScheduledEnabled = true, Schedule = new() { new VigilScheduleSpan { Day = 1, StartMinute = 0, EndMinute = 600, Mode = 1 } } });
        // A second DIO entry that sets nothing but its cameras.
        config.RelaysAlarms.DIOSettings.Add(new VigilDIOSettings { AlarmCameras = new() { 4 } });
        config.RelaysAlarms.DIOMailSettings[1] = new VigilEmailSettings { FromAddress = "dvr@site.test", FromName = "DVR", Subject = "Door", Body = "It's open", PreAlarmTime = 10 };
        config.EmailOverview.EmailMasterList = new() { "guard@site.test", "o'hara@site.test" };
        // The first recipient leaves RecipientType unset; the second asks for CC.
        config.EmailOverview.EmailRecipients = new() {
            new VigilEmailRecipient { Address = "guard@site.test", NotificationType = EnumEmailNotificationType.DIO, DIOInput = 0 },
            new VigilEmailRecipient { Address = "o'hara@site.test", RecipientType = EnumEmailRecipientType.CC, NotificationType = EnumEmailNotificationType.DIO, DIOInput = 0 } };
        try
        {
            Assert.Equal("OK", SetSettings(config));
            VigilConfigurationRoot saved = GetSettings();
            // The added device is the last one in the saved list.
            Assert.Equal("Door", saved.RelaysAlarms.DIODevices.Last().InputNames[0]);
            // The unnamed second input is given a generated name ending in " - 2", its input
            // number.
            Assert.EndsWith(" - 2", saved.RelaysAlarms.DIODevices.Last().InputNames[1]);
            VigilDIOSettings door = saved.RelaysAlarms.DIOSettings[0];
            Assert.Equal((true, 7), (door.DioEnabled, door.DwellSeconds));
            Assert.Equal(new[] { 1, 2 }, door.AlarmCameras);
            Assert.Equal(new[] { 1 }, door.AlarmAudioChannels);
            Assert.Equal(600, door.Schedule.Single().EndMinute);
            Assert.Equal(new[] { 4 }, saved.RelaysAlarms.DIOSettings[1].AlarmCameras);
            Assert.Equal(("dvr@site.test", "It's open", 10), (saved.RelaysAlarms.DIOMailSettings[1].FromAddress, saved.RelaysAlarms.DIOMailSettings[1].Body, saved.RelaysAlarms.DIOMailSettings[1].PreAlarmTime));
            Assert.Equal(new[] { "guard@site.test", "o'hara@site.test" }, saved.EmailOverview.EmailMasterList);
            // The first recipient comes back as To, the value read back when RecipientType was
            // left unset.
            Assert.Equal(new[] { EnumEmailRecipientType.To, EnumEmailRecipientType.CC }, saved.EmailOverview.EmailRecipients.Select(r => r.RecipientType));
        }
        finally
        {
            // The whole original configuration is written back, which undoes every section changed
            // above.
            SetSettings(original);
        }
    }

    // ---- user audit -----------------------------------------------------------------------------------------

    [Fact]
    public void UserAuditOperationsAnswerFromTheAuditDatabase()
    {
        // Row t3 has an empty event_type. All drops empty values, so t3 cannot appear in the
        // event_type list below either way.
        Exec(DatabaseLocationType.VigilAudit, "INSERT INTO audit_details (record_id, event_time, username, event_type, detail, detail_type) VALUES " +
             "('t1', '2031-03-15 08:00:00', 'auditee', 'login', 'PC1', 'Device'), ('t2', '2031-03-15 09:00:00', 'auditee', 'logoff', '', ''), " +
             "('t3', '2031-03-15 09:30:00', 'auditee', '', '2031-03-15', 'VPOSAlarmDate')");
        // Daily performance is cached per user and day; 80.5 and 95.25 are read back as formatted
        // text.
        Exec(DatabaseLocationType.VigilAudit, "INSERT INTO audit_daily_performance_cache (username, day, perf) VALUES ('auditee', '2031-03-14', 80.5), ('auditee', '2031-03-15', 95.25)");
        VigilParser Audit(params (string, string)[] fields) => server.Ask("eUserAuditCommand", fields);

        // Report type "2" maps to the keyword USER_EVENTS.
        Assert.Equal("USER_EVENTS", First(Audit(("Operation", "GetReportTypeKeyword"), ("ReportType", "2")), "keyword"));
        VigilParser report = Audit(("Operation", "GetReportData"), ("ReportType", "2"), ("UserOrGroup", "auditee"), ("StartTime", "2031-03-15"), ("EndTime", "2031-03-16"));
        Assert.Equal(new[] { "login", "logoff" }, All(report, "event_type"));
        VigilParser summary = Audit(("Operation", "GetSummaryAll"), ("User", "auditee"), ("StartTime", "2031-03-15"), ("EndTime", "2031-03-16"));
        // The summary gives a count of 1 for each of the two event kinds.
        Assert.Equal(new[] { "1", "1" }, All(summary, "count"));
        // perf is formatted with two decimals: 80.5 becomes "80.50".
        Assert.Equal(new[] { "80.50", "95.25" }, All(Audit(("Operation", "GetDailyUserPerformance"), ("User", "auditee"), ("StartDate", "2031-03-01"), ("EndDate", "2031-03-31")), "perf"));
        Assert.Equal(new[] { "auditee" }, All(Audit(("Operation", "GetVPOSActivity"), ("StartDate", "2031-03-01"), ("EndDate", "2031-03-31")), "username"));

        // Repeated Date keys save several exclusion dates in one request.
        Audit(("Operation", "SaveExclusionDates"), ("Username", Admin), ("Groupname", ""), ("Date", "2031-12-24"), ("Date", "2031-12-25"));
        Assert.Equal(new[] { "2031-12-24", "2031-12-25" }, All(Audit(("Operation", "GetExclusionDates"), ("Username", Admin), ("Groupname", "")), "date"));

        // ReportIdx, CriteriaValue and TimeSpan describe one usage criterion; TimeSpan "2" is read
        // back as "Monthly".
        Audit(("Operation", "SaveUserAuditSettings"), ("UserAuditEnabled", "0"), ("YellowThreshold", "80"), ("GreenThreshold", "100"),
            ("Exists", "0"), ("IsGroup", "0"), ("UserOrGroup", Admin), ("Enabled", "1"), ("ReportIdx", "4"), ("CriteriaValue", "45"), ("TimeSpan", "2"));
        VigilParser criteria = Audit(("Operation", "GetUsageCriteriaAll"));
        // The criterion is found by its value, 45, because other criteria rows may already exist.
        int row = All(criteria, "criteria_val").IndexOf("45");
        Assert.Equal("Monthly", All(criteria, "criteria_type")[row]);
    }

    // ---- health ---------------------------------------------------------------------------------------------

    [Fact]
    public void SystemHealthListsThePerformanceSamplesOfTheRange()
    {
        // Two samples fall on the queried day; the third, with 90 % usage, is on the next day and
        // must be excluded.
        Exec(DatabaseLocationType.VigilDVR, "INSERT INTO perfmon (server_time, cpu_usage, memory_usage) VALUES ('2031-03-16 10:00:00', 20, 40), ('2031-03-16 10:01:00', 30, 41), ('2031-03-17 10:00:00', 90, 90)");

        VigilParser health = server.Ask("eSystemHealth", ("Operation", "GetPerformanceMonitorInfo"), ("StartTime", "2031-03-16 00:00:00"), ("EndTime", "2031-03-16 23:59:59"));
        Assert.Equal("OK", First(health, "Result"));
        // Samples come back newest first: 10:01 (30) ahead of 10:00 (20).
        Assert.Equal(new[] { "30", "20" }, All(health, "cpu_usage"));
        // The processor count is reported from the server's own machine.
        Assert.Equal(Environment.ProcessorCount.ToString(), First(health, "LogicalCPUCount"));
    }

    [Fact]
    public void DatabaseHealthCheckFindsTheDatabaseOnlineAndThenOffline()
    {
        var health = new DatabaseHealthInfo(DatabaseLocationType.VigilDvrCurrent);
        // Update queries the database; the same object is updated again below.
        health.Update();
        Assert.True(health.IsOnline);
        Assert.Empty(health.SuspectTables);
        Assert.Equal("VIGIL-DVR", health.Name);

        // Points the port at a free port where nothing listens. Because the same object then
        // reports offline, each Update reads the port anew and does not keep the one it read at
        // construction.
        RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, Dvr + @"\Database", "Port", TestServer.FreePort());
        try
        {
            health.Update();
            Assert.False(health.IsOnline);
        }
        finally
        {
            // The server's real SQL port is restored even if the offline assertion fails.
            RegistryUtil.WriteIntValue(RegistryHive.LocalMachine, Dvr + @"\Database", "Port", server.SqlPort);
        }
    }

    /// <summary>A statement the database refuses ends in the session's SqlException handler: the answer holds the command only.</summary>
    [Fact]
    public void ASqlErrorGetsTheEmptyAnswer()
    {
        // The query names a column that does not exist, so the database refuses it.
        VigilParser answer = server.Ask("eVPOSCommon", ("SubCommand", "RunSQL"), ("SQL", "SELECT no_such_column FROM vw_posdata"));
        // The answer carries only the Command field, with no Result.
        Assert.Equal(new[] { "Command" }, answer.FieldNames);
        Assert.Equal("eVPOSCommon", answer.Field("Command"));
        // The server still answers afterwards, so the error ended only that one request.
        Assert.Equal("OK", server.Ask("ePingServer").Field("Result"));
    }

    // ---- helpers --------------------------------------------------------------------------------------------

    VigilParser Login(string user, string password, string clientId = "") =>
        server.Ask("eLogin", ("UserName", user), ("Password", password), ("ClientID", clientId));

    /// <summary>
    /// The day range covers the events inserted by the footage search test.
    /// </summary>
    VigilParser SearchFootage(string user, string password, string mode) =>
        server.Ask("eSearchFootage", ("UserName", user), ("Password", password), ("Mode", mode), ("StartTime", "2031-03-03 00:00:00"), ("EndTime", "2031-03-03 23:59:59"));

    /// <summary>
    /// Returns only the Result field, which the callers compare with "OK".
    /// </summary>
    string Access(string operation, string type, string value1, string value2) =>
        server.Ask("eAccessControl", ("Operation", operation), ("Class", type), ("Value1", value1), ("Value2", value2), ("NoPurge", "1")).Field("Result");

    /// <summary>
    /// Get answers rows whose values are read as Field0 and Field1.
    /// </summary>
    VigilParser AccessGet(string type, string value1, string value2) =>
        server.Ask("eAccessControl", ("Operation", "Get"), ("Class", type), ("Value1", value1), ("Value2", value2));

    /// <summary>
    /// The group must exist before permissions are assigned to it and before the user joins it.
    /// Each step is asserted, so a failed setup stops at the step that failed.
    /// </summary>
    void AddUser(string user, string password, string group, params int[] permissions)
    {
        Assert.Equal("OK", Access("Add", "Group", group, ""));
        foreach (int permission in permissions)
            Assert.Equal("OK", Access("Assign", "Group", group, permission.ToString()));
        Assert.Equal("OK", Access("Add", "User", user, password));
        Assert.Equal("OK", Access("Assign", "User", user, group));
    }

    /// <summary>
    /// Results are ignored so that cleanup in finally also works after a setup that stopped part
    /// way.
    /// </summary>
    void RemoveUser(string user, string group)
    {
        Access("Remove", "User", user, "");
        Access("Remove", "Group", group, "");
    }

    VigilConfigurationRoot GetSettings() =>
        VigilConfigurationRoot.FromJson(server.Ask("eRemoteServerSettingsCommand", ("Operator", "GETSERVERSETTINGS")).Field("SettingsJSON"));

    /// <summary>
    /// Sends the whole configuration as JSON and returns the Result field.
    /// </summary>
    string SetSettings(VigilConfigurationRoot config) =>
        server.Ask("eRemoteServerSettingsCommand", ("Operator", "SETSERVERSETTINGS"), ("SettingsJSON", config.ToJson())).Field("Result");

    /// <summary>
    /// The start and end strings are parsed into DateTime values so that the parameters go to the
    /// server as dates; partition defaults to 0.
    /// </summary>
    static void InsertEvent(int camera, string start, string end, int frames, bool constant = false, bool motion = false, int partition = 0) =>
        Exec(DatabaseLocationType.VigilDVR, "INSERT INTO events (camera_number, start_time, end_time, footage_number_images, record_constant, record_motion, partition_type) " +
             "VALUES (@c, @s, @e, @f, @rc, @rm, @p)", ("@c", camera), ("@s", DateTime.Parse(start)), ("@e", DateTime.Parse(end)), ("@f", frames),
             ("@rc", constant), ("@rm", motion), ("@p", partition));

    /// <summary>
    /// Both register_time and server_time take the same time. MAX(idx) read right after the insert
    /// is the new row's idx only as long as no other writer inserts in between.
    /// </summary>
    static long InsertPos(string time, string item, decimal value, string receipt)
    {
        Exec(DatabaseLocationType.VigilPOS, "INSERT INTO posdata (register_time, server_time, item, value_char, value_num, receipt_no, register_num, terminal_num, cashier, quantity) " +
             "VALUES (@t, @t, @i, 'SALE', @v, @r, 1, 0, 'tester', 1)", ("@t", DateTime.Parse(time)), ("@i", item), ("@v", value), ("@r", receipt));
        return Convert.ToInt64(Scalar(DatabaseLocationType.VigilPOS, "SELECT MAX(idx) FROM posdata"));
    }

    /// <summary>
    /// AddWithValue infers each parameter's SQL type from its .NET value: bool, DateTime, decimal,
    /// int or string. The connection and command are disposed when the method returns.
    /// </summary>
    static void Exec(DatabaseLocationType database, string sql, params (string Name, object Value)[] parameters)
    {
        using SqlConnection connection = DatabaseUtil.GetSqlConnection(database);
        using var command = new SqlCommand(sql, connection);
        foreach (var (name, value) in parameters)
            command.Parameters.AddWithValue(name, value);
        command.ExecuteNonQuery();
    }

    /// <summary>
    /// Returns the first column of the first row. MAX over an empty table gives DBNull, which is
    /// why the baselines wrap it in ISNULL.
    /// </summary>
    static object Scalar(DatabaseLocationType database, string sql)
    {
        using SqlConnection connection = DatabaseUtil.GetSqlConnection(database);
        using var command = new SqlCommand(sql, connection);
        return command.ExecuteScalar();
    }

    /// <summary>
    /// Gives 32 lowercase hex digits, the form the login with IsHashed and the hash assertions
    /// expect.
    /// </summary>
    static string Md5Hex(string text) => Convert.ToHexStringLower(MD5.HashData(Encoding.UTF8.GetBytes(text)));

    /// <summary>The non-empty values of a field over all rows of an answer, in row order.</summary>
    static List<string> All(VigilParser answer, string field)
    {
        var values = new List<string>();
        for (answer.MoveFirst(); !answer.IsEOF(); answer.MoveNext())
            if (answer.Field(field) != "")
                values.Add(answer.Field(field));
        // Moving back to the first row leaves the cursor there, so a later Field call such as
        // Field("Result") reads the first row again.
        answer.MoveFirst();
        return values;
    }

    /// <summary>
    /// Returns "" when no row has a non-empty value, so a missing field and an empty field look the
    /// same.
    /// </summary>
    static string First(VigilParser answer, string field) => All(answer, field).FirstOrDefault() ?? "";
}
