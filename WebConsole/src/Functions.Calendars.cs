/*
 * Turns stored calendar definitions into JSON for the web console and writes definitions back as
 * rows of the AJS_CALENDAR table, including dependency checks, deletion and copying. Each database
 * method opens a DBOperation and builds a T-SQL string in a StringBuilder, passing text values
 * through L1000_EscapeSQLString. It runs the string through C1010_GetData, C1020_UpdateData or
 * C1030_GetValue. The calendar type decides which columns matter: 0 uses include and exclude
 * lists, 1 uses the week, weekday, month and holiday options, 2 uses a period, and 3 is saved by
 * finding the stored row with that type. Delete calls the dependency lookup first and refuses
 * while another calendar's include or exclude list contains the name being deleted. Methods with
 * an OUT_szError parameter log exceptions and report them through that parameter and their result
 * instead of throwing.
 */
using System;
using System.Data;
using System.Web;
using System.Text;
using System.Xml;

public partial class Functions
{
    /// <summary>
    ///Function name: L2370_GetCalendarDefinitionAsJson
    ///Function usages: To fetch Calendar Definition as JSON Object for Web interpretation.
    /// </summary>
    /// <param name="iCalendarPCKey"></param>
    /// <returns>string</returns>
    public string L2370_GetCalendarDefinitionAsJson(int iCalendarPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2370_GetCalendarDefinitionAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "iCalendarPCKey", iCalendarPCKey.ToString());

        // Lowercase day names serve both as DataRow column names and as JSON keys, so their
        // spelling must match the columns that L2360_GetCalendarDefinition returns; the array
        // order, Sunday to Saturday, also sets the order of the keys in the output.
        string[] szWeekday = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };
        // Month names are used the same way as the day names: index 0 is january, and the JSON
        // keys come out in calendar order.
        string[] szMonthName = { "january", "february", "march", "april", "may", "june", "july", "august", "september", "october", "november", "december" };
        StringBuilder objSB = null;
        DataSet ds = null;
        // Stays -1 when no row is found; only the values 0 to 3 select a type-specific block
        // below, so any other type yields just the common keys.
        int iCalType = -1;
        try
        {

            // Created before the fetch, so an empty result or a caught exception still returns a
            // string: empty when nothing was appended, otherwise whatever text was built before
            // the failure.
            objSB = new StringBuilder();
            // Only the first row of the first table is read; any further rows are ignored.
            ds = L2360_GetCalendarDefinition(iCalendarPCKey);
            if (ds != null)
            {
                if (ds.Tables.Count > 0)
                {
                    if (ds.Tables[0].Rows.Count > 0)
                    {
                        DataRow objRow = ds.Tables[0].Rows[0];
                        // This parsed number, not the JSON text, decides which block of keys
                        // follows; it is read before the separate DBNull check on type further
                        // down.
                        iCalType = Convert.ToInt32(objRow["type"]);

                        // The object is assembled by hand as text, so the comma rules must hold in
                        // every branch: each common key ends with a comma, and the last
                        // type-specific key does not.
                        objSB.Append("{");
                        // pckey is written as a JSON string and is omitted entirely when null,
                        // whereas the other common keys fall back to an empty string or 0.
                        if (!DBNull.Value.Equals(objRow["pckey"]))
                        {
                            objSB.Append("\"pckey\":\"" + objRow["pckey"].ToString() + "\",");
                        }
                        if (!DBNull.Value.Equals(objRow["modify_time"]))
                        {
                            // modify_time goes through L1140_FormatDate, the same formatter used
                            // for the time returned after a save or copy, so both show the same
                            // format.
                            objSB.Append("\"date\":\"" + L1140_FormatDate(objRow["modify_time"].ToString()) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"date\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objRow["name"]))
                        {
                            // Free text passes through L1000_ReplaceDoubleQuote and then
                            // L1000_EscapeJsonString before it is placed inside quotes;
                            // description, both lists and period use the same pair.
                            objSB.Append("\"name\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["name"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"name\":\"\",");
                        }
                        if (!DBNull.Value.Equals(objRow["type"]))
                        {
                            // type is emitted as a bare JSON number, so the stored text must be
                            // numeric for the output to parse; a null type becomes 0.
                            objSB.Append("\"type\":" + L1000_EscapeJsonString(objRow["type"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"type\":0,");
                        }
                        if (!DBNull.Value.Equals(objRow["description"]))
                        {
                            objSB.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["description"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"description\":\"\",");
                        }

                        // Types 0 and 3 both carry an include list, and only type 0 adds an
                        // exclude list. Example: type 3 ends with
                        // "description":"x","include_list":"..." followed by the closing brace.
                        if (iCalType == 0 || iCalType == 3)
                        {
                            if (!DBNull.Value.Equals(objRow["include_list"]))
                            {
                                // No trailing comma here, because the comma before exclude_list is
                                // added only for type 0; this lets the object close cleanly for
                                // type 3.
                                objSB.Append("\"include_list\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["include_list"].ToString())) + "\"");
                            }
                            else
                            {
                                objSB.Append("\"include_list\":\"\"");
                            }
                            if (iCalType == 0)
                            {
                                objSB.Append(",");
                                if (!DBNull.Value.Equals(objRow["exclude_list"]))
                                {
                                    objSB.Append("\"exclude_list\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["exclude_list"].ToString())) + "\"");
                                }
                                else
                                {
                                    objSB.Append("\"exclude_list\":\"\"");
                                }
                            }
                        }

                        // Type 1 emits its recurrence fields as bare values, each followed by a
                        // comma except holiday_option, which comes last before the closing brace.
                        if (iCalType == 1)
                        {
                            if (!DBNull.Value.Equals(objRow["every_option"]))
                            {
                                // every_option, day_option and year_option are all written as bare
                                // values, with 0 when the column is null.
                                objSB.Append("\"every_option\":" + L1000_EscapeJsonString(objRow["every_option"].ToString()) + ",");
                            }
                            else
                            {
                                objSB.Append("\"every_option\":0,");
                            }
                            // iLoop runs from 1 to 52, producing keys w1 to w52 that match the
                            // columns of the same names; wlast is handled separately after the
                            // loop.
                            for (int iLoop = 1; iLoop < 53; iLoop++)
                            {
                                if (!DBNull.Value.Equals(objRow["w" + iLoop.ToString()]))
                                {
                                    // ToLower turns the True/False text that a boolean's ToString
                                    // gives into the JSON literals true/false; a null week column
                                    // becomes 0.
                                    objSB.Append("\"w" + iLoop + "\":" + L1000_EscapeJsonString(objRow["w" + iLoop.ToString()].ToString().ToLower()) + ",");
                                }
                                else
                                {
                                    objSB.Append("\"w" + iLoop.ToString() + "\":0,");
                                }
                            }
                            if (!DBNull.Value.Equals(objRow["wlast"]))
                            {
                                // wlast follows w52 with the same lowercase and null-to-0 rules.
                                objSB.Append("\"wlast\":" + L1000_EscapeJsonString(objRow["wlast"].ToString().ToLower()) + ",");
                            }
                            else
                            {
                                objSB.Append("\"wlast\":0,");
                            }
                            if (!DBNull.Value.Equals(objRow["day_option"]))
                            {
                                objSB.Append("\"day_option\":" + L1000_EscapeJsonString(objRow["day_option"].ToString()) + ",");
                            }
                            else
                            {
                                objSB.Append("\"day_option\":0,");
                            }
                            // Weekday keys come out in array order, sunday first, with 0 for a
                            // null column.
                            for (int iLoop = 0; iLoop < szWeekday.Length; iLoop++)
                            {
                                if (!DBNull.Value.Equals(objRow[szWeekday[iLoop]]))
                                {
                                    objSB.Append("\"" + szWeekday[iLoop] + "\":" + L1000_EscapeJsonString(objRow[szWeekday[iLoop]].ToString().ToLower()) + ",");
                                }
                                else
                                {
                                    objSB.Append("\"" + szWeekday[iLoop] + "\":0,");
                                }
                            }
                            if (!DBNull.Value.Equals(objRow["year_option"]))
                            {
                                objSB.Append("\"year_option\":" + L1000_EscapeJsonString(objRow["year_option"].ToString()) + ",");
                            }
                            else
                            {
                                objSB.Append("\"year_option\":0,");
                            }
                            // Month keys follow the array order from january to december, again
                            // lowercased, with 0 for a null column.
                            for (int iLoop = 0; iLoop < szMonthName.Length; iLoop++)
                            {
                                if (!DBNull.Value.Equals(objRow[szMonthName[iLoop]]))
                                {
                                    objSB.Append("\"" + szMonthName[iLoop] + "\":" + L1000_EscapeJsonString(objRow[szMonthName[iLoop]].ToString().ToLower()) + ",");
                                }
                                else
                                {
                                    objSB.Append("\"" + szMonthName[iLoop] + "\":0,");
                                }
                            }
                            if (!DBNull.Value.Equals(objRow["holiday_option"]))
                            {
                                // This is the last key for type 1, so it has no trailing comma.
                                objSB.Append("\"holiday_option\":" + L1000_EscapeJsonString(objRow["holiday_option"].ToString()));
                            }
                            else
                            {
                                objSB.Append("\"holiday_option\":0");
                            }
                        }
                        // Type 2 carries only period, written as an escaped JSON string.
                        if (iCalType == 2)
                        {
                            if (!DBNull.Value.Equals(objRow["period"]))
                            {
                                objSB.Append("\"period\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["period"].ToString())) + "\"");
                            }
                            else
                            {
                                objSB.Append("\"period\":\"\"");
                            }
                        }
                        // The closing brace is added only when a row was found; with no row the
                        // method returns an empty string rather than an empty object.
                        objSB.Append("}");

                    }
                }
            }
        }
        catch (Exception ex)
        {
            // The exception is logged and not rethrown, so the caller receives whatever text was
            // built up to that point.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2370_GetCalendarDefinitionAsJson");
        }
        finally
        {
            // Only the DataSet reference is cleared; objSB is kept so the return statement below
            // can still read it.
            ds = null;
        }
        return objSB.ToString();
    }
    /// <summary>
    ///Function name: L2380_SaveCalendarDefinition
    ///Function usages: To create/Modify Calendar Definition
    /// </summary>
    /// <param name="IN_szXMLData"></param>
    /// <param name="OUT_iNewPCKey"></param>
    /// <param name="OUT_szModifiedTime"></param>
    /// <param name="OUT_szError"></param>
    /// <returns>bool</returns>
    public bool L2380_SaveCalendarDefinition(string IN_szXMLData, string IN_szUserName, out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2380_SaveCalendarDefinition");
        DBOperation objDBOp;
        StringBuilder strSB;
        System.Xml.XmlDocument myDoc;
        XmlNode objNode;
        // Parsed from the type node; the value 3 forces the update branch even when no pckey is
        // sent.
        int intCalType = 0;
        bool blnIsSaved = false;
        // Holds the key of the row written. It comes from OUTPUT INSERTED.pckey on insert, from
        // the XML on update, or from a lookup by type for type 3. It stays empty if the connection
        // step fails.
        string szPCKey;
        // Every appended fragment ends with this line break; it only affects the layout of the SQL
        // text, not its meaning.
        string NEW_LINE = "\r\n";
        //INITIALIZATIONS
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        szPCKey = string.Empty;
        // These arrays give the XML child node names and, in the UPDATE, the column names too; in
        // the INSERT they only supply node names, because that column list is written out by hand.
        string[] szWeekday = { "sunday", "monday", "tuesday", "wednesday", "thursday", "friday", "saturday" };
        string[] szMonthName = { "january", "february", "march", "april", "may", "june", "july", "august", "september", "october", "november", "december" };
        // Despite the variable name, the input is parsed as XML below: a root element named
        // calendar with one child element per field.
        string strJSONData = IN_szXMLData;

        try
        {
            // DB operation
            objDBOp = new DBOperation(out OUT_szError);
            if (String.IsNullOrEmpty(OUT_szError))
            {
                strSB = new StringBuilder();
                myDoc = new System.Xml.XmlDocument();
                // LoadXml throws XmlException on malformed input; the catch block copies its
                // message into OUT_szError, so the method returns false.
                myDoc.LoadXml(strJSONData);
                // A bare name only matches a root element called calendar; for any other root
                // objNode is null and the next line throws, which ends in the catch block.
                objNode = myDoc.SelectSingleNode("calendar");


                // The type node must hold integer text: '1' gives 1, while an empty node makes
                // Convert.ToInt32 throw FormatException.
                intCalType = Convert.ToInt32(objNode.SelectSingleNode("type").InnerText);

                // An empty pckey means a new calendar, except for type 3, which is always updated
                // in place. The pckey, description and type nodes must exist in every case, and
                // name for an insert, because their InnerText is read without a null check.
                if (String.IsNullOrEmpty(objNode.SelectSingleNode("pckey").InnerText) && intCalType != 3)//CHECK FOR INSERT
                {
                    // The column list names 84 columns, and the VALUES part below supplies exactly
                    // 84 entries in the same order; adding or moving a column means changing both
                    // lists in step.
                    strSB.Append(" INSERT INTO [AJS_CALENDAR]( [create_time], [modify_time], [name], [description], [type], [include_list]," + NEW_LINE);
                    strSB.Append(" [exclude_list], [every_option], [w1], [w2], [w3], [w4], [w5], [w6], [w7], [w8], [w9], [w10], [w11], [w12]," + NEW_LINE);
                    strSB.Append(" [w13], [w14], [w15], [w16], [w17], [w18], [w19], [w20], [w21], [w22], [w23], [w24], [w25], [w26], [w27]," + NEW_LINE);
                    strSB.Append(" [w28], [w29], [w30], [w31], [w32], [w33], [w34], [w35], [w36], [w37], [w38], [w39], [w40], [w41], [w42]," + NEW_LINE);
                    strSB.Append(" [w43], [w44], [w45], [w46], [w47], [w48], [w49], [w50], [w51], [w52], [wlast], [day_option], [sunday]," + NEW_LINE);
                    strSB.Append(" [monday], [tuesday], [wednesday], [thursday], [friday], [saturday], [year_option], [january], [feburary]," + NEW_LINE);
                    strSB.Append(" [march], [april], [may], [june], [july], [august], [september], [october], [november], [december], [holiday_option], [period]" + NEW_LINE);
                    // OUTPUT INSERTED.pckey makes the INSERT return the new key as its result,
                    // which C1030_GetValue reads back as a single value.
                    strSB.Append(")    OUTPUT INSERTED.pckey  VALUES ( " + NEW_LINE);
                    // create_time and modify_time both come from the database server's clock, not
                    // from the web server.
                    strSB.Append(" GETDATE(), GETDATE()," + NEW_LINE);
                    // An empty name is stored as SQL NULL rather than as an empty string;
                    // description follows the same rule.
                    if (String.IsNullOrEmpty(objNode.SelectSingleNode("name").InnerText))
                    {
                        strSB.Append("NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("name").InnerText) + "'," + NEW_LINE);
                    }
                    if (String.IsNullOrEmpty(objNode.SelectSingleNode("description").InnerText))
                    {
                        strSB.Append("NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("description").InnerText) + "'," + NEW_LINE);
                    }
                    // type is always written, quoted as text; it was already checked to be an
                    // integer above.
                    strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("type").InnerText) + "'," + NEW_LINE);
                    // The list nodes are optional: a node that is absent or empty is stored as
                    // NULL.
                    if (objNode.SelectSingleNode("include_list") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("include_list").InnerText))
                    {
                        strSB.Append("NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("include_list").InnerText) + "'," + NEW_LINE);
                    }
                    if (objNode.SelectSingleNode("exclude_list") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("exclude_list").InnerText))
                    {
                        strSB.Append("NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("exclude_list").InnerText) + "'," + NEW_LINE);
                    }
                    // For the option nodes an absent node stores 0, but a present, empty node
                    // stores an empty quoted string; this differs from the lists, where empty also
                    // means NULL.
                    if (objNode.SelectSingleNode("every_option") == null)
                    {
                        strSB.Append("0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("every_option").InnerText) + "'," + NEW_LINE);
                    }
                    // Writes one value per week column, w1 to w52, in column-list order; a missing
                    // node wN stores 0.
                    for (int iLoop = 1; iLoop < 53; iLoop++)
                    {
                        if (objNode.SelectSingleNode("w" + iLoop) == null)
                        {
                            strSB.Append("0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("w" + iLoop).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    if (objNode.SelectSingleNode("wlast") == null)
                    {
                        strSB.Append("0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("wlast").InnerText) + "'," + NEW_LINE);
                    }
                    if (objNode.SelectSingleNode("day_option") == null)
                    {
                        strSB.Append("0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("day_option").InnerText) + "'," + NEW_LINE);
                    }
                    // Weekday values are written in array order, Sunday first, matching the order
                    // of the columns after day_option.
                    for (int iLoop = 0; iLoop < szWeekday.Length; iLoop++)
                    {
                        if (objNode.SelectSingleNode(szWeekday[iLoop]) == null)
                        {
                            strSB.Append("0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode(szWeekday[iLoop]).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    if (objNode.SelectSingleNode("year_option") == null)
                    {
                        strSB.Append("0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("year_option").InnerText) + "'," + NEW_LINE);
                    }
                    // Month values are matched to columns by position, so the second value lands
                    // in the column spelled feburary in the list above, while the XML node is read
                    // as february.
                    for (int iLoop = 0; iLoop < szMonthName.Length; iLoop++)
                    {
                        if (objNode.SelectSingleNode(szMonthName[iLoop]) == null)
                        {
                            strSB.Append("0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode(szMonthName[iLoop]).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    //// holiday_option
                    if (objNode.SelectSingleNode("holiday_option") == null)
                    {
                        strSB.Append("0, " + NEW_LINE);
                    }
                    else
                    {
                        // holiday_option keeps its trailing comma because period always follows
                        // it.
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("holiday_option").InnerText) + "'," + NEW_LINE);
                    }
                    //// period
                    if (objNode.SelectSingleNode("period") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("period").InnerText))
                    {
                        // period is the last value, so neither branch adds a comma; an absent or
                        // empty node stores NULL.
                        strSB.Append("NULL " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" '" + L1000_EscapeSQLString(objNode.SelectSingleNode("period").InnerText) + "'" + NEW_LINE);
                    }
                    // Closes the VALUES list. The finished statement is then run as a scalar
                    // query, and the key it returns becomes szPCKey.
                    strSB.Append("\t) " + NEW_LINE);

                    //// DB operation
                    szPCKey = objDBOp.C1030_GetValue(strSB.ToString(), out OUT_szError).ToString();
                }
                else
                {
                    //CHECK FOR UPDATE
                    if (intCalType == 3)
                    {
                        // Type 3 ignores any pckey in the XML and finds the stored row by its
                        // type; the value C1030_GetValue returns becomes the key used in the
                        // UPDATE.
                        strSB.Append("SELECT pckey from AJS_CALENDAR WHERE type=" + intCalType);
                        szPCKey = objDBOp.C1030_GetValue(strSB.ToString(), out OUT_szError).ToString();
                    }
                    else
                    {
                        // Converting to int and back normalises the key, so ' 042' becomes '42'.
                        // Non-numeric text throws FormatException before any SQL is built.
                        szPCKey = Convert.ToInt32(objNode.SelectSingleNode("pckey").InnerText).ToString();
                    }
                    // Clears the type-3 SELECT out of the builder so that the UPDATE starts from
                    // an empty buffer.
                    strSB.Length = 0;
                    strSB.Append("UPDATE\t[AJS_CALENDAR]\tSET " + NEW_LINE);
                    // Only modify_time is refreshed. create_time and name are not in the SET list,
                    // so an update never renames a calendar.
                    strSB.Append("\t[modify_time] =  GETDATE()," + NEW_LINE);
                    // The same null rules apply as in the INSERT: empty text becomes NULL for
                    // description, the lists and period, and a missing option node becomes 0.
                    if (String.IsNullOrEmpty(objNode.SelectSingleNode("description").InnerText))
                    {
                        strSB.Append(" description=NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" description='" + L1000_EscapeSQLString(objNode.SelectSingleNode("description").InnerText) + "'," + NEW_LINE);
                    }
                    strSB.Append(" type='" + L1000_EscapeSQLString(objNode.SelectSingleNode("type").InnerText) + "'," + NEW_LINE);
                    if (objNode.SelectSingleNode("include_list") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("include_list").InnerText))
                    {
                        strSB.Append(" include_list=NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" include_list='" + L1000_EscapeSQLString(objNode.SelectSingleNode("include_list").InnerText) + "'," + NEW_LINE);
                    }
                    if (objNode.SelectSingleNode("exclude_list") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("exclude_list").InnerText))
                    {
                        strSB.Append(" exclude_list=NULL, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" exclude_list='" + L1000_EscapeSQLString(objNode.SelectSingleNode("exclude_list").InnerText) + "'," + NEW_LINE);
                    }
                    if (objNode.SelectSingleNode("every_option") == null)
                    {
                        strSB.Append(" every_option=0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" every_option='" + L1000_EscapeSQLString(objNode.SelectSingleNode("every_option").InnerText) + "'," + NEW_LINE);
                    }
                    // Builds the assignments w1= through w52=, each with a trailing comma because
                    // more columns follow.
                    for (int iLoop = 1; iLoop < 53; iLoop++)
                    {
                        if (objNode.SelectSingleNode("w" + iLoop) == null)
                        {
                            strSB.Append(" w" + iLoop + "=0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(" w" + iLoop + "='" + L1000_EscapeSQLString(objNode.SelectSingleNode("w" + iLoop).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    if (objNode.SelectSingleNode("wlast") == null)
                    {
                        strSB.Append(" wlast=0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" wlast='" + L1000_EscapeSQLString(objNode.SelectSingleNode("wlast").InnerText) + "'," + NEW_LINE);
                    }
                    if (objNode.SelectSingleNode("day_option") == null)
                    {
                        strSB.Append(" day_option=0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" day_option='" + L1000_EscapeSQLString(objNode.SelectSingleNode("day_option").InnerText) + "'," + NEW_LINE);
                    }
                    for (int iLoop = 0; iLoop < szWeekday.Length; iLoop++)
                    {
                        if (objNode.SelectSingleNode(szWeekday[iLoop]) == null)
                        {
                            // Weekday column names come straight from the array without a leading
                            // space; the previous fragment ended with a line break, so the SQL
                            // stays well formed.
                            strSB.Append(szWeekday[iLoop] + "=0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(szWeekday[iLoop] + "='" + L1000_EscapeSQLString(objNode.SelectSingleNode(szWeekday[iLoop]).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    if (objNode.SelectSingleNode("year_option") == null)
                    {
                        strSB.Append(" year_option=0, " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" year_option='" + L1000_EscapeSQLString(objNode.SelectSingleNode("year_option").InnerText) + "'," + NEW_LINE);
                    }
                    for (int iLoop = 0; iLoop < szMonthName.Length; iLoop++)
                    {
                        if (objNode.SelectSingleNode(szMonthName[iLoop]) == null)
                        {
                            // Unlike the INSERT, this loop uses the array value as the column
                            // name, so february is mapped to the column spelling feburary here;
                            // every other month passes through unchanged.
                            strSB.Append(szMonthName[iLoop].Replace("february", "feburary") + "=0, " + NEW_LINE);
                        }
                        else
                        {
                            strSB.Append(szMonthName[iLoop].Replace("february", "feburary") + "='" + L1000_EscapeSQLString(objNode.SelectSingleNode(szMonthName[iLoop]).InnerText) + "'," + NEW_LINE);
                        }
                    }
                    //// holiday_option
                    if (objNode.SelectSingleNode("holiday_option") == null)
                    {
                        strSB.Append(" holiday_option=0, " + NEW_LINE);
                    }
                    else
                    {
                        // The trailing comma is needed because period is always the last
                        // assignment.
                        strSB.Append(" holiday_option='" + L1000_EscapeSQLString(objNode.SelectSingleNode("holiday_option").InnerText) + "'," + NEW_LINE);
                    }
                    //// period
                    if (objNode.SelectSingleNode("period") == null || String.IsNullOrEmpty(objNode.SelectSingleNode("period").InnerText))
                    {
                        strSB.Append(" period=NULL " + NEW_LINE);
                    }
                    else
                    {
                        strSB.Append(" period='" + L1000_EscapeSQLString(objNode.SelectSingleNode("period").InnerText) + "'" + NEW_LINE);
                    }
                    // szPCKey is either the normalised integer text from the XML or the result of
                    // the type-3 lookup.
                    strSB.Append(" WHERE [pckey] = " + szPCKey + NEW_LINE);

                    // Runs the UPDATE; a failure is reported only through OUT_szError.
                    objDBOp.C1020_UpdateData(strSB.ToString(), out OUT_szError);
                }
                // Reuses the builder to read back the server-set modify_time of the row just
                // written, on both the insert and the update path.
                strSB.Length = 0;
                strSB.Append(" SELECT  [modify_time] " + NEW_LINE);
                strSB.Append(" FROM    [AJS_CALENDAR] " + NEW_LINE);
                strSB.Append(" WHERE   [pckey] = " + szPCKey + " " + NEW_LINE);
                // The scalar is turned into text with ToString before formatting; an empty result
                // skips L1140_FormatDate and leaves OUT_szModifiedTime empty.
                OUT_szModifiedTime = objDBOp.C1030_GetValue(strSB.ToString(), out OUT_szError).ToString();
                if (!String.IsNullOrEmpty(OUT_szModifiedTime))
                {
                    OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2380_SaveCalendarDefinition");
            // The exception text becomes OUT_szError, so any parsing or conversion failure also
            // makes the method return false.
            OUT_szError = ex.Message;
        }
        finally
        {
            objNode = null;
            myDoc = null;
            strSB = null;
            objDBOp = null;
        }
        // Placed after the try block so that the out parameter is assigned on every path; an empty
        // or non-numeric szPCKey yields 0.
        int.TryParse(szPCKey, out OUT_iNewPCKey);
        // Success depends only on OUT_szError being empty; that value comes from the last database
        // call or from the caught exception.
        if (String.IsNullOrEmpty(OUT_szError))
        {
            blnIsSaved = true;
        }
        return blnIsSaved;
    }
    /// <summary>
    ///Function name: L2390_GetDependencyCalendar
    ///Function usages: To fetch Calendar dependency if the calendar is included in another calendar as Included calendar or Excluded calendar
    /// </summary>
    /// <param name="IN_szCalendarName"></param>
    /// <param name="OUT_szError"></param>
    /// <returns>DataSet</returns>
    public DataSet L2390_GetDependencyCalendar(string IN_szCalendarName, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2390_GetDependencyCalendar");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szCalendarName", IN_szCalendarName);

        DataSet objDataSet = null;
        DBOperation objDBOp;
        StringBuilder objSB;
        string NEW_LINE = "\r\n";
        OUT_szError = string.Empty;
        try
        {
            // A null or empty name skips the query entirely and returns null with no error.
            if (!String.IsNullOrEmpty(IN_szCalendarName))
            {
                // The name is trimmed before it is escaped, so stray spaces do not become part of
                // the search pattern.
                IN_szCalendarName = IN_szCalendarName.Trim();
                string szEscapedName = L1000_EscapeSQLString(IN_szCalendarName);
                objDBOp = new DBOperation(out OUT_szError);
                if (String.IsNullOrEmpty(OUT_szError))
                {
                    objSB = new StringBuilder();
                    // Echoes the searched name back as the column CALENDAR_NAME on every row; the
                    // delete check compares each row's lists against it without needing the name
                    // passed separately.
                    objSB.Append(" SELECT  '" + szEscapedName + "' AS 'CALENDAR_NAME', " + NEW_LINE);
                    objSB.Append("         [pckey], [name], [include_list], [exclude_list] " + NEW_LINE);
                    objSB.Append(" FROM\tAJS_CALENDAR " + NEW_LINE);
                    // The % wildcard on both sides matches the name anywhere in the list text, so
                    // searching for Q1 also returns a calendar whose include list holds Q10.
                    objSB.Append(" WHERE\tinclude_list LIKE '%" + szEscapedName + "%' " + NEW_LINE);
                    objSB.Append("         OR " + NEW_LINE);
                    // The matching rows come back in a DataSet from C1010_GetData, holding the
                    // pckey, name and both lists of each calendar found.
                    objSB.Append("         exclude_list LIKE '%" + szEscapedName + "%' " + NEW_LINE);

                    // DB operation
                    objDataSet = objDBOp.C1010_GetData(objSB.ToString(), out OUT_szError);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2390_GetDependencyCalendar");
            // On an exception the returned DataSet is null and the message goes to OUT_szError.
            OUT_szError = ex.Message;
        }
        finally
        {
            objDBOp = null;
            objSB = null;
        }
        return objDataSet;
    }
    /// <summary>
    ///Function name: L2400_DeleteCalendarDefinition
    ///Function usages: To delete the Calendar
    /// </summary>
    /// <param name="IN_iPCKey"></param>
    /// <param name="OUT_szError"></param>
    /// <returns>bool</returns>
    public bool L2400_DeleteCalendarDefinition(int IN_iPCKey, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2400_DeleteCalendarDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());

        DBOperation objDBOp;
        StringBuilder objSB;
        DataSet objDataSet;
        bool blnIsDeleted = false;
        string NEW_LINE = "\r\n";
        OUT_szError = string.Empty;
        string szCalendarName = string.Empty;
        string szUpperCaseCalendarName = string.Empty;
        string szCalendarDependency = string.Empty;
        string szCalendarList = string.Empty;
        try
        {
            // A key of 0 or below returns false with an empty OUT_szError, without touching the
            // database.
            if (IN_iPCKey > 0)
            {
                objDBOp = new DBOperation(out OUT_szError);
                if (String.IsNullOrEmpty(OUT_szError))
                {
                    objSB = new StringBuilder();
                    //Fetch Calendar name
                    objSB.Append(" SELECT [NAME] " + NEW_LINE);
                    objSB.Append("\tFROM  [AJS_CALENDAR] " + NEW_LINE);
                    // The key is an int, so it is written straight into the statement.
                    objSB.Append("\tWHERE [PCKEY]\t= " + IN_iPCKey + NEW_LINE);
                    objDataSet = objDBOp.C1010_GetData(objSB.ToString(), out OUT_szError);
                    // A missing row stops here with a message meant for the user; this early
                    // return skips everything below.
                    if (objDataSet == null || objDataSet.Tables.Count == 0 || objDataSet.Tables[0].Rows.Count == 0)
                    {
                        OUT_szError = "The selected Calendar is either deleted or not available in database.";
                        return blnIsDeleted;
                    }
                    else
                    {
                        // Runs the same SELECT again as a scalar query to get the name as text;
                        // the DataSet above only proved that the row exists.
                        szCalendarName = objDBOp.C1030_GetValue(objSB.ToString(), out OUT_szError).ToString();
                        objSB.Length = 0;
                       
                        // Fetches every calendar whose include or exclude list contains the name
                        // as a substring; this call overwrites both objDataSet and OUT_szError.
                        objDataSet = L2390_GetDependencyCalendar(szCalendarName, out OUT_szError);
                        // If the lookup failed, nothing is deleted and its error is returned.
                        if (String.IsNullOrEmpty(OUT_szError))
                        {
                            if (objDataSet != null && objDataSet.Tables.Count > 0 && objDataSet.Tables[0].Rows.Count > 0)
                            {
                                // check for dependency
                                szUpperCaseCalendarName = szCalendarName.ToUpper();
                                foreach (DataRow objRow in objDataSet.Tables[0].Rows)
                                {
                                    // The referencing calendar's name is HTML-encoded because the
                                    // message built here is HTML with <br /> separators.
                                    szCalendarList = HttpUtility.HtmlEncode(objRow["name"].ToString());
                                    if (!string.IsNullOrEmpty(objRow["include_list"].ToString()))
                                    {
                                        // IndexOf(string) compares case-sensitively, so a row
                                        // returned by the LIKE query only counts when its list
                                        // contains the name in the same case; it is still a
                                        // substring test.
                                        if (objRow["include_list"].ToString().IndexOf(objRow["CALENDAR_NAME"].ToString()) > -1)
                                        {
                                            // A calendar that names this one in both lists
                                            // produces two entries, one marked Include and one
                                            // marked Exclude.
                                            szCalendarDependency = szCalendarDependency + szCalendarList + "(Calendar: Include)<br />";
                                        }
                                    }
                                    if (!string.IsNullOrEmpty(objRow["exclude_list"].ToString()))
                                    {
                                        if (objRow["exclude_list"].ToString().IndexOf(objRow["CALENDAR_NAME"].ToString()) > -1)
                                        {
                                            szCalendarDependency = szCalendarDependency + szCalendarList + "(Calendar: Exclude)<br />";
                                        }
                                    }
                                }
                            }
                            if (!string.IsNullOrEmpty(szCalendarDependency))
                            {
                                // Example: deleting Base while Q1 includes it yields "Unable to
                                // DELETE object 'Base' because it is used in following objects:<br
                                // />Q1(Calendar: Include)<br />".
                                szCalendarDependency = "Unable to DELETE object '" + HttpUtility.HtmlEncode(szCalendarName) + "' because it is used in following objects:<br />" + szCalendarDependency;
                            }
                            // The DELETE runs only when the dependency text is empty; otherwise
                            // that text becomes OUT_szError and the result stays false.
                            if (string.IsNullOrEmpty(szCalendarDependency))
                            {
                                objSB = new StringBuilder();
                                objSB.Append(" DELETE  FROM    [AJS_CALENDAR] " + NEW_LINE);
                                objSB.Append(" WHERE   [PCKEY] = '" + IN_iPCKey + "' " + NEW_LINE);
                                //execute
                                objDBOp.C1020_UpdateData(objSB.ToString(), out OUT_szError);
                                // Success is set only when the DELETE reported no error.
                                if (String.IsNullOrEmpty(OUT_szError))
                                {
                                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully deleted from AJS_CALENDAR");
                                    blnIsDeleted = true;
                                }
                            }
                            else
                            {
                                OUT_szError = szCalendarDependency.ToString();
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2400_DeleteCalendarDefinition");
            // Any exception, including one from the scalar name lookup, returns false with its
            // message.
            OUT_szError = ex.Message;
        }

        return blnIsDeleted;
    }

    /// <summary>
    ///Function name: L2410_CopyCalendarDefinition
    ///Function usages: To copy the Calendar
    /// </summary>
    /// <param name="IN_iPCKey"></param>
    /// <param name="IN_szNewCalendarName"></param>
    /// <param name="OUT_szModifiedTime"></param>
    /// <param name="OUT_szError"></param>
    public bool L2410_CopyCalendarDefinition(int IN_iPCKey, string IN_szNewCalendarName, out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
         objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2410_CopyCalendarDefinition");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szNewCalendarName", IN_szNewCalendarName);

        DBOperation objDBOp;
        StringBuilder objSB;
        bool blnIsCopied = false;
        int iNewPCKey,iCount;
        string NEW_LINE = "\r\n";
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        // -1 means no copy was made; it is replaced only after the INSERT returns a key.
        OUT_iNewPCKey = -1;
        try
        {
            // A key of 0 or below, or an empty new name, skips everything and returns false with
            // an empty OUT_szError.
            if (IN_iPCKey > 0 && !string.IsNullOrEmpty(IN_szNewCalendarName))
            {
                objDBOp = new DBOperation(out OUT_szError);
                if (String.IsNullOrEmpty(OUT_szError))
                {
                    objSB = new StringBuilder();
                    //CHECK FOR DUPLICATE CALENDAR NAME
                    objSB.Append(" SELECT  Count(1) " + NEW_LINE);
                    objSB.Append(" FROM    [AJS_CALENDAR] " + NEW_LINE);
                    // The new name is escaped for the SQL literal; only an exact match on name
                    // counts as a duplicate.
                    objSB.Append(" WHERE   [name] = '" + L1000_EscapeSQLString(IN_szNewCalendarName) + "' " + NEW_LINE);
                    // The count comes back as a scalar and is parsed from its text; any existing
                    // row with this name blocks the copy.
                    iCount = Convert.ToInt32(objDBOp.C1030_GetValue(objSB.ToString(), out OUT_szError).ToString());
                    objSB.Length = 0;
                    // When the name is taken, the method returns false with OUT_szError empty, so
                    // false with no message means the name already exists.
                    if (iCount <= 0)
                    {
                        // INSERT ... SELECT copies every field of the source row in one statement,
                        // replacing only name, create_time and modify_time; the two column lists
                        // must stay in the same order.
                        objSB.Append(" INSERT INTO [AJS_CALENDAR]" + NEW_LINE);
                        objSB.Append("     ([create_time], [modify_time], [name], [description], [type], [include_list], [exclude_list], [every_option]," + NEW_LINE);
                        objSB.Append("     [w1], [w2], [w3], [w4], [w5], [w6], [w7], [w8], [w9], [w10], [w11], [w12], [w13], [w14], [w15], [w16], [w17]," + NEW_LINE);
                        objSB.Append("     [w18], [w19], [w20], [w21], [w22], [w23], [w24], [w25], [w26], [w27], [w28], [w29], [w30], [w31], [w32], [w33]," + NEW_LINE);
                        objSB.Append("     [w34], [w35], [w36], [w37], [w38], [w39], [w40], [w41], [w42], [w43], [w44], [w45], [w46], [w47], [w48], [w49]," + NEW_LINE);
                        objSB.Append("     [w50], [w51], [w52], [wlast], [day_option], [sunday], [monday], [tuesday], [wednesday], [thursday], [friday]," + NEW_LINE);
                        objSB.Append("     [saturday], [year_option], [january], [feburary], [march], [april], [may], [june], [july], [august], [september]," + NEW_LINE);
                        // OUTPUT INSERTED.pckey returns the key of the new copy as the scalar
                        // result.
                        objSB.Append("     [october], [november], [december], [holiday_option], [period])OUTPUT INSERTED.pckey" + NEW_LINE);
                        objSB.Append(" SELECT" + NEW_LINE);
                        objSB.Append("     GETDATE(), GETDATE(), '" + L1000_EscapeSQLString(IN_szNewCalendarName) + "', [description], [type], [include_list], [exclude_list], [every_option]," + NEW_LINE);
                        objSB.Append("     [w1], [w2], [w3], [w4], [w5], [w6], [w7], [w8], [w9], [w10], [w11], [w12], [w13], [w14], [w15], [w16], [w17]," + NEW_LINE);
                        objSB.Append("     [w18], [w19], [w20], [w21], [w22], [w23], [w24], [w25], [w26], [w27], [w28], [w29], [w30], [w31], [w32], [w33]," + NEW_LINE);
                        objSB.Append("     [w34], [w35], [w36], [w37], [w38], [w39], [w40], [w41], [w42], [w43], [w44], [w45], [w46], [w47], [w48], [w49]," + NEW_LINE);
                        objSB.Append("     [w50], [w51], [w52], [wlast], [day_option], [sunday], [monday], [tuesday], [wednesday], [thursday], [friday]," + NEW_LINE);
                        objSB.Append("     [saturday], [year_option], [january], [feburary], [march], [april], [may], [june], [july], [august], [september]," + NEW_LINE);
                        objSB.Append("     [october], [november], [december], [holiday_option], [period]" + NEW_LINE);
                        objSB.Append(" FROM\tAJS_CALENDAR" + NEW_LINE);
                        // The source key is an int and goes straight into the WHERE clause; the
                        // copy is made from that row alone.
                        objSB.Append(" WHERE       [pckey] = " + IN_iPCKey);
                        // Convert.ToInt32 is applied to the scalar object directly here, not to
                        // its string form as in the duplicate check.
                        iNewPCKey = Convert.ToInt32(objDBOp.C1030_GetValue(objSB.ToString(), out OUT_szError));
                        objSB.Length = 0;
                        OUT_iNewPCKey = iNewPCKey;
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully copied the Calendar definition");


                        // Reads back the server-set modify_time of the new row so that it can be
                        // returned together with the new key.
                        objSB.Append(" SELECT  [modify_time] " + NEW_LINE);
                        objSB.Append(" FROM    [AJS_CALENDAR] " + NEW_LINE);
                        objSB.Append(" WHERE   [pckey] = " + iNewPCKey + " " + NEW_LINE);
                        OUT_szModifiedTime = objDBOp.C1030_GetValue(objSB.ToString(), out OUT_szError).ToString();
                        if (!String.IsNullOrEmpty(OUT_szModifiedTime))
                        {
                            OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                        }
                        // Reached only when the duplicate check passed and no exception occurred
                        // in the insert or the read-back.
                        blnIsCopied = true;
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2410_CopyCalendarDefinition");
            // The message is returned and blnIsCopied stays false; OUT_iNewPCKey keeps -1 unless
            // the exception happened after the insert returned its key.
            OUT_szError = ex.Message;
        }
        finally
        {
            objSB = null;
            objDBOp = null;
        }
        return blnIsCopied;
    }
}
