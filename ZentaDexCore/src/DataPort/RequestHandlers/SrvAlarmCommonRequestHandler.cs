/*
 * Handles alarm sub-commands sent to the server: reading the latest alarms, searching alarms,
 * acknowledging alarms, and reading or writing alarm notes. BuildResponse logs the request and
 * stamps time info into the response, then chooses a handler by the SubCommand field. Each handler
 * reads request fields, queries the Vigil-DVR database and appends one group of response
 * parameters per returned row. The handlers that take several items walk the request records with
 * IsEOF and MoveNext. HandleSearchAlarms depends on BuildSearchSQL to compose the query text, and
 * the two must agree on whether @notes is used.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    /// <summary>
    /// Request handler for the SrvAlarmCommon command. Every sub-command writes its output into the
    /// shared Response object from the base class.
    /// </summary>
    class SrvAlarmCommonRequestHandler : RequestHandler
    {
        public SrvAlarmCommonRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            // Logging and time info come before the initialization check, so every request is
            // logged and gets time info even if nothing else is answered.
            ServerContext.LogServerItem( Global.GetServerLogItem( GetRemoteHostIP(), Response.CommandString( eCommand.SrvAlarmCommon ), Request.Data.Length, "" ), GetRemoteHostIP() );

            RequestHelper.AddTimeInfo( Response );

            // While the context is not initialized, the response holds only the time info and has
            // no Result parameter.
            if ( ServerContext.Initialized == false )
                return;

            string sSubCommand = Request.Field( "SubCommand", "" );
            // The match is exact and case-sensitive. An unknown or missing SubCommand adds nothing
            // beyond the time info.
            switch ( sSubCommand )
            {
                case "GetLiveAlarm":
                    HandleGetLiveAlarm();
                    break;
                case "SearchAlarms":
                    HandleSearchAlarms();
                    break;
                case "AckAlarm":
                    HandleAckAlarm();
                    break;
                case "GetNotes":
                    HandleGetNotes();
                    break;
                case "SetNotes":
                    HandleSetNotes();
                    break;
            }
        }

        private void HandleGetLiveAlarm()
        {
            // The stored procedure takes the client's idx and a literal 0 as its second argument.
            // idx is bound as the raw request string, or "" when it is absent.
            string sSQL = "EXEC [Vigil-DVR].[dbo].[sp_get_latest_alarmevents] @idx, 0";
            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                {
                    dbCommand.Parameters.AddWithValue( "@idx", Request.Field( "idx", "" ) );
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        // Each row appends the same parameter names again, so the response carries
                        // one repeated group per alarm, in the order the reader returns them.
                        while ( reader.Read() )
                        {
                            // Direct casts need the column to be non-null and of exactly that CLR
                            // type. A DBNull value makes the cast throw InvalidCastException,
                            // which ends the handler.
                            Response.AddParam( "idx", ( ( long ) reader[ "idx" ] ).ToString() );
                            Response.AddParam( "alarm_type", ( ( int ) reader[ "alarm_type" ] ).ToString() );
                            Response.AddParam( "alarm_guid", DatabaseUtil.GetString( reader, "alarm_guid" ) );
                            Response.AddParam( "alarm_input", ( ( int ) reader[ "alarm_input" ] ).ToString() );
                            Response.AddParam( "alarm_name", DatabaseUtil.GetString( reader, "alarm_name" ) );
                            Response.AddParam( "camera_numbers", DatabaseUtil.GetString( reader, "camera_numbers" ) );
                            Response.AddParam( "new_start_time", ( ( DateTime ) reader[ "new_start_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                            // GetDateTime returns a nullable value here. A missing end time
                            // becomes "", while a present one uses the same 24-hour format as the
                            // start time.
                            Response.AddParam( "new_end_time", DatabaseUtil.GetDateTime( reader, "new_end_time" )?.ToString( "yyyy-MM-dd HH:mm:ss" ) ?? "" );
                            Response.AddParam( "old_start_time", ( ( long ) reader[ "old_start_time" ] ).ToString() );
                            Response.AddParam( "old_end_time", DatabaseUtil.GetLong( reader, "old_end_time" )?.ToString() ?? "" );
                            // Bit columns are sent as "1" or "0", not as True or False.
                            Response.AddParam( "acknowledged", ( (bool) reader[ "acknowledged" ] ) ? "1" : "0" );
                            Response.AddParam( "custom_text", DatabaseUtil.GetString( reader, "custom_text" ) );
                            Response.AddParam( "server_local_alarm", ( (bool) reader[ "server_local_alarm" ] ) ? "1" : "0" );
                        }
                    }
                }
            }
        }

        private void HandleSearchAlarms()
        {
            string sStartTime = Request.Field( "start_time", "" );
            string sEndTime = Request.Field( "end_time", "" );
            // alarm_type is compared against -1 in BuildSearchSQL, and alarm_input against 0.
            // Those values mean that no filter is applied.
            int nAlarmType = NoneExceptionConvert.ToInt32WithDefault( Request.Field( "alarm_type", "" ) );
            int nAlarmInput = NoneExceptionConvert.ToInt32WithDefault( Request.Field( "alarm_input", "" ) );
            string sCameraNumbers = Request.Field( "camera_numbers", "" );
            int nMaxRecCount = NoneExceptionConvert.ToInt32WithDefault( Request.Field( "max_record", "" ) );
            // A missing or unparsable min_priority becomes 10 through the explicit default.
            int nMinPriorityLevel = NoneExceptionConvert.ToInt32WithDefault( Request.Field( "min_priority", "10" ), 10 );
            string sNotes = Request.Field( "notes", "" );

            // Zero or negative values are also forced to 10. For example, min_priority=0 gives the
            // filter "p <= 10".
            if ( nMinPriorityLevel <= 0 )
            {
                nMinPriorityLevel = 10;
            }

            string sSQL = BuildSearchSQL( sStartTime, sEndTime, nAlarmType, nAlarmInput, sCameraNumbers, nMinPriorityLevel, sNotes, nMaxRecCount );

            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                {
                    // The parameter is bound only when BuildSearchSQL adds the "@notes" clause,
                    // which happens under the same non-empty test. If these conditions drifted
                    // apart, the query would reference an undeclared parameter.
                    if ( !string.IsNullOrEmpty( sNotes ) )
                    {
                        dbCommand.Parameters.AddWithValue( "@notes", sNotes );
                    }
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        while ( reader.Read() )
                        {
                            // Search rows carry priority and notes but no idx, acknowledged or
                            // new_* times. The old_* times come back already multiplied by 10000
                            // in the SELECT.
                            Response.AddParam( "alarm_type", ( ( int ) reader[ "alarm_type" ] ).ToString() );
                            Response.AddParam( "alarm_guid", DatabaseUtil.GetString( reader, "alarm_guid" ) );
                            Response.AddParam( "alarm_input", ( ( int ) reader[ "alarm_input" ] ).ToString() );
                            Response.AddParam( "alarm_name", DatabaseUtil.GetString( reader, "alarm_name" ) );
                            Response.AddParam( "camera_numbers", DatabaseUtil.GetString( reader, "camera_numbers" ) );
                            Response.AddParam( "old_start_time", ( ( long ) reader[ "old_start_time" ] ).ToString() );
                            Response.AddParam( "old_end_time", ( DatabaseUtil.GetLong( reader, "old_end_time" )?.ToString() ?? "" ) );
                            Response.AddParam( "custom_text", DatabaseUtil.GetString( reader, "custom_text" ) );
                            Response.AddParam( "priority", ( ( int ) reader[ "priority" ] ).ToString() );
                            Response.AddParam( "notes", DatabaseUtil.GetString( reader, "notes" ) );
                        }
                    }
                }
            }
        }

        private void HandleAckAlarm()
        {
            // Each request record may carry one AlarmKey. Empty keys are skipped, and Result is OK
            // no matter how many alarms were acknowledged.
            while ( !Request.IsEOF() )
            {
                string sGuid = Request.Field( "AlarmKey", "" );
                if ( !String.IsNullOrEmpty( sGuid ) )
                {
                    ServerContext.AlarmHandler.AckAlarm( sGuid );
                }

                Request.MoveNext();
            }

            Response.AddParam( "Result", "OK" );
        }

        private void HandleGetNotes()
        {
            // Only non-blank AlarmGUID values are collected. Duplicates are kept and each one gets
            // its own placeholder.
            List<string> Guids = new List<string>();
            while ( !Request.IsEOF() )
            {
                string itemGuid = Request.Field( "AlarmGUID", "" );
                if ( !string.IsNullOrWhiteSpace( itemGuid ) )
                {
                    Guids.Add( itemGuid );
                }

                Request.MoveNext();
            }

            // With no GUIDs, no query runs, but Result is still OK.
            if ( Guids.Count > 0 )
            {
                // The IN list holds one placeholder per GUID. For example, three GUIDs give "in
                // (@g0,@g1,@g2)", and the loop below binds matching names in the same order.
                string sSQL = "SELECT alarm_guid, notes " +
                              "FROM alarmevents " +
                              "WHERE alarm_guid in (" + String.Join( ",", Guids.Select( ( _, i ) => "@g" + i.ToString() ) ) + ")";

                using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
                {
                    using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                    {
                        for ( int i = 0; i < Guids.Count; i++ )
                        {
                            dbCommand.Parameters.AddWithValue( "@g" + i.ToString(), Guids[ i ] );
                        }
                        using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                        {
                            // Rows come back in database order, not request order. GUIDs with no
                            // matching row produce no output.
                            while ( reader.Read() )
                            {
                                Response.AddParam( "AlarmGUID", DatabaseUtil.GetString( reader, "alarm_guid" ) );
                                Response.AddParam( "Notes", DatabaseUtil.GetString( reader, "notes" ) );
                            }
                        }
                    }
                }
            }

            Response.AddParam( "Result", "OK" );
        }

        private void HandleSetNotes()
        {
            // Each record opens its own connection and runs its own UPDATE, with no shared
            // transaction. An exception stops the loop and leaves the earlier updates applied.
            while( !Request.IsEOF() )
            {
                string itemGuid = Request.Field( "AlarmGUID", "" );
                if ( !string.IsNullOrWhiteSpace( itemGuid ) )
                {
                    // A missing Notes field writes "", which clears the stored notes.
                    string itemNotes = Request.Field( "Notes", "" );

                    string sSQL = $"UPDATE alarmevents " +
                                  $"SET notes = @notes " +
                                  $"WHERE alarm_guid = @guid";

                    using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
                    {
                        using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                        {
                            dbCommand.Parameters.AddWithValue( "@notes", itemNotes );
                            dbCommand.Parameters.AddWithValue( "@guid", itemGuid );
                            dbCommand.ExecuteNonQuery();
                        }
                    }
                }

                Request.MoveNext();
            }

            Response.AddParam( "Result", "OK" );
        }

        private string BuildSearchSQL( string sStartTime, string sEndTime, int nAlarmType, int nAlarmInput, string sCameraNumbers, int minPriority, string notes, int nMaxRecCount )
        {
            // Non-numeric or missing times become "0", and "0" means that bound is not applied.
            // For example, "abc" becomes "0".
            sStartTime = long.TryParse( sStartTime, out long nStartTime ) ? nStartTime.ToString() : "0";
            sEndTime = long.TryParse( sEndTime, out long nEndTime ) ? nEndTime.ToString() : "0";

            // d and e are multiplied by 10000 in both the output columns and the filters, so the
            // start and end bounds are compared against those scaled values. nMaxRecCount goes
            // straight into TOP.
            string sSQL = $"SELECT TOP {nMaxRecCount.ToString()} t as alarm_type,ag as alarm_guid,i as alarm_input,an as alarm_name,c camera_numbers,(d * 10000) AS old_start_time,(e * 10000) AS old_end_time,ct as custom_text,sl as server_local_alarm,p as [priority],n as [notes] FROM vw_alarmevents WITH (NOLOCK) ";
            string sFilter = "";
            bool bNeedAnd = false;

            if ( sStartTime != "0" )
            {
                // With only a start time, a row matches if its scaled start or scaled end is at or
                // after that time.
                sFilter = $"Where (d * 10000 >= {sStartTime} OR e * 10000 >= {sStartTime})";
                bNeedAnd = true;
            }

            if ( sEndTime != "0" )
            {
                if ( bNeedAnd == true )
                {
                    // With both bounds, this replaces the start-only filter instead of appending
                    // to it. A row matches if its scaled start or its scaled end falls inside the
                    // range. For example, with start=100 and end=200, a row with d*10000=150
                    // matches.
                    sFilter = $"Where ((d * 10000 <= {sEndTime} AND d * 10000 >= {sStartTime}) Or (e * 10000 >= {sStartTime} And e * 10000 <= {sEndTime}))";
                }
                else
                {
                    // With only an end time, a row matches if its scaled start or scaled end is at
                    // or before that time.
                    sFilter = $"Where (d * 10000 <= {sEndTime} OR e * 10000 <= {sEndTime})";
                    bNeedAnd = true;
                }
            }

            if ( nAlarmType != -1 )
            {
                if ( bNeedAnd == true )
                {
                    sFilter += $" AND t = {nAlarmType.ToString()}";
                }
                else
                {
                    sFilter = $"Where t = {nAlarmType.ToString()}";
                    bNeedAnd = true;
                }
            }

            if ( nAlarmInput != 0 )
            {
                if ( bNeedAnd == true )
                {
                    sFilter += $" AND i = {nAlarmInput.ToString()}";
                }
                else
                {
                    sFilter = $"Where i = {nAlarmInput.ToString()}";
                    bNeedAnd = true;
                }
            }

            if ( !string.IsNullOrEmpty( sCameraNumbers ) )
            {
                // A single camera number is parsed and padded to four digits, then matched as a
                // substring. For example, "1" becomes LIKE '%0001%'. A non-numeric value parses to
                // 0, which gives '%0000%'.
                if ( !sCameraNumbers.Contains( "," ) )
                {
                    //to support 
                    //1 == 0001
                    int nTmp;
                    int.TryParse( sCameraNumbers, out nTmp );
                    if ( bNeedAnd == true )
                    {
                        sFilter += $" AND c LIKE '%{nTmp.ToString( "0000" )}%'";
                    }
                    else
                    {
                        sFilter = $"Where c LIKE '%{nTmp.ToString( "0000" )}%'";
                        bNeedAnd = true;
                    }
                }
                else
                {
                    // Each entry is trimmed, parsed and padded to four digits. The whole list is
                    // wrapped in one pair of quotes, so "1, 12" yields IN ('0001,0012'), a single
                    // string literal.
                    string sTmp = "('";
                    foreach ( string sCamNum in sCameraNumbers.Split( ',' ) )
                    {
                        string sTmpCamNum = sCamNum.Trim();
                        if ( !string.IsNullOrEmpty( sTmpCamNum ) )
                        {
                            //to support 
                            //1 == 0001
                            int.TryParse( sTmpCamNum, out int nTmp );
                            sTmpCamNum = nTmp.ToString( "0000" );
                            sTmp = sTmp + sTmpCamNum + ",";
                        }
                    }

                    sTmp = sTmp.TrimEnd( ',' );
                    sTmp = sTmp + "')";

                    if ( bNeedAnd == true )
                    {
                        sFilter += $" AND c IN {sTmp}"; ;
                    }
                    else
                    {
                        sFilter = $"Where c IN {sTmp}"; ;
                        bNeedAnd = true;
                    }
                }
            }

            // Rows with sl = 1 are always excluded. The else branch makes sure a WHERE clause
            // exists, so the priority and notes clauses can always start with AND.
            if( bNeedAnd == true )
            {
                sFilter += $" AND sl <> 1 ";
            }
            else
            {
                sFilter = $"Where sl <> 1 ";
            }
            // Keeps priorities at or below the ceiling, which is 10 by default.
            sFilter += $" AND p <= {minPriority}";

            if( !string.IsNullOrEmpty( notes ) )
            {
                sFilter += " AND n like '%' + @notes + '%'";
            }

            // Results are ordered newest first by d, so TOP keeps the most recent matches.
            sSQL += sFilter + " order by d desc";

            return sSQL;
        }
    }
}
