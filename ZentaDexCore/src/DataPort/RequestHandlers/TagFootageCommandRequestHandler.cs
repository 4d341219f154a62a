/*
 * Manages tagged footage through three stored procedures, chosen by the Operation field without
 * regard to case: add, remove or get. Any other operation writes nothing. Every value is sent as a
 * positional string parameter named @p0, @p1 and so on, or @idx for remove, so conversion to
 * column types happens in the database. Add and Get report OK or Fail depending on whether the
 * procedure returned rows.
 */
using System;
using System.Collections.Generic;
using System.Data.SqlClient;
using System.Linq;
using System.Net.Sockets;
using ATLPARSERLib;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
    class TagFootageCommandRequestHandler : RequestHandler
    {
        public TagFootageCommandRequestHandler( Parser request, Socket socket, ZentaDexContext serverContext ) : base( request, socket, serverContext )
        {
        }

        public override void BuildResponse()
        {
            string sOperation = Request.Field( "Operation", "" ).ToLower();
            switch ( sOperation )
            {
                case "add":
                    Add();
                    break;
                case "remove":
                    Remove();
                    break;
                case "get":
                    Get();
                    break;
            }
        }

        private void Add()
        {
            // Description is cut to 100 characters and Notes to 3000. For example, a 250-character
            // description keeps its first 100 characters.
            string sDescription = Request.Field( "Description", "" );
            string sNotes = Request.Field( "Notes", "" );

            // The list order must match the positional parameters of sp_tag_footage, because index
            // i becomes @pi.
            List<string> lParams = new List<string> {
                Request.Field( "IDX", "" ),
                Request.Field( "CameraNumber", "" ),
                Request.Field( "StartTime", "" ),
                Request.Field( "EndTime", "" ),
                Request.Field( "CueTime", "" ),
                sDescription.Substring(0, Math.Min(100, sDescription.Length)),
                sNotes.Substring(0, Math.Min(3000, sNotes.Length)),
                Request.Field( "Username", "" ),
                Request.Field( "digital_preset", "" ),
                Request.Field( "physical_preset", "" )};
            // Ten values produce "EXEC ... @p0, @p1, ..., @p9".
            string sSQL = "EXEC [Vigil-DVR].[dbo].[sp_tag_footage] " + string.Join( ", ", lParams.Select( ( _, i ) => "@p" + i.ToString() ) );

            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                {
                    for ( int i = 0; i < lParams.Count; i++ )
                    {
                        dbCommand.Parameters.AddWithValue( "@p" + i.ToString(), lParams[ i ] );
                    }
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        // Success is judged only by whether the procedure returned at least one
                        // row. The row's content is not read.
                        if( reader.Read() )
                        {
                            Response.AddParam( "Result", "OK" );
                        }
                        else
                        {
                            Response.AddParam( "Result", "Fail" );
                        }
                    }
                }
            }
        }

        private void Remove()
        {
            // Each request record untags one IDX, using its own connection. Result is OK whether
            // or not any row was affected, but an exception stops the loop after the earlier
            // removals have been made.
            while( !Request.IsEOF() )
            {
                string sSQL = "EXEC [Vigil-DVR].[dbo].[sp_untag_footage] @idx";
                using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
                {
                    using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                    {
                        dbCommand.Parameters.AddWithValue( "@idx", Request.Field( "IDX", "" ) );
                        dbCommand.ExecuteNonQuery();
                    }
                }

                Request.MoveNext();
            }

            Response.AddParam( "Result", "OK" );
        }

        private void Get()
        {
            // Username, Limit and MaxIDX become @p0, @p1 and @p2, in the order
            // sp_get_tagged_footage expects.
            List<string> lParams = new List<string> {
                Request.Field( "Username", "" ),
                Request.Field( "Limit", "" ),
                Request.Field( "MaxIDX", "" ) };

            string sSQL = "EXEC [Vigil-DVR].[dbo].[sp_get_tagged_footage] " + string.Join( ", ", lParams.Select( ( _, i ) => "@p" + i.ToString() ) );
            using ( SqlConnection dbConnection = DatabaseUtil.GetVigilDvrDB() )
            {
                using ( SqlCommand dbCommand = new SqlCommand( sSQL, dbConnection ) )
                {
                    for ( int i = 0; i < lParams.Count; i++ )
                    {
                        dbCommand.Parameters.AddWithValue( "@p" + i.ToString(), lParams[ i ] );
                    }
                    using ( SqlDataReader reader = dbCommand.ExecuteReader() )
                    {
                        // An empty result set gives Fail. When rows exist, Result OK is written
                        // before the per-row groups.
                        if ( reader.HasRows )
                        {
                            Response.AddParam( "Result", "OK" );

                            while ( reader.Read() )
                            {
                                Response.AddParam( "idx", ( ( long ) reader[ "idx" ] ).ToString() );
                                Response.AddParam( "camera_number", ( ( int ) reader[ "camera_number" ] ).ToString() );
                                Response.AddParam( "start_time", ( ( DateTime ) reader[ "start_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                Response.AddParam( "end_time", ( ( DateTime ) reader[ "end_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                Response.AddParam( "cue_time", ( ( DateTime ) reader[ "cue_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                // The direct string casts throw if the column holds DBNull.
                                Response.AddParam( "description", ( string ) reader[ "description" ] );
                                Response.AddParam( "notes", ( string ) reader[ "notes" ] );
                                Response.AddParam( "username", ( string ) reader[ "username" ] );
                                Response.AddParam( "tag_time", ( ( DateTime ) reader[ "tag_time" ] ).ToString( "yyyy-MM-dd HH:mm:ss" ) );
                                Response.AddParam( "digital_preset", ( ( int ) reader[ "digital_preset" ] ).ToString() );
                                Response.AddParam( "physical_preset", ( ( int ) reader[ "physical_preset" ] ).ToString() );
                                // total_records is repeated in every row group.
                                Response.AddParam( "total_records", ( ( int ) reader[ "total_records" ] ).ToString() );
                            }
                        }
                        else
                        {
                            Response.AddParam( "Result", "Fail" );
                        }
                    }
                }
            }
        }
    }
}
