-- Catalog Vigil-VA: the server code opens no table of it; it answers the health check.

CREATE PROCEDURE sp_check_tables
AS
SELECT quick_check AS suspect_table FROM pragma_quick_check WHERE quick_check <> 'ok'
GO
