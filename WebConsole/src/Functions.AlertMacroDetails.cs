/*
 * Fetches alert, macro and calendar lookup rows in a single database round trip. One SQL batch of
 * five SELECT statements is built in a StringBuilder and logged at debug level. It is then run
 * through DBOperation.C1010_GetData, and the resulting DataSet is returned to the caller.
 */
using System;
using System.Linq;
using System.Web;
using System.Text;
using System.Data;

public partial class Functions
{

    /// <summary>
    /// Returns an empty DataSet if an exception occurs before the query runs, and null whenever
    /// C1010_GetData yields null.
    /// </summary>
    public DataSet L2034_GetAlertMacroDetails( )
    {
        objLog.C2040_LogWrite (Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2034_GetAlertMacroDetails");
        DBOperation  objDBOperation = null;
        DataSet      dsAlertMacro  = new DataSet ();
        StringBuilder szSQL = null;    
        string       szERROR = string.Empty;
        string       NEW_LINE = "\r\n";
       
        try
        {
            szSQL = new StringBuilder();
            objDBOperation = new DBOperation (out szERROR);

            // The statements are appended back to back with no separators, so the order of the
            // SELECTs fixes the order of their result sets in the batch: alerts, macro categories
            // 2, 5 and 4, then calendars.
            szSQL.Append(" SELECT	" +
                         "     A.[pckey] AS pckey_alert, " +
                         "     A.[alert], " + NEW_LINE);
            szSQL.Append("     A.[priority], " +
                         "     A.[description] " + NEW_LINE);
            szSQL.Append(" FROM	[AJS_ALERT] A " + NEW_LINE);
            szSQL.Append(" ORDER BY    A.[alert] DESC ");
            
            // The three macro blocks differ only in the category literal, each sorted by macro
            // name within its category.
            szSQL.Append(" SELECT	" +
                         "     M.[pckey] AS pckey_macro, " +
                         "     M.[macro], " + NEW_LINE);
            szSQL.Append("     M.[category], " +
                         "     M.[definition] " + NEW_LINE);
            szSQL.Append(" FROM	[AJS_MACRO] M " + NEW_LINE);
            szSQL.Append(" WHERE       M.[category] = " + 2 + " " + NEW_LINE);
            szSQL.Append(" ORDER BY    M.[category] ASC, M.[macro] ASC ");

            szSQL.Append(" SELECT	" +
                         "     M.[pckey] AS pckey_macro, " +
                         "     M.[macro], " + NEW_LINE);
            szSQL.Append("     M.[category], " +
                         "     M.[definition] " + NEW_LINE);
            szSQL.Append(" FROM	[AJS_MACRO] M " + NEW_LINE);
            szSQL.Append(" WHERE       M.[category] = " + 5 + " ");
            szSQL.Append(" ORDER BY    M.[category] ASC, M.[macro] ASC ");

            szSQL.Append(" SELECT	" +
                         "     M.[pckey] AS pckey_macro, " +
                         "     M.[macro], " + NEW_LINE);
            szSQL.Append("     M.[category], " +
                         "     M.[definition] " + NEW_LINE);
            szSQL.Append(" FROM	[AJS_MACRO] M " + NEW_LINE);
            szSQL.Append(" WHERE       M.[category] = " + 4 + " ");
            szSQL.Append(" ORDER BY    M.[category] ASC, M.[macro] ASC ");

            // Only calendars whose type is 0 are returned, sorted by name.
            szSQL.Append(" SELECT      C.[pckey] AS pckey_calendar, " +
                         "             C.[name], " +
                         "             C.[type]" + NEW_LINE);
            szSQL.Append(" FROM        [AJS_CALENDAR] C" + NEW_LINE);
            szSQL.Append(" WHERE       C.[type] = " + 0);
            szSQL.Append(" ORDER BY    C.[name] ASC");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "szSQL", szSQL.ToString());

            // The whole batch is sent as one command, so every result set arrives in this single
            // DataSet.
            dsAlertMacro = objDBOperation.C1010_GetData(szSQL.ToString(), out szERROR);
            if (dsAlertMacro != null)
            {
                if (dsAlertMacro.Tables.Count > 0 )
                    objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "Tables Count", dsAlertMacro.Tables.Count.ToString());
            }    
        }        
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, so callers must check the returned DataSet
            // for missing tables.
            objLog.C2050_LogMSError (Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2034_GetAlertMacroDetails");
        }
        finally
        {
            szSQL = null;
            objDBOperation = null;
        }

        return dsAlertMacro;
    }
}
