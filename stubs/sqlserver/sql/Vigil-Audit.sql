-- Catalog Vigil-Audit: user audit events, report list and criteria, exclusion dates, performance cache.
-- Written from the server code's queries and the columns its readers take (see Catalogs.cs for the layout).
-- @types group_bit INT, user_criteria_count INT, perf DECIMAL(10,2), oldest DATETIME, newest DATETIME, count INT

CREATE TABLE IF NOT EXISTS audit_users (name NVARCHAR(50) COLLATE NOCASE PRIMARY KEY, groupname NVARCHAR(50) COLLATE NOCASE);
CREATE TABLE IF NOT EXISTS audit_details (
    idx INTEGER PRIMARY KEY, record_id NVARCHAR(64), event_time DATETIME NOT NULL, username NVARCHAR(50) COLLATE NOCASE,
    event_type NVARCHAR(64), detail NVARCHAR(4000), detail_type NVARCHAR(64)
);
CREATE TABLE IF NOT EXISTS audit_exclusion_dates (
    date DATETIME NOT NULL, username NVARCHAR(50) COLLATE NOCASE NOT NULL DEFAULT '', groupname NVARCHAR(50) COLLATE NOCASE NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS audit_daily_performance_cache (
    username NVARCHAR(50) COLLATE NOCASE NOT NULL, day DATETIME NOT NULL, perf DECIMAL(10,2)
);
CREATE TABLE IF NOT EXISTS audit_reports (
    report_idx TINYINT PRIMARY KEY, ids_report INT NOT NULL, keyword NVARCHAR(64) NOT NULL, summary BIT NOT NULL, criteria BIT NOT NULL
);
CREATE TABLE IF NOT EXISTS audit_criteria (
    criteria_idx SMALLINT PRIMARY KEY, report_idx TINYINT NOT NULL, username NVARCHAR(50) COLLATE NOCASE NOT NULL,
    group_bit INT NOT NULL, criteria_type NVARCHAR(16) NOT NULL, criteria_val INT NOT NULL
);

-- @seed
INSERT INTO audit_reports (report_idx, ids_report, keyword, summary, criteria) VALUES
    (1, 0, 'LOGIN_HISTORY', 0, 0),
    (2, 1, 'LOGIN_FAILED', 0, 1),
    (3, 2, 'USER_EVENTS', 0, 0),
    (4, 3, 'IDLE_TIME_SUM', 1, 1),
    (5, 4, 'TIME_LOGGED_IN_SUM', 1, 1),
    (6, 5, 'ACTIVE_TIME_SUM', 1, 1),
    (7, 6, 'POS_QUERY_SUM', 1, 1),
    -- The other reports the settings client sets criteria for (its ReportIDs 8 to 14).
    (8, 7, 'FRAMES_VIEWED', 0, 1),
    (9, 8, 'SEARCHES_DONE', 0, 1),
    (10, 9, 'POS_QUERY', 0, 1),
    (11, 10, 'ACTIVE_TIME', 0, 1),
    (12, 11, 'VPOS_EVENTS_FLAGGED', 0, 1),
    (13, 12, 'PERCENT_VPOS_EVENTS_FLAGGED', 0, 1),
    (14, 13, 'SHIFT_ANALYSIS_TAGS_VIEWED', 0, 1);
-- The seeded admin of Vigil-DVR, as sp_sync_audit_users copies it.
INSERT INTO audit_users (name, groupname) VALUES ('admin', 'Administrators');

-- The audit users are the users of Vigil-DVR with their group.
CREATE PROCEDURE sp_sync_audit_users
AS
DELETE FROM audit_users;
INSERT INTO audit_users (name, groupname) SELECT username, MIN(groupname) FROM [Vigil-DVR].[dbo].[usergroup] GROUP BY username
GO

CREATE PROCEDURE sp_invalidate_daily_performance @user NVARCHAR, @day DATETIME
AS
DELETE FROM audit_daily_performance_cache WHERE username = @user AND day >= date(@day)
GO

-- Adds (@report_id with @user_name or @group_name), changes (@idx) or deletes (@idx, @delete = 1) a usage criterion.
CREATE PROCEDURE vigil_audit_set_criteria @idx INT = 0, @report_id INT = 0, @user_name NVARCHAR = NULL, @group_name NVARCHAR = NULL, @criteria_type NVARCHAR = 'Daily', @val INT = 0, @delete INT = 0
AS
IF (@delete = 1) DELETE FROM audit_criteria WHERE criteria_idx = @idx;
IF (@delete = 1) RETURN;
IF (@idx > 0) UPDATE audit_criteria SET criteria_type = @criteria_type, criteria_val = @val WHERE criteria_idx = @idx;
IF (@idx > 0) RETURN;
INSERT INTO audit_criteria (criteria_idx, report_idx, username, group_bit, criteria_type, criteria_val)
    VALUES ((SELECT IFNULL(MAX(criteria_idx), 0) + 1 FROM audit_criteria), @report_id, IFNULL(@user_name, @group_name),
            CASE WHEN @user_name IS NULL THEN 1 ELSE 0 END, @criteria_type, @val)
GO

-- One procedure answers the report requests by name: list requests, criteria, performance and summaries;
-- any other @report is a report keyword (ending in _BY_GROUP when @user names a group) listing the
-- audit events of the period.
CREATE PROCEDURE vigil_audit_reports @report NVARCHAR, @start_date DATETIME = NULL, @end_date DATETIME = NULL, @user NVARCHAR = ''
AS
IF (@report = 'GET_REPORTS_LIST') SELECT report_idx, ids_report, keyword, summary FROM audit_reports ORDER BY report_idx;
IF (@report = 'GET_REPORTS_COMBOLIST') SELECT ids_report, keyword FROM audit_reports WHERE summary = 0 ORDER BY report_idx;
IF (@report = 'DOES_USER_OR_GROUP_HAVE_CRITERIA') SELECT COUNT(*) AS user_criteria_count FROM audit_criteria
    WHERE (group_bit = 0 AND username = @user) OR (group_bit = 1 AND username IN (SELECT groupname FROM audit_users WHERE name = @user));
IF (@report = 'GET_REPORT_CRITERIAS_ALL') SELECT c.criteria_idx, r.report_idx, x.group_bit, x.username, c.criteria_val, c.criteria_type
    FROM audit_reports r
    CROSS JOIN (SELECT name AS username, 0 AS group_bit FROM audit_users
                UNION SELECT groupname, 1 FROM [Vigil-DVR].[dbo].[groups]) x
    LEFT JOIN audit_criteria c ON c.report_idx = r.report_idx AND c.username = x.username AND c.group_bit = x.group_bit
    WHERE r.criteria = 1 ORDER BY r.report_idx, x.group_bit, x.username;
IF (@report = 'GET_USER_PERFORMANCE') SELECT day, perf FROM audit_daily_performance_cache
    WHERE username = @user AND day <= IFNULL(@end_date, getdate()) AND day > dateadd('day', -30, IFNULL(@end_date, getdate())) ORDER BY day;
IF (@report = 'GET_DAILY_USER_PERFORMANCE') SELECT day, perf FROM audit_daily_performance_cache
    WHERE username = @user AND day >= @start_date AND day <= @end_date ORDER BY day;
IF (@report = 'GET_SUM_PERFORMANCE') SELECT username, AVG(perf) AS perf FROM audit_daily_performance_cache
    WHERE username = @user AND day >= IFNULL(@start_date, dateadd('day', -30, getdate())) GROUP BY username;
IF (@report IN ('GET_SUMMARY_ALL', 'GET_SUMMARY_ALL_BY_GROUP')) SELECT d.username, d.event_type, COUNT(*) AS count
    FROM audit_details d LEFT JOIN audit_users u ON u.name = d.username
    WHERE d.event_time >= @start_date AND d.event_time <= @end_date AND d.event_type <> ''
      AND (@user = '' OR (@report = 'GET_SUMMARY_ALL' AND d.username = @user) OR (@report = 'GET_SUMMARY_ALL_BY_GROUP' AND u.groupname = @user))
    GROUP BY d.username, d.event_type ORDER BY d.username, d.event_type;
IF (@report NOT IN ('GET_REPORTS_LIST', 'GET_REPORTS_COMBOLIST', 'DOES_USER_OR_GROUP_HAVE_CRITERIA', 'GET_REPORT_CRITERIAS_ALL',
        'GET_USER_PERFORMANCE', 'GET_DAILY_USER_PERFORMANCE', 'GET_SUM_PERFORMANCE', 'GET_SUMMARY_ALL', 'GET_SUMMARY_ALL_BY_GROUP'))
    SELECT d.event_time, d.username, d.event_type, d.detail_type, d.detail
    FROM audit_details d LEFT JOIN audit_users u ON u.name = d.username
    WHERE d.event_time >= @start_date AND d.event_time <= @end_date
      AND (@user = '' OR (@report NOT LIKE '%_BY_GROUP' AND d.username = @user) OR (@report LIKE '%_BY_GROUP' AND u.groupname = @user))
    ORDER BY d.event_time
GO

-- The summary reports (IDLE_TIME_SUM, TIME_LOGGED_IN_SUM, ACTIVE_TIME_SUM, POS_QUERY_SUM, with _BY_GROUP):
-- audit events per user in the period.
CREATE PROCEDURE vigil_audit_reports_ext @report NVARCHAR, @start_date DATETIME, @end_date DATETIME, @user NVARCHAR = ''
AS
SELECT d.username, COUNT(*) AS count
    FROM audit_details d LEFT JOIN audit_users u ON u.name = d.username
    WHERE d.event_time >= @start_date AND d.event_time <= @end_date AND d.event_type <> ''
      AND (@user = '' OR (@report NOT LIKE '%_BY_GROUP' AND d.username = @user) OR (@report LIKE '%_BY_GROUP' AND u.groupname = @user))
    GROUP BY d.username ORDER BY d.username
GO

CREATE PROCEDURE vigil_audit_get_vpos_activity @start_date DATETIME, @end_date DATETIME
AS
SELECT username, COUNT(*) AS count FROM audit_details
    WHERE detail_type = 'VPOSAlarmDate' AND event_time >= @start_date AND event_time <= @end_date
    GROUP BY username ORDER BY username
GO

CREATE PROCEDURE sp_check_tables
AS
SELECT quick_check AS suspect_table FROM pragma_quick_check WHERE quick_check <> 'ok'
GO
