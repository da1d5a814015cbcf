/*
 * Records card events for a device in a sysan.device_messages table over ODBC, and reads back how
 * many messages that device has, in total and within recent time windows. Each method creates its
 * own ODBCInterface with a DSN connection string built from the three properties, so those must be
 * set before any call. CardEnteredEvent inserts one INFO row and then refreshes all five counters
 * on the passed SystemInfo; GetStatistics only refreshes them. The count helpers report 0 when a
 * query fails, and that 0 is what the counters receive.
 */
using System;
using VELSATO.Database;
using System.Diagnostics;

namespace VELSATO.Application
{
  public class sySanDatabase
  {
    private string _OdbcName;
    private string _OdbcUser;
    private string _OdbcPassword;

    #region Auto generated properties
    public string OdbcName
    {
      get { return _OdbcName; }
      set { _OdbcName = value; }
    }

    public string OdbcUser
    {
      get { return _OdbcUser; }
      set { _OdbcUser = value; }
    }

    public string OdbcPassword
    {
      get { return _OdbcPassword; }
      set { _OdbcPassword = value; }
    }
    #endregion

    public sySanDatabase()
    {
    }

    /// <summary>
    /// Doubles each backslash and each single quote so the value can sit inside a single-quoted SQL
    /// literal, e.g. a'b becomes a''b. Null passes through, and String.Format renders it as empty
    /// text.
    /// </summary>
    private static string EscapeSql(string value)
    {
      if (value == null) return null;
      return value.Replace("\\", "\\\\").Replace("'", "''");
    }

    public int CardEnteredEvent(ref SystemInfo info)
    {
      int iRet = 0;

      try
      {
        ODBCInterface DbCon = new ODBCInterface();
        DbCon.ConnectionString = String.Format("DSN={0};UID={1};PWD={2};", _OdbcName, _OdbcUser, _OdbcPassword);
        string sQry = String.Format("INSERT INTO `sysan`.`device_messages`(`device_id`, `msg_type`, `value` ) VALUES ('{0}','{1}','{2}');",
                                     EscapeSql(info.Name), "INFO", EscapeSql(info.ValidationState.ToUpper()));
        Trace.WriteLine("CARD_ENTERD-SQL: " + sQry);

        // The insert counts as a success when WriteFnc returns 1 or more, and the counters are
        // refreshed even if it did not. A null ValidationState makes ToUpper throw, which lands in
        // the catch and returns -2 before any counter is touched.
        iRet = (DbCon.WriteFnc(sQry, 1) >= 1) ? 0 : -1;
        int iCP = 0;
        // Hour windows: 24 is one day, 168 is 7×24 and 720 is 30×24, matching the 24h, 7d and 30d
        // properties. The helpers' return codes are ignored, so a failed query just stores 0.
        GetCardCountLastHours(ref info, 24, out iCP);
        info.CardsProcessed24h = iCP;
        GetCardCountLastHours(ref info, 168, out iCP);
        info.CardsProcessed7d = iCP;
        GetCardCountLastHours(ref info, 720, out iCP);
        info.CardsProcessed30d = iCP;
        GetCardCountLastMinutes(ref info, 5, out iCP);
        info.CardsProcessedXMinutes = iCP;
        GetCardCount(ref info, out iCP);
        info.CardsProcessedAll = iCP;
      }
      catch (Exception)
      {
        iRet = -2;
      }

      return iRet;
    }

    public int GetStatistics(ref SystemInfo info)
    {
      int iRet = 0;

      try
      {
        int iCP = 0;
        GetCardCountLastHours(ref info, 24, out iCP);
        info.CardsProcessed24h = iCP;
        GetCardCountLastHours(ref info, 168, out iCP);
        info.CardsProcessed7d = iCP;
        GetCardCountLastHours(ref info, 720, out iCP);
        info.CardsProcessed30d = iCP;
        GetCardCount(ref info, out iCP);
        info.CardsProcessedAll = iCP;
        GetCardCountLastMinutes(ref info, 5, out iCP);
        info.CardsProcessedXMinutes = iCP;
      }
      catch (Exception)
      {
        iRet = -2;
      }

      return iRet;
    }

    /// <summary>
    /// Counts the device's rows whose timestamp falls within the last given minutes, using
    /// MySQL-style date_sub(NOW(), INTERVAL n minute). Returns 0 on success, or -2 with
    /// cardsProcessed reset to 0 on any error.
    /// </summary>
    public int GetCardCountLastMinutes(ref SystemInfo info, int minutes, out int cardsProcessed)
    {
      int iRet = 0;
      cardsProcessed = 0;
      try
      {
        ODBCInterface DbCon = new ODBCInterface();
        DbCon.ConnectionString = String.Format("DSN={0};UID={1};PWD={2};", _OdbcName, _OdbcUser, _OdbcPassword);
        string sQry = String.Format("SELECT COUNT(*) FROM `sysan`.`device_messages` WHERE device_id='{0}' AND date_sub(NOW(), INTERVAL {1} minute) <= timestamp;",
                                     EscapeSql(info.Name), minutes);
        string sRes = DbCon.QueryFnc(sQry, ODBCInterface.QryOutputType.TypeScalar);
        cardsProcessed = Convert.ToInt32(sRes);
      }
      catch (Exception)
      {
        cardsProcessed = 0;
        iRet = -2;
      }
      return iRet;
    }

    /// <summary>
    /// Same query as the minute version but with an hour interval; info is read only for its Name,
    /// even though it is passed by ref.
    /// </summary>
    public int GetCardCountLastHours(ref SystemInfo info, int hours, out int cardsProcessed)
    {
      int iRet = 0;
      cardsProcessed = 0;
      try
      {
        ODBCInterface DbCon = new ODBCInterface();
        DbCon.ConnectionString = String.Format("DSN={0};UID={1};PWD={2};", _OdbcName, _OdbcUser, _OdbcPassword);
        string sQry = String.Format("SELECT COUNT(*) FROM `sysan`.`device_messages` WHERE device_id='{0}' AND date_sub(NOW(), INTERVAL {1} hour) <= timestamp;",
                                     EscapeSql(info.Name), hours);
        string sRes = DbCon.QueryFnc(sQry, ODBCInterface.QryOutputType.TypeScalar);
        cardsProcessed = Convert.ToInt32(sRes);
      }
      catch (Exception)
      {
        cardsProcessed = 0;
        iRet = -2;
      }
      return iRet;
    }

    /// <summary>
    /// Counts every row for the device with no time limit, using the same error handling as the
    /// windowed counts.
    /// </summary>
    public int GetCardCount(ref SystemInfo info, out int cardsProcessed)
    {
      int iRet = 0;
      cardsProcessed = 0;
      try
      {
        ODBCInterface DbCon = new ODBCInterface();
        DbCon.ConnectionString = String.Format("DSN={0};UID={1};PWD={2};", _OdbcName, _OdbcUser, _OdbcPassword);
        string sQry = String.Format("SELECT COUNT(*) FROM `sysan`.`device_messages` WHERE device_id='{0}';",
                                     EscapeSql(info.Name));
        string sRes = DbCon.QueryFnc(sQry, ODBCInterface.QryOutputType.TypeScalar);
        cardsProcessed = Convert.ToInt32(sRes);
      }
      catch (Exception)
      {
        cardsProcessed = 0;
        iRet = -2;
      }
      return iRet;
    }

  }
}
