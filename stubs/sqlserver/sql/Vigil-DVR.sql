-- Catalog Vigil-DVR: users, groups and permissions, schedules, DIO alarms, mail settings,
-- footage events, audio events, alarm events, tagged footage, performance samples.
-- Written from the server code's queries and the columns its readers take (see Catalogs.cs for the layout).
-- @types new_idx DECIMAL(38,0), old_start_time BIGINT, old_end_time BIGINT, start_time DATETIME, end_time DATETIME, date DATETIME, ret INT, groupname NVARCHAR, permission_desc_id INT

CREATE TABLE IF NOT EXISTS users (
    account_username NVARCHAR(50) COLLATE NOCASE PRIMARY KEY,
    account_hashpass VARBINARY(16) NOT NULL  -- MD5 of the UTF-8 password
);
CREATE TABLE IF NOT EXISTS groups (groupname NVARCHAR(50) COLLATE NOCASE PRIMARY KEY);
CREATE TABLE IF NOT EXISTS usergroup (
    username NVARCHAR(50) COLLATE NOCASE NOT NULL,
    groupname NVARCHAR(50) COLLATE NOCASE NOT NULL,
    PRIMARY KEY (username, groupname)
);
-- The permissions a group can hold; permission_desc_id is the language string of its name (the
-- code holds no string table, so these ids are this stand-in's own; description is for readers).
CREATE TABLE IF NOT EXISTS permission (
    permission_id INT PRIMARY KEY,
    permission_desc_id INT NOT NULL,
    sort_order INT NOT NULL,
    description NVARCHAR(100)
);
CREATE TABLE IF NOT EXISTS grouppermission (
    groupname NVARCHAR(50) COLLATE NOCASE NOT NULL,
    permission_id INT NOT NULL,
    PRIMARY KEY (groupname, permission_id)
);
CREATE TABLE IF NOT EXISTS schedule (
    camera_number INT NOT NULL, dayofweek INT NOT NULL, start_time INT NOT NULL, stop_time INT NOT NULL,
    record_mode INT NOT NULL, schedule_type INT NOT NULL
);
CREATE TABLE IF NOT EXISTS dio_alarms (
    idx INT PRIMARY KEY, alarm_input INT, dwell_timer INT, normal_open BIT, dio_enabled BIT, alarm_reserved INT,
    monitor_out INT, audio_notify_type INT, alarm_audio_file NVARCHAR(260), auto_ack_timeout INT, schedule_enabled BIT,
    server_push_path NVARCHAR(260), server_push_overlay_text BIT, server_push_ftp_user_name NVARCHAR(100),
    server_push_ftp_password NVARCHAR(100), server_push_ftp_timeout INT, server_push_enabled BIT, download_path NVARCHAR(260),
    do_number INT, do_pulse BIT, predicate_input INT, is_local_alarm BIT, email_sleep_enabled BIT, email_sleep_timeout INT,
    alarm_priority INT
);
CREATE TABLE IF NOT EXISTS dio_cameras (alarm_idx INT NOT NULL, dio_channel INT NOT NULL);
CREATE TABLE IF NOT EXISTS dio_audiochannels (alarm_idx INT NOT NULL, dio_channel INT NOT NULL);
CREATE TABLE IF NOT EXISTS dio_mailsettings (
    alarm_idx INT NOT NULL, dio_mail_sender NVARCHAR(256), dio_mail_sendername NVARCHAR(256), dio_mail_to NVARCHAR(4000),
    dio_mail_cc NVARCHAR(4000), dio_mail_subject NVARCHAR(256), dio_mail_body NVARCHAR(4000), dio_mail_bcc NVARCHAR(4000),
    dio_mail_stillshot INT, dio_mail_video INT, dio_mail_prealarm_time INT
);
CREATE TABLE IF NOT EXISTS email (address NVARCHAR(256) NOT NULL);
CREATE TABLE IF NOT EXISTS email_notification (
    address NVARCHAR(256) NOT NULL, type INT NOT NULL, notification_type INT NOT NULL, enabled BIT NOT NULL,
    camera INT NOT NULL, dio_input INT NOT NULL, vpos_exception INT NOT NULL, va_rule INT NOT NULL, vpos_alarm_flag INT NOT NULL
);
CREATE TABLE IF NOT EXISTS events (
    idx INTEGER PRIMARY KEY, camera_number INT NOT NULL, start_time DATETIME NOT NULL, end_time DATETIME NOT NULL,
    footage_number_images INT NOT NULL DEFAULT 0, record_constant BIT NOT NULL DEFAULT 0, record_motion BIT NOT NULL DEFAULT 0,
    record_alarm BIT NOT NULL DEFAULT 0, alarm_mask INT NOT NULL DEFAULT 0, partition_type INT NOT NULL DEFAULT 0,
    locked BIT NOT NULL DEFAULT 0
);
CREATE INDEX IF NOT EXISTS events_time ON events (end_time, start_time);
CREATE TABLE IF NOT EXISTS audio_directory (idx INTEGER PRIMARY KEY, directory NVARCHAR(260) NOT NULL);
CREATE TABLE IF NOT EXISTS audioevents (
    channel_number INT NOT NULL, start_time DATETIME NOT NULL, end_time DATETIME NOT NULL, directory_id INT NOT NULL,
    footage_filename NVARCHAR(260) NOT NULL
);
CREATE TABLE IF NOT EXISTS alarmevents (
    idx INTEGER PRIMARY KEY, alarm_type INT NOT NULL, alarm_guid NVARCHAR(64) NOT NULL, alarm_input INT NOT NULL,
    alarm_name NVARCHAR(256), camera_numbers NVARCHAR(1000), new_start_time DATETIME NOT NULL, new_end_time DATETIME,
    old_start_time BIGINT NOT NULL, old_end_time BIGINT, acknowledged BIT NOT NULL DEFAULT 0, custom_text NVARCHAR(1000),
    server_local_alarm BIT NOT NULL DEFAULT 0, priority INT NOT NULL DEFAULT 1, notes NVARCHAR(4000)
);
CREATE VIEW IF NOT EXISTS vw_alarmevents AS
    SELECT idx, alarm_type AS t, alarm_guid AS ag, alarm_input AS i, alarm_name AS an, camera_numbers AS c,
           old_start_time / 10000 AS d, old_end_time / 10000 AS e, custom_text AS ct, server_local_alarm AS sl,
           priority AS p, notes AS n
    FROM alarmevents;
CREATE TABLE IF NOT EXISTS tagged_footage (
    idx INTEGER PRIMARY KEY, camera_number INT NOT NULL, start_time DATETIME NOT NULL, end_time DATETIME NOT NULL,
    cue_time DATETIME NOT NULL, description NVARCHAR(100) NOT NULL, notes NVARCHAR(3000) NOT NULL,
    username NVARCHAR(50) NOT NULL, tag_time DATETIME NOT NULL, digital_preset INT NOT NULL, physical_preset INT NOT NULL
);
CREATE TABLE IF NOT EXISTS perfmon (
    idx INTEGER PRIMARY KEY, server_time DATETIME NOT NULL, cpu_usage FLOAT, memory_usage FLOAT
);

-- @seed
INSERT INTO permission (permission_id, permission_desc_id, sort_order, description) VALUES
    (50, 30050, 1, 'Settings'),
    (58, 30058, 2, 'Camera setup tab'),
    (2026700, 32670, 3, 'Camera reordering'),
    (59, 30059, 4, 'Codec settings'),
    (90, 30090, 5, 'PTZ'),
    (52, 30052, 6, 'Server settings tab'),
    (53, 30053, 7, 'Media drives tab'),
    (54, 30054, 8, 'COM ports tab'),
    (51, 30051, 9, 'Users tab'),
    (2025800, 32580, 10, 'Add/remove users'),
    (2025900, 32590, 11, 'Restrict adding users to own group'),
    (2026600, 32660, 12, 'Add/remove groups'),
    (2025700, 32570, 13, 'Modify permissions'),
    (10800, 31080, 14, 'User audit settings'),
    (56, 30056, 15, 'Relays/alarms tab'),
    (57, 30057, 16, 'POS data tab'),
    (62, 30062, 17, 'Audio tab'),
    (12100, 31210, 18, 'Email overview tab'),
    (12200, 31220, 19, 'OS settings tab'),
    (91, 30091, 20, 'Analog output configuration'),
    (60, 30060, 21, 'Search footage'),
    (64, 30064, 22, 'Audio recorder'),
    (3500, 30350, 23, 'Live audio'),
    (70, 30070, 24, 'Configuration'),
    (72, 30072, 25, 'Setup'),
    (73, 30073, 26, 'Integrity'),
    (3300, 30330, 27, 'Chat'),
    (3301, 30331, 28, 'Chat history'),
    (2026000, 32600, 29, 'View pre-alarm'),
    (2026100, 32610, 30, 'View post-alarm'),
    (2026200, 32620, 31, 'Export pre-alarm'),
    (2026300, 32630, 32, 'Export post-alarm'),
    (2026400, 32640, 33, 'Covert'),
    (2026500, 32650, 34, 'Administrate post-alarm'),
    (13000, 31300, 35, 'VCM auditor'),
    (13100, 31310, 36, 'VCM editor'),
    (13200, 31320, 37, 'VCM owner'),
    (13300, 31330, 38, 'NCI');
-- Camera channels 1-64: 100 + n*100 for cameras 0-31, 1000000 + 100 + n*100 for cameras 32-63.
WITH RECURSIVE cam(n) AS (SELECT 0 UNION ALL SELECT n + 1 FROM cam WHERE n < 63)
INSERT INTO permission (permission_id, permission_desc_id, sort_order, description)
    SELECT (CASE WHEN n < 32 THEN 0 ELSE 1000000 END) + 100 + n * 100, 30000, 100 + n, 'Camera ' || (n + 1) FROM cam;
-- Audio channels 1-16: 3700 + (channel - 1) * 100.
WITH RECURSIVE ch(n) AS (SELECT 1 UNION ALL SELECT n + 1 FROM ch WHERE n < 16)
INSERT INTO permission (permission_id, permission_desc_id, sort_order, description)
    SELECT 3700 + (n - 1) * 100, 30001, 200 + n, 'Audio channel ' || n FROM ch;
INSERT INTO groups (groupname) VALUES ('Administrators');
INSERT INTO grouppermission (groupname, permission_id) SELECT 'Administrators', permission_id FROM permission;
-- The documented user: admin / zentadex-admin
INSERT INTO users (account_username, account_hashpass) VALUES ('admin', md5('zentadex-admin'));
INSERT INTO usergroup (username, groupname) VALUES ('admin', 'Administrators');

-- ---- users, groups, permissions (filter type: 0 none, 1 user name, 2 group name) ----

CREATE PROCEDURE sp_validate_logon @username NVARCHAR, @password NVARCHAR, @ip NVARCHAR = '', @guid NVARCHAR = '', @computer NVARCHAR = '', @hashed INT = 0
AS
SELECT p.permission_id, p.permission_desc_id, ug.groupname
    FROM users u JOIN usergroup ug ON ug.username = u.account_username
    JOIN permission p ON ug.groupname = 'Administrators'
    WHERE u.account_username = @username
      AND ((@hashed = 1 AND hex(u.account_hashpass) = upper(@password)) OR (@hashed <> 1 AND u.account_hashpass = md5(@password)))
UNION ALL
SELECT gp.permission_id, IFNULL(p.permission_desc_id, 0), ug.groupname
    FROM users u JOIN usergroup ug ON ug.username = u.account_username
    JOIN grouppermission gp ON gp.groupname = ug.groupname
    LEFT JOIN permission p ON p.permission_id = gp.permission_id
    WHERE ug.groupname <> 'Administrators' AND u.account_username = @username
      AND ((@hashed = 1 AND hex(u.account_hashpass) = upper(@password)) OR (@hashed <> 1 AND u.account_hashpass = md5(@password)))
GO

CREATE PROCEDURE sp_acc_ctl_get_perms @filter INT = 0, @value NVARCHAR = ''
AS
IF (@filter = 0) SELECT permission_id, permission_desc_id FROM permission ORDER BY sort_order;
IF (@filter <> 0) SELECT p.permission_id, p.permission_desc_id, g.groupname
    FROM permission p JOIN groups g ON g.groupname = 'Administrators'
    WHERE g.groupname = CASE WHEN @filter = 1 THEN (SELECT groupname FROM usergroup WHERE username = @value) ELSE @value END
UNION ALL
SELECT gp.permission_id, IFNULL(p.permission_desc_id, 0), gp.groupname
    FROM grouppermission gp LEFT JOIN permission p ON p.permission_id = gp.permission_id
    WHERE gp.groupname <> 'Administrators'
      AND gp.groupname = CASE WHEN @filter = 1 THEN (SELECT groupname FROM usergroup WHERE username = @value) ELSE @value END
GO

CREATE PROCEDURE sp_acc_ctl_get_users @filter INT = 0, @value NVARCHAR = ''
AS
SELECT account_username, account_hashpass FROM users
    WHERE @filter = 0 OR (@filter = 1 AND account_username = @value)
       OR (@filter = 2 AND account_username IN (SELECT username FROM usergroup WHERE groupname = @value))
    ORDER BY account_username
GO

CREATE PROCEDURE sp_acc_ctl_get_groups @filter INT = 0, @value NVARCHAR = ''
AS
SELECT groupname FROM groups
    WHERE @filter = 0 OR (@filter = 1 AND groupname IN (SELECT groupname FROM usergroup WHERE username = @value))
       OR (@filter = 2 AND groupname = @value)
    ORDER BY groupname
GO

CREATE PROCEDURE sp_acc_ctl_get_usergroup @filter INT = 0, @value NVARCHAR = ''
AS
SELECT username, groupname FROM usergroup
    WHERE @filter = 0 OR (@filter = 1 AND username = @value) OR (@filter = 2 AND groupname = @value)
    ORDER BY username
GO

CREATE PROCEDURE sp_acc_ctl_get_grouppermission @filter INT = 0, @value NVARCHAR = ''
AS
SELECT gp.groupname, gp.permission_id FROM grouppermission gp LEFT JOIN permission p ON p.permission_id = gp.permission_id
    WHERE @filter = 0 OR (@filter = 1 AND gp.groupname IN (SELECT groupname FROM usergroup WHERE username = @value))
       OR (@filter = 2 AND gp.groupname = @value)
    ORDER BY gp.groupname, p.sort_order
GO

-- @Password is the MD5 as varbinary when @IsHashed = 1, else the clear password; an existing user gets the new password.
CREATE PROCEDURE sp_acc_ctl_add_user @Username NVARCHAR, @Password, @IsHashed INT = 0
AS
DECLARE @err INT = CASE WHEN @Username = '' OR @Password IS NULL THEN 1 ELSE 0 END;
IF (@err = 0) INSERT INTO users (account_username, account_hashpass)
    VALUES (@Username, CASE WHEN @IsHashed = 1 THEN @Password ELSE md5(@Password) END)
    ON CONFLICT (account_username) DO UPDATE SET account_hashpass = excluded.account_hashpass;
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_add_group @GroupName NVARCHAR
AS
DECLARE @err INT = CASE WHEN @GroupName = '' THEN 1 ELSE 0 END;
IF (@err = 0) INSERT OR IGNORE INTO groups (groupname) VALUES (@GroupName);
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_assign_user_group @username NVARCHAR, @groupname NVARCHAR
AS
DECLARE @err INT = CASE WHEN EXISTS (SELECT 1 FROM users WHERE account_username = @username) AND EXISTS (SELECT 1 FROM groups WHERE groupname = @groupname) THEN 0 ELSE 1 END;
IF (@err = 0) DELETE FROM usergroup WHERE username = @username;
IF (@err = 0) INSERT INTO usergroup (username, groupname) VALUES (@username, @groupname);
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_assign_group_permission @groupname NVARCHAR, @permission_id INT
AS
DECLARE @err INT = CASE WHEN EXISTS (SELECT 1 FROM groups WHERE groupname = @groupname) THEN 0 ELSE 1 END;
IF (@err = 0) INSERT OR IGNORE INTO grouppermission (groupname, permission_id) VALUES (@groupname, @permission_id);
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_del_user @username NVARCHAR
AS
DECLARE @err INT = CASE WHEN EXISTS (SELECT 1 FROM users WHERE account_username = @username) THEN 0 ELSE 1 END;
DELETE FROM usergroup WHERE username = @username;
DELETE FROM users WHERE account_username = @username;
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_del_group @groupname NVARCHAR
AS
DECLARE @err INT = CASE WHEN EXISTS (SELECT 1 FROM groups WHERE groupname = @groupname) THEN 0 ELSE 1 END;
DELETE FROM grouppermission WHERE groupname = @groupname;
DELETE FROM usergroup WHERE groupname = @groupname;
DELETE FROM groups WHERE groupname = @groupname;
SELECT @err AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_del_group_perm @groupname NVARCHAR, @permission_id INT
AS
DELETE FROM grouppermission WHERE groupname = @groupname AND permission_id = @permission_id;
SELECT 0 AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_purge_users
AS
DELETE FROM usergroup;
DELETE FROM users;
SELECT 0 AS LastError
GO

CREATE PROCEDURE sp_acc_ctl_purge_groups
AS
DELETE FROM groups;
SELECT 0 AS LastError
GO

-- ---- schedules (type 0 recording, 1 motion alarm alert, 2 DIO alarm, 100+ analytics rule) ----

CREATE PROCEDURE sp_schedule_get @camera_number INT, @schedule_type INT = 0
AS
SELECT dayofweek, start_time, stop_time, record_mode FROM schedule
    WHERE camera_number = @camera_number AND schedule_type = @schedule_type ORDER BY dayofweek, start_time
GO

CREATE PROCEDURE sp_schedule_delete @camera_number INT, @schedule_type INT = 0
AS
DELETE FROM schedule WHERE camera_number = @camera_number AND schedule_type = @schedule_type
GO

CREATE PROCEDURE sp_schedule_insert @camera_number INT, @dayofweek INT, @start_time INT, @stop_time INT, @record_mode INT, @schedule_type INT = 0
AS
INSERT INTO schedule (camera_number, dayofweek, start_time, stop_time, record_mode, schedule_type)
    VALUES (@camera_number, @dayofweek, @start_time, @stop_time, @record_mode, @schedule_type)
GO

-- ---- DIO alarms (looked up by input number, stored under an alarm index) ----

CREATE PROCEDURE sp_get_dio_settings @alarm_input INT
AS
SELECT * FROM dio_alarms WHERE alarm_input = @alarm_input ORDER BY idx
GO

CREATE PROCEDURE sp_get_dio_alarm_cameras @alarm_input INT
AS
SELECT c.dio_channel FROM dio_cameras c JOIN dio_alarms a ON a.idx = c.alarm_idx WHERE a.alarm_input = @alarm_input ORDER BY c.dio_channel
GO

CREATE PROCEDURE sp_get_dio_alarm_audiochannels @alarm_input INT
AS
SELECT c.dio_channel FROM dio_audiochannels c JOIN dio_alarms a ON a.idx = c.alarm_idx WHERE a.alarm_input = @alarm_input ORDER BY c.dio_channel
GO

CREATE PROCEDURE sp_get_dio_mailsettings @alarm_input INT
AS
SELECT m.* FROM dio_mailsettings m JOIN dio_alarms a ON a.idx = m.alarm_idx WHERE a.alarm_input = @alarm_input
GO

CREATE PROCEDURE sp_clear_dio
AS
DELETE FROM dio_cameras;
DELETE FROM dio_audiochannels;
DELETE FROM dio_mailsettings;
DELETE FROM dio_alarms
GO

CREATE PROCEDURE sp_insert_dio_alarm @alarm_input INT, @dwell_timer INT, @normal_open BIT, @dio_enabled BIT, @alarm_reserved INT, @monitor_out INT, @audio_notify_type INT, @alarm_audio_file NVARCHAR, @auto_ack_timeout INT, @schedule_enabled BIT, @server_push_path NVARCHAR, @server_push_overlay_text BIT, @server_push_ftp_user_name NVARCHAR, @server_push_ftp_password NVARCHAR, @server_push_ftp_timeout INT, @server_push_enabled BIT, @download_path NVARCHAR, @do_number INT, @do_pulse BIT, @predicate_input INT, @is_local_alarm BIT, @email_sleep_enabled BIT, @email_sleep_timeout INT, @alarm_priority INT
AS
DECLARE @new_idx INT = (SELECT IFNULL(MAX(idx), 0) + 1 FROM dio_alarms);
INSERT INTO dio_alarms VALUES (@new_idx, @alarm_input, @dwell_timer, @normal_open, @dio_enabled, @alarm_reserved, @monitor_out,
    @audio_notify_type, @alarm_audio_file, @auto_ack_timeout, @schedule_enabled, @server_push_path, @server_push_overlay_text,
    @server_push_ftp_user_name, @server_push_ftp_password, @server_push_ftp_timeout, @server_push_enabled, @download_path,
    @do_number, @do_pulse, @predicate_input, @is_local_alarm, @email_sleep_enabled, @email_sleep_timeout, @alarm_priority);
SELECT @new_idx AS new_idx
GO

CREATE PROCEDURE sp_insert_dio_camera @alarm_idx INT, @dio_channel INT
AS
INSERT INTO dio_cameras (alarm_idx, dio_channel) VALUES (@alarm_idx, @dio_channel)
GO

CREATE PROCEDURE sp_insert_dio_audiochannel @alarm_idx INT, @dio_channel INT
AS
INSERT INTO dio_audiochannels (alarm_idx, dio_channel) VALUES (@alarm_idx, @dio_channel)
GO

CREATE PROCEDURE sp_insert_dio_mailsettings @alarm_idx INT, @sender NVARCHAR, @sendername NVARCHAR, @to NVARCHAR, @cc NVARCHAR, @subject NVARCHAR, @body NVARCHAR, @bcc NVARCHAR, @stillshot INT, @video INT, @prealarm_time INT
AS
DELETE FROM dio_mailsettings WHERE alarm_idx = @alarm_idx;
INSERT INTO dio_mailsettings VALUES (@alarm_idx, @sender, @sendername, @to, @cc, @subject, @body, @bcc, @stillshot, @video, @prealarm_time)
GO

-- ---- e-mail ----

CREATE PROCEDURE sp_insert_email @address NVARCHAR
AS
INSERT INTO email (address) VALUES (@address)
GO

CREATE PROCEDURE sp_insert_email_notification @address NVARCHAR, @type INT, @notification_type INT, @enabled BIT, @camera INT, @dio_input INT, @vpos_exception INT, @va_rule INT, @vpos_alarm_flag INT
AS
INSERT INTO email_notification VALUES (@address, @type, @notification_type, @enabled, @camera, @dio_input, @vpos_exception, @va_rule, @vpos_alarm_flag)
GO

-- ---- alarms ----

-- Alarm events newer than @idx; the second argument is accepted and not used.
CREATE PROCEDURE sp_get_latest_alarmevents @idx BIGINT = 0, @option INT = 0
AS
SELECT idx, alarm_type, alarm_guid, alarm_input, alarm_name, camera_numbers, new_start_time, new_end_time,
       old_start_time, old_end_time, acknowledged, custom_text, server_local_alarm, priority, notes
    FROM alarmevents WHERE idx > @idx ORDER BY idx
GO

-- ---- footage ----

CREATE PROCEDURE sp_get_detailed_footage_date_range @partition_type INT, @include_locked INT = 0
AS
SELECT camera_number AS channel, MIN(start_time) AS start_time, MAX(end_time) AS end_time FROM events
    WHERE partition_type = @partition_type OR (@include_locked = 1 AND locked = 1)
    GROUP BY camera_number ORDER BY camera_number
GO

CREATE PROCEDURE sp_timeline_getdaysofvideo
AS
SELECT date(start_time) AS date FROM events UNION SELECT date(end_time) FROM events ORDER BY 1
GO

CREATE PROCEDURE sp_timeline_countdaysofvideo
AS
SELECT COUNT(*) AS count FROM (SELECT date(start_time) AS d FROM events UNION SELECT date(end_time) FROM events)
GO

-- Footage of one day; a negative camera gives every camera.
CREATE PROCEDURE sp_timeline_getdata @date DATETIME, @camera INT = -1
AS
SELECT camera_number, start_time, end_time FROM events
    WHERE start_time < dateadd('day', 1, date(@date)) AND end_time >= date(@date) AND (@camera < 0 OR camera_number = @camera)
    ORDER BY camera_number, start_time
GO

-- ret: footage events that ended within the last @thresholdHours hours.
CREATE PROCEDURE sp_check_footage @thresholdHours INT = 24
AS
SELECT COUNT(*) AS ret FROM events WHERE end_time >= dateadd('hour', -@thresholdHours, getdate())
GO

CREATE PROCEDURE sp_tag_footage @idx BIGINT, @camera_number INT, @start_time DATETIME, @end_time DATETIME, @cue_time DATETIME, @description NVARCHAR, @notes NVARCHAR, @username NVARCHAR, @digital_preset INT, @physical_preset INT
AS
DECLARE @found INT = (SELECT COUNT(*) FROM tagged_footage WHERE idx = @idx);
IF (@found > 0) UPDATE tagged_footage SET camera_number = @camera_number, start_time = @start_time, end_time = @end_time,
    cue_time = @cue_time, description = @description, notes = @notes, username = @username,
    digital_preset = @digital_preset, physical_preset = @physical_preset WHERE idx = @idx;
IF (@found = 0) INSERT INTO tagged_footage (camera_number, start_time, end_time, cue_time, description, notes, username, tag_time, digital_preset, physical_preset)
    VALUES (@camera_number, @start_time, @end_time, @cue_time, @description, @notes, @username, getdate(), @digital_preset, @physical_preset);
IF (@found = 0) SET @idx = last_insert_rowid();
SELECT idx FROM tagged_footage WHERE idx = @idx
GO

CREATE PROCEDURE sp_untag_footage @idx BIGINT
AS
DELETE FROM tagged_footage WHERE idx = @idx
GO

-- Tags of @username ('' for all), newest first, below @max_idx when it is above 0, at most @limit when above 0.
CREATE PROCEDURE sp_get_tagged_footage @username NVARCHAR = '', @limit INT = 0, @max_idx BIGINT = 0
AS
SELECT t.idx, t.camera_number, t.start_time, t.end_time, t.cue_time, t.description, t.notes, t.username, t.tag_time,
       t.digital_preset, t.physical_preset,
       (SELECT COUNT(*) FROM tagged_footage WHERE @username = '' OR username = @username) AS total_records
    FROM tagged_footage t
    WHERE (@username = '' OR t.username = @username) AND (@max_idx <= 0 OR t.idx < @max_idx)
    ORDER BY t.idx DESC LIMIT CASE WHEN @limit > 0 THEN @limit ELSE -1 END
GO

-- ---- health ----

CREATE PROCEDURE sp_check_tables
AS
SELECT quick_check AS suspect_table FROM pragma_quick_check WHERE quick_check <> 'ok'
GO
