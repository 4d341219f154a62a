-- Catalog Vigil-POS: point-of-sale records, exceptions and their alarms, alarm flags, settings, ignore text.
-- Written from the server code's queries and the columns its readers take (see Catalogs.cs for the layout).
-- @types start_time DATETIME, end_time DATETIME

CREATE TABLE IF NOT EXISTS posdata (
    idx INTEGER PRIMARY KEY, register_time DATETIME NOT NULL, server_time DATETIME NOT NULL, item NVARCHAR(256),
    value_char NVARCHAR(256), value_num DECIMAL(18,2), receipt_no NVARCHAR(64), register_num INT, terminal_num INT NOT NULL DEFAULT 0,
    sequence_num INT, cashier NVARCHAR(64), quantity DECIMAL(18,2), void BIT NOT NULL DEFAULT 0, nosale BIT NOT NULL DEFAULT 0
);
CREATE VIEW IF NOT EXISTS vw_posdata AS SELECT * FROM posdata;
CREATE TABLE IF NOT EXISTS Exception (exception_idx INT PRIMARY KEY, exception_description NVARCHAR(256) NOT NULL);
CREATE TABLE IF NOT EXISTS ExceptionRecipient (
    exception_idx INT NOT NULL, email_address NVARCHAR(256) NOT NULL, recipient_type INT NOT NULL, enabled BIT NOT NULL
);
-- One raised exception: alarm_idx, the exception it matched, the POS record (pos_idx) and its state.
CREATE TABLE IF NOT EXISTS Alarm (
    alarm_idx INTEGER PRIMARY KEY, exception_idx INT NOT NULL, pos_idx BIGINT NOT NULL, acknowledged BIT NOT NULL DEFAULT 0,
    visible BIT NOT NULL DEFAULT 1, va_checked BIT NOT NULL DEFAULT 0, flag INT NOT NULL DEFAULT 0, notes NVARCHAR(4000) NOT NULL DEFAULT ''
);
-- The columns VPOSCommon GetAlarms reads, one row per alarm.
CREATE VIEW IF NOT EXISTS vw_alarms AS
    SELECT a.alarm_idx, a.exception_idx, a.acknowledged, a.visible, a.pos_idx, a.va_checked, a.flag, a.notes,
           e.exception_description, p.*
    FROM Alarm a JOIN Exception e ON e.exception_idx = a.exception_idx JOIN posdata p ON p.idx = a.pos_idx;
CREATE TABLE IF NOT EXISTS AlarmFlag (
    idx INT PRIMARY KEY, name NVARCHAR(64) NOT NULL, color INT NOT NULL DEFAULT 0, email_enabled BIT NOT NULL DEFAULT 0,
    email_recipients NVARCHAR(4000) NOT NULL DEFAULT ''
);
CREATE TABLE IF NOT EXISTS GlobalSettings (field_name NVARCHAR(128) COLLATE NOCASE PRIMARY KEY, field_value NVARCHAR(4000));
CREATE TABLE IF NOT EXISTS ignoretext (ignore_field INT NOT NULL, ignore_text NVARCHAR(256) NOT NULL);

-- Newest POS records after @idx (at most 100, oldest first).
CREATE PROCEDURE sp_get_latest_posdata @idx BIGINT = 0
AS
SELECT * FROM (SELECT * FROM vw_posdata WHERE idx > @idx ORDER BY idx DESC LIMIT 100) ORDER BY idx
GO

CREATE PROCEDURE sp_get_data_date_range
AS
SELECT MIN(server_time) AS start_time, MAX(server_time) AS end_time FROM posdata
GO

CREATE PROCEDURE sp_get_alarm_flags
AS
SELECT idx, name, color FROM AlarmFlag ORDER BY idx
GO

CREATE PROCEDURE sp_clear_alarm_flags
AS
DELETE FROM AlarmFlag
GO

CREATE PROCEDURE sp_add_alarm_flag @idx INT, @name NVARCHAR, @color INT = 0
AS
INSERT INTO AlarmFlag (idx, name, color) VALUES (@idx, @name, @color)
    ON CONFLICT (idx) DO UPDATE SET name = excluded.name, color = excluded.color
GO

CREATE PROCEDURE sp_set_global_setting @field_name NVARCHAR, @field_value NVARCHAR
AS
INSERT INTO GlobalSettings (field_name, field_value) VALUES (@field_name, @field_value)
    ON CONFLICT (field_name) DO UPDATE SET field_value = excluded.field_value
GO

-- Alarms per cashier and exception among POS records of the period.
CREATE PROCEDURE sp_get_cashier_alarm_counts @startDate DATETIME, @endDate DATETIME
AS
SELECT p.cashier, e.exception_description, COUNT(*) AS count
    FROM Alarm a JOIN Exception e ON e.exception_idx = a.exception_idx JOIN posdata p ON p.idx = a.pos_idx
    WHERE p.server_time >= @startDate AND p.server_time <= @endDate
    GROUP BY p.cashier, e.exception_description ORDER BY p.cashier, e.exception_description
GO

CREATE PROCEDURE sp_get_ignoretext
AS
SELECT ignore_field, ignore_text FROM ignoretext
GO

CREATE PROCEDURE sp_clear_ignoretext
AS
DELETE FROM ignoretext
GO

CREATE PROCEDURE sp_insert_ignoretext @ignore_field INT, @ignore_text NVARCHAR
AS
INSERT INTO ignoretext (ignore_field, ignore_text) VALUES (@ignore_field, @ignore_text)
GO

CREATE PROCEDURE sp_check_tables
AS
SELECT quick_check AS suspect_table FROM pragma_quick_check WHERE quick_check <> 'ok'
GO
