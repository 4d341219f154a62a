/*
 * Answers the GetPerformanceMonitorInfo operation, matched without regard to case, with perfmon
 * rows from the Vigil-DVR database plus the processor name, logical CPU count and OS name and
 * version. Any other operation leaves the response empty, without a Result parameter.
 */
using System;
using System.Data.SqlClient;
using System.Net.Sockets;
using ATLPARSERLib;
using static Vigil.Dvr.Server.Database;
using Vigil.PInvoke;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class SystemHealthRequestHandler : RequestHandler
    {
        public SystemHealthRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            bool bIsHandled = false;

            if ( Request.Field( "Operation", "" ).ToLower() == "getperformancemonitorinfo" )
            {
                HandleGetPerformanceMonitorInfo();
                bIsHandled = true;
            }

            // Result is added only after the handler has run, so a query failure means no OK is
            // ever written.
            if ( bIsHandled == true )
            {
                Response.AddParam( "Result", "OK" );
            }
        }

        private void HandleGetPerformanceMonitorInfo()
        {
            // At most 43200 rows are returned. "where 1 = 1" lets each optional time bound be
            // appended with a leading "and".
            string sSQL = "select top 43200 * from perfmon where 1 = 1";

            // The date is parsed first and then reformatted, so only the fixed yyyy-MM-dd HH:mm:ss
            // form reaches the query text. An unparsable or missing StartTime applies no lower
            // bound.
            if ( DateTime.TryParse( Request.Field( "StartTime", "" ), out DateTime startTime ) )
            {
                sSQL += " and server_time >= '" + startTime.ToString( "yyyy-MM-dd HH:mm:ss" ) + "'";
            }

            if ( DateTime.TryParse( Request.Field( "EndTime", "" ), out DateTime endTime ) )
            {
                sSQL += " and server_time <= '" + endTime.ToString( "yyyy-MM-dd HH:mm:ss" ) + "'";
            }

            // Rows are ordered newest first by idx, so the row cap keeps the most recent samples.
            sSQL += " order by idx desc";
            RequestHelper.AddDataTable( DatabaseUtil.GetDataTable( DatabaseLocationType.VIGIL_DVR, sSQL ), Response );
            // Reads the name of CPU 0 from the registry.
            Response.AddParam( "ProcessorName", RegistryUtil.ReadStringValue(
                 RegistryHive.HKEY_LOCAL_MACHINE
                 , @"HARDWARE\DESCRIPTION\System\CentralProcessor\0"
                 , "ProcessorNameString"
            ) );
            Response.AddParam( "LogicalCPUCount", Environment.ProcessorCount.ToString() );

            // Only the product name and display version are used from the OS info.
            Global.GetOSVersionInfo( out _, out _, out _, out string oSProductName, out _, out string oSDisplayVersion );
            Response.AddParam( "OSProductName", oSProductName );
            Response.AddParam( "OSDisplayVersion", oSDisplayVersion );
        }
    }
}
