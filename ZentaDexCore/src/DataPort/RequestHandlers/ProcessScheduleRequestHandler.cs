/*
 * Answers a client schedule request by reading its "Operation" field and either returning stored
 * recording schedule rows or rewriting them through stored procedures in the Vigil-DVR database. A
 * get runs one query for the requested camera. A set walks every record of the parsed request and
 * deletes or inserts schedule entries, either for one camera or, when the camera number is zero,
 * for cameras 1 through the server's camera count.
 */
using System.Data.SqlClient;
using System.Net.Sockets;
using ATLPARSERLib;
using ATLREQUESTLib;
using Vigil.Utils;
using ZentaDex.Core.Utils;

namespace ZentaDex.Core.DataPort.RequestHandlers
{
  internal class ProcessScheduleRequestHandler : RequestHandler
  {
    /// <summary>
    /// Camera number zero means every camera; it is also the trailing argument of each stored
    /// procedure call and the fallback when a numeric field does not parse.
    /// </summary>
    private const int ALL_CAMS = 0;

    private enum ScheduleCommand : int
    {
      eScheduleGet = 1,
      eScheduleSet = 2
    }

    private enum EnumScheduleType : int
    {
      eRecorderSchedule,
      eMotionAlarmSchedule,
      eAlarmScheduleType,
      eScheduleVAMin = 100,
      eScheduleVAMax = 199
    }

    #region Methods

    public ProcessScheduleRequestHandler(Parser request, Socket socket, ZentaDexContext serverContext)
      : base(request, socket, serverContext)
    {
    }
        
    public override void BuildResponse()
    {
      // The request is logged with its source address, command name and data length before any
      // operation runs.
      ServerContext.LogServerItem(Global.GetServerLogItem(GetRemoteHostIP(), Response.CommandString(
          eCommand.eClientProcessSchedule), Request.Data.Length, ""), GetRemoteHostIP());
            
      // A missing or unparseable Operation becomes 0, which matches neither case, so this handler
      // then adds no response parameters.
      switch ((ScheduleCommand)NoneExceptionConvert.ToInt32WithDefault(Request.Field("Operation", ""), ALL_CAMS))
      {
        case ScheduleCommand.eScheduleGet:
          HandleScheduleGet();
          break;
        case ScheduleCommand.eScheduleSet:
          HandleScheduleSet();
          break;
      }

      return;
    }

    private void HandleScheduleGet()
    {
      Response.AddParam("Operation", 
        ((int)ScheduleCommand.eScheduleGet).ToString());

      // The camera number is bound as a parameter, while the trailing 0 is written directly into
      // the command text.
      string sqlCommand = "EXEC [Vigil-DVR].[dbo].[sp_schedule_get] "
                          + "@CameraNumber" + ", "
                          + (ALL_CAMS).ToString();

      using (SqlConnection connection = DatabaseUtil.GetVigilDvrDB())
      using (SqlCommand cmd = new SqlCommand(sqlCommand, connection))
      {
        cmd.Parameters.AddWithValue("@CameraNumber", Request.Field("CameraNumber", ""));

        using (SqlDataReader reader = cmd.ExecuteReader())
        {
          // Each row adds another group of four parameters in reader order; with no rows the
          // response carries only Operation.
          while (reader.Read())
          {
            Response.AddParam("DayOfWeek", ((int)reader["dayofweek"]).ToString());
            Response.AddParam("StartTime", ((int)reader["start_time"]).ToString());
            Response.AddParam("StopTime", ((int)reader["stop_time"]).ToString());
            Response.AddParam("RecordMode", ((int)reader["record_mode"]).ToString());
          }
        }
      }
    }

    private void HandleScheduleSet()
    {
      Response.AddParam("Operation",
        ((int)ScheduleCommand.eScheduleSet).ToString());

      using (SqlConnection connection = DatabaseUtil.GetVigilDvrDB())
      {
        while (!Request.IsEOF())
        {
          int cameraNumber = NoneExceptionConvert.ToInt32WithDefault(
            Request.Field("CameraNumber", ""), ALL_CAMS);
          // Example: CameraNumber "0" with 16 cameras runs the statement for cameras 1 to 16,
          // while "5" runs it once for camera 5; an unparseable value also becomes 0 and targets
          // every camera.
          int numberOfCameras = cameraNumber == ALL_CAMS ? ServerContext.CameraCount : 1;

          for(int i = 1; i <= numberOfCameras; ++i)
          {
            string sqlCommand;
            // An empty or missing DayOfWeek turns this record into a delete of the camera's
            // schedule instead of an insert.
            bool deleteSchedule = string.IsNullOrEmpty(Request.Field("DayOfWeek", ""));
            if (deleteSchedule)
            {
              //If no day of week, then delete the schedule for the camera
              sqlCommand = "EXEC [Vigil-DVR].[dbo].[sp_schedule_delete] "
                           + (cameraNumber == ALL_CAMS ? i : cameraNumber).ToString() + ", " 
                           + (ALL_CAMS).ToString();
            }
            else
            {
              sqlCommand = "EXEC [Vigil-DVR].[dbo].[sp_schedule_insert] "
                           + (cameraNumber == ALL_CAMS ? i : cameraNumber).ToString() + ", "
                           + "@DayOfWeek" + ", "
                           + "@StartTime" + ", "
                           + "@StopTime" + ", "
                           + "@RecordMode" + ", "
                           + (ALL_CAMS).ToString();
            }

            using (SqlCommand cmd = new SqlCommand(sqlCommand, connection))
            {
              // The delete text has no placeholders, so parameters are added only for inserts,
              // passed as the raw field strings.
              if (!deleteSchedule)
              {
                cmd.Parameters.AddWithValue("@DayOfWeek", Request.Field("DayOfWeek", ""));
                cmd.Parameters.AddWithValue("@StartTime", Request.Field("StartTime", ""));
                cmd.Parameters.AddWithValue("@StopTime", Request.Field("StopTime", ""));
                cmd.Parameters.AddWithValue("@RecordMode", Request.Field("RecordMode", ""));
              }

              cmd.ExecuteNonQuery();
            }
          }

          // Advancing the parser ends the outer loop once it reports end of data.
          Request.MoveNext();
        }
      }
    }

    #endregion
  }
}
