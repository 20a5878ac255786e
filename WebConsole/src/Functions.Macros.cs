/*
 * Reads and writes rows of the AJS_MACRO table and turns them into JSON text for the web console.
 * L2140_GetMacroList and L2160_GetMacro build T-SQL strings and return the DataSet from
 * DBOperation.C1010_GetData. L2150_GetMacroListAsJSON and L2170_GetMacroDefinitionAsJson call
 * those two and build JSON by hand with string appends, passing text through
 * L1000_EscapeJsonString. L2190_SaveMacroDefinition parses a MACRO XML document, inserts or
 * updates one row, then reads back its modify_time. L2300_GetDependencyMacro finds job template
 * and alert rows whose text columns contain a macro name, and every method logs caught exceptions
 * through objLog instead of rethrowing them.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Data;
using System.Xml;

public partial class Functions
{
    #region MACRO
    /// <summary>
    /// Runs one batch with two SELECT statements, so the DataSet holds Tables[0] with macro rows
    /// and Tables[1] with every job template name. A category of -1 or lower returns all macros,
    /// while 2 appends "AND M.[category] = 2". If DBOperation or the query throws, the exception is
    /// logged and null is returned.
    /// </summary>
    public DataSet L2140_GetMacroList(int IN_iMacroCategory)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2140_GetMacroList");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iMacroCategory", IN_iMacroCategory.ToString());
        StringBuilder objSQL = null;
        DBOperation objDBOp = null;
        DataSet objData = null;
        // NL ends each SQL fragment so the logged statement reads one clause per line.
        string NL = "\r\n";
        string szSQLErrorMessage = string.Empty;

        try
        {
            objSQL = new StringBuilder();
            objDBOp = new DBOperation(out szSQLErrorMessage);

            objSQL.Append(" SELECT      M.[category], M.[pckey], M.[macro], M.[modify_time], M.[ownername], M.[description] " + NL);
            objSQL.Append(" FROM        [AJS_MACRO] M " + NL);
            // The always-true condition lets the optional category clause start with AND whether
            // or not it is appended.
            objSQL.Append(" WHERE       1 = 1 " + NL); 
            if (IN_iMacroCategory > -1)
            {
                objSQL.Append(" AND       M.[category] = " + IN_iMacroCategory + NL);
            }
            // No NL follows this ORDER BY, but the next fragment starts with a space, so the
            // second SELECT still starts a separate statement in the same batch.
            objSQL.Append(" ORDER BY    M.[category] ASC, M.[macro] ASC ");
            objSQL.Append(" SELECT      A.[name] " + NL);
            objSQL.Append(" FROM        [AJS_JOB_TEMPLATE] A " + NL);
            objSQL.Append(" ORDER BY    A.[name] ASC ");
                                   
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            // The error text written to szSQLErrorMessage stays local, so callers can only tell a
            // failure from a null or empty DataSet.
            objData = objDBOp.C1010_GetData(objSQL.ToString(), out szSQLErrorMessage);
            // These nested checks only guard the debug log of the row count, and the DataSet is
            // returned whatever they find.
            if (objData != null)
            {
                if (objData.Tables.Count > 0)
                {
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objData", objData.Tables[0].Rows.Count.ToString());  
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2140_GetMacroList");
        }
        finally
        {
            objSQL = null;
            objDBOp = null;
        }
         return objData;
    }



        /// <summary>
        /// Produces a JSON object with open_state, has_macros, a macro array holding one group per
        /// entry of MARCO_CATEGORY, and a jobs array when job template names exist. A row is placed
        /// by matching its numeric category to the array index, so category 1 lands under "Email".
        /// Rows with a category outside 0 to 6 are not emitted. If the DataSet is null or has no
        /// tables, the result is an empty string.
        /// </summary>
        public string L2150_GetMacroListAsJSON(int IN_iMacroCategory)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2150_GetMacroListAsJSON");
        StringBuilder sbMacroData = null;
        StringBuilder sbCategory;
        DataSet objData;
        int i;
        // The position of each label is the category number used by the Select filter below, so
        // reordering this array moves macros into other groups.
        string[] MARCO_CATEGORY =  new string[] {"Pager", "Email", "Alert", "User", "Queue", "Job Sequence", "Global String"};
        try
        {
            sbMacroData = new StringBuilder();
            // With a category filter, the other six groups are still written, each with an empty
            // items array and has_macros false.
            objData = L2140_GetMacroList(IN_iMacroCategory);               
            if (objData != null)
            {
                if (objData.Tables.Count > 0) 
                {
                    sbCategory = new StringBuilder();

                    sbMacroData.Append("{");
                    sbMacroData.Append("\"open_state\":false,");
                    // The top-level has_macros is true when any macro row came back, across all
                    // categories.
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        sbMacroData.Append("\"has_macros\":true,");
                    }
                    else
                    {
                        sbMacroData.Append("\"has_macros\":false,");
                    }
                    sbMacroData.Append("\"macro\":[");

                    for (i = 0; i < MARCO_CATEGORY.Length; i++)
                    {
                        if (i > 0)
                        {
                            sbMacroData.Append(",");
                        }
                        
                        // The per-group has_macros value is unknown until the rows are selected,
                        // so a placeholder is written and replaced once the group is complete. For
                        // index 0 this opens {"category":"0","name":"Pager",... with the items
                        // array still open.
                        sbMacroData.Append(string.Format("{{\"category\":\"{0}\",\"name\":\"{1}\",\"has_macros\":###HAS_CATEGORY###,\"open_state\":false,\"items\":[", i, MARCO_CATEGORY[i].ToString()));
                        // The builder is reused for each category, so it is cleared here and its
                        // length also drives comma placement between items.
                        sbCategory.Length = 0;
                        // DataTable.Select takes a filter expression on the category column and
                        // returns only the rows of this group.
                        DataRow[] rows = objData.Tables[0].Select("category = " + i);
                        foreach (DataRow row in rows)
                        {
                            if (sbCategory.Length > 0)
                            {
                                sbCategory.Append(",");
                            }
                            sbCategory.Append("{");
                            // A null pckey is left out of the item, while each other field falls
                            // back to an empty string, so every item still has name, date, owner
                            // and description.
                            if (!DBNull.Value.Equals(row["pckey"]))
                            {
                                sbCategory.Append("\"pckey\":\"" + row["pckey"].ToString() + "\",");
                            }
                            if (!DBNull.Value.Equals(row["macro"]))
                            {
                                sbCategory.Append("\"name\":\"" + L1000_EscapeJsonString(row["macro"].ToString()) + "\",");
                            }
                            else
                            {
                                sbCategory.Append("\"name\":\"\",");
                            }
                            if (!DBNull.Value.Equals(row["modify_time"]))
                            {
                                // modify_time goes through L1140_FormatDate as a string, so the
                                // client receives the formatted text and not the raw database
                                // value.
                                sbCategory.Append("\"date\":\"" + L1140_FormatDate(row["modify_time"].ToString()) + "\",");
                            }
                            else
                            {
                                sbCategory.Append("\"date\":\"\",");
                            }
                            if (!DBNull.Value.Equals(row["ownername"]))
                            {
                                sbCategory.Append("\"owner\":\"" + L1000_EscapeJsonString(row["ownername"].ToString())  + "\",");
                            }
                            else
                            {
                                sbCategory.Append("\"owner\":\"\",");
                            }
                            if (!DBNull.Value.Equals(row["description"]))
                            {
                                // Description is passed through L1000_ReplaceDoubleQuote and then
                                // L1000_EscapeJsonString, the same order L2170 uses for definition
                                // and description.
                                sbCategory.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(row["description"].ToString())) + "\"");
                            }
                            else
                            {
                                sbCategory.Append("\"description\":\"\"");
                            }
                            
                            // Description is the last field, so it has no trailing comma and the
                            // item object closes as valid JSON.
                            sbCategory.Append("}");
                        }
                        // Closes both the items array and the category object that the format
                        // string opened.
                        sbCategory.Append("]}");
                        sbMacroData.Append(sbCategory.ToString());
                        // Each group's placeholder is replaced before the next group is appended,
                        // so only one placeholder is ever present when Replace runs over the whole
                        // builder.
                        sbMacroData.Replace("###HAS_CATEGORY###", (rows.Length > 0 ? "true" : "false"));
                    }
                    sbMacroData.Append("]");
                    
                    // Tables[1] is the job template name result from the second statement of the
                    // L2140 batch.
                    if (objData.Tables[1].Rows.Count > 0)
                    {
                        // When there are no job template names the object is closed without a jobs
                        // key, so clients must treat jobs as optional.
                        sbMacroData.Append(",");
                        sbMacroData.Append("\"jobs\":[");
                        int index = 0;
                        foreach (DataRow item in objData.Tables[1].Rows)
                        {
                            // Null names are not written into the jobs array.
                            if (!DBNull.Value.Equals(item["name"]))
                            {
                                if (index > 0)
                                {
                                    sbMacroData.Append(",");
                                }
                                sbMacroData.Append("\"" + L1000_EscapeJsonString(item["name"].ToString()) + "\"");
                            }
                            index++;
                        }
                        sbMacroData.Append("]}");
                    }
                    else
                    {
                       sbMacroData.Append("}");
                    }
                }
            }
        
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2150_GetMacroListAsJSON");
        }
        
       // On an exception the partly built text is returned as it stands, after the error is
       // logged.
       return sbMacroData.ToString();
    }

    /// <summary>
    /// Fetches the single AJS_MACRO row with the given pckey, including the definition, js_option
    /// and fromnode columns that the list query leaves out. Because the key is an int, only digits
    /// are concatenated into the WHERE clause. No match gives a DataSet whose first table has zero
    /// rows, and a failure returns null after logging.
    /// </summary>
    public DataSet L2160_GetMacro(int IN_iPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2160_GetMacro");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_iPCKey", IN_iPCKey.ToString());
        StringBuilder objSQL = null;
        DBOperation objDBOp = null;
        DataSet objData = null;
        string NL = "\r\n";
        string szSQLErrorMessage = string.Empty;

        try
        {
            objSQL = new StringBuilder();
            objDBOp = new DBOperation(out szSQLErrorMessage);

            objSQL.Append(" SELECT  M.[pckey], " + NL);
            objSQL.Append(" 	    M.[create_time], M.[modify_time], M.[macro], M.[definition], M.[category], " + NL);
            objSQL.Append(" 	    M.[js_option], M.[ownername], M.[fromnode], M.[description] " + NL);
            objSQL.Append(" FROM    [AJS_MACRO] M " + NL);
            objSQL.Append(" WHERE   M.[pckey] = " + IN_iPCKey + " ");

            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            objData = objDBOp.C1010_GetData(objSQL.ToString(), out szSQLErrorMessage);
            if (objData != null)
            {
                if (objData.Tables.Count > 0)
                {
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objData", objData.Tables[0].Rows.Count.ToString());  
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2160_GetMacro");
        }
        finally
        {
            objSQL = null;
            objDBOp = null;
        }
        return objData;
    }

/// <summary>
/// Serializes the first row returned by L2160_GetMacro into a flat JSON object and returns an empty
/// string when there is no row. Null columns get defaults: category becomes the bare number -1,
/// js_option becomes the string "0", and other text fields become empty strings. Category is
/// written without quotes, so a row with category 1 yields "category":1, while pckey and js_option
/// are quoted strings.
/// </summary>
public string L2170_GetMacroDefinitionAsJson(int iMacroPCKey)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2170_GetMacroDefinitionAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "iMacroPCKey", iMacroPCKey.ToString());
        StringBuilder sbMacroData = null;
        DataSet objData;
        
        try
        {
            sbMacroData = new StringBuilder();
            objData = L2160_GetMacro(iMacroPCKey);
            if (objData != null)
            {
                if (objData.Tables.Count > 0) 
                {
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        DataRow row = objData.Tables[0].Rows[0];
                        sbMacroData.Append("{");
                        // Like the list view, a null pckey is omitted instead of written as an
                        // empty string.
                        if (!DBNull.Value.Equals(row["pckey"]))
                        {
                            sbMacroData.Append("\"pckey\":\"" + row["pckey"].ToString() + "\",");
                        }
                        if (!DBNull.Value.Equals(row["definition"]))
                        {
                            sbMacroData.Append("\"definition\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(row["definition"].ToString())) + "\",");
                        }
                        else
                        {
                            sbMacroData.Append("\"definition\":\"\",");
                        }
                        if (!DBNull.Value.Equals(row["category"]))
                        {
                            // The category value is not wrapped in quotes, so it reaches the
                            // client as a JSON number.
                            sbMacroData.Append("\"category\":" + L1000_EscapeJsonString(row["category"].ToString()) + ",");
                        }
                        else
                        {
                            sbMacroData.Append("\"category\":-1,");
                        }
                        if (!DBNull.Value.Equals(row["js_option"]))
                        {
                            sbMacroData.Append("\"js_option\":\"" + L1000_EscapeJsonString(row["js_option"].ToString()) + "\",");
                        } else
                        {
                            sbMacroData.Append("\"js_option\":\"0\",");
                        }
                        if (!DBNull.Value.Equals(row["description"]))
                        {
                            sbMacroData.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(row["description"].ToString())) + "\",");
                        }
                        else
                        {
                            sbMacroData.Append("\"description\":\"\",");
                        }
                        if (!DBNull.Value.Equals(row["ownername"]))
                        {
                            sbMacroData.Append("\"ownername\":\"" + L1000_EscapeJsonString(row["ownername"].ToString()) + "\",");
                        }
                        else
                        {
                            sbMacroData.Append("\"ownername\":\"\",");
                        }
                        if (!DBNull.Value.Equals(row["fromnode"]))
                        {
                            // fromnode is the last field, so no comma follows it and the object
                            // closes as valid JSON.
                            sbMacroData.Append("\"fromnode\":\"" + L1000_EscapeJsonString(row["fromnode"].ToString()) + "\"");
                        }
                        else
                        {
                            sbMacroData.Append("\"fromnode\":\"\"");
                        }
                        sbMacroData.Append("}");
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2170_GetMacroDefinitionAsJson");
        }
        finally
        {
            objData = null;
        }
        return sbMacroData.ToString();
    }

    /// <summary>
    /// Expects XML whose root element is MACRO with children pckey, name, definition, category,
    /// js_option, description, ownername and fromnode. An empty pckey inserts a new row and takes
    /// its key from OUTPUT INSERTED.pckey, while a non-empty pckey updates that row and leaves name
    /// unchanged. Afterwards modify_time is read back and formatted. The method returns true when
    /// OUT_szError is empty at the end, and OUT_iNewPCKey is 0 when no key could be parsed.
    /// </summary>
    public bool L2190_SaveMacroDefinition(string IN_szXMLData, string IN_szUserName, out int OUT_iNewPCKey,
        out string OUT_szModifiedTime, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2100_SaveMacroDefinition");
        DBOperation objDBOp = null;
        StringBuilder objSQl = null;
        XmlDocument objXmlDoc;
        XmlNode objXmlNode;
        bool bSaveDataResult = false;
        string szNewKey;
        string NL = "\r\n";


        // The string out parameters get values before the try block so they are set on every path,
        // and OUT_iNewPCKey is set after the finally block.
        OUT_szError = string.Empty;
        OUT_szModifiedTime = string.Empty;
        szNewKey = string.Empty;
        string szData = IN_szXMLData;

        try
        {
            // The DBOperation constructor reports failure through OUT_szError, and a non-empty
            // message skips all SQL so the method returns false.
            objDBOp = new DBOperation(out OUT_szError);
            if (string.IsNullOrEmpty(OUT_szError))
            {
                objSQl = new StringBuilder();

                objXmlDoc = new XmlDocument();
                // With a null XmlResolver, LoadXml does not fetch external DTDs or entities
                // referenced by the input.
                objXmlDoc.XmlResolver = null;
                objXmlDoc.LoadXml(szData);
                // If the MACRO element or any child element read below is missing,
                // SelectSingleNode returns null and the InnerText access throws, so the catch sets
                // OUT_szError and the save reports false.
                objXmlNode = objXmlDoc.SelectSingleNode("MACRO");
                // An empty pckey element selects the insert branch; any other text selects the
                // update branch.
                if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("pckey").InnerText))
                {
                    objSQl.Append(" INSERT INTO [AJS_MACRO](" + NL);
                    objSQl.Append("             [create_time], [modify_time], [macro], [definition], [category], [js_option], [description], [ownername], [fromnode]" + NL);
                    // OUTPUT INSERTED.pckey makes the INSERT return the generated key as a single
                    // value, which C1030_GetValue reads.
                    objSQl.Append(")    OUTPUT INSERTED.pckey  VALUES ( " + NL);
                    // create_time and modify_time are both set from the database server clock, not
                    // from the web server.
                    objSQl.Append(" GETDATE(), GETDATE()," + NL);

                    // Empty optional elements are stored as NULL instead of an empty string.
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("name").InnerText))
                    {
                        objSQl.Append("NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("name").InnerText) + "'," + NL);
                    }
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("definition").InnerText))
                    {
                        objSQl.Append("NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("definition").InnerText) + "'," + NL);
                    }
                    // category and js_option are never turned into NULL; an empty element is
                    // stored as the quoted empty string.
                    objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("category").InnerText) + "'," + NL);
                    objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("js_option").InnerText) + "'," + NL);
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("description").InnerText))
                    {
                        objSQl.Append("NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("description").InnerText) + "'," + NL);
                    }
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("ownername").InnerText))
                    {
                        objSQl.Append("NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("ownername").InnerText) + "'," + NL);
                    }
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("fromnode").InnerText))
                    {
                        // fromnode is the last value in the list, so it carries no trailing comma.
                        objSQl.Append("NULL " + NL);
                    }
                    else
                    {
                        objSQl.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("fromnode").InnerText) + "'" + NL);
                    }
                    
                    objSQl.Append("	) " + NL);
                    szNewKey = objDBOp.C1030_GetValue(objSQl.ToString(), out OUT_szError).ToString();
                }
                else
                {
                    // The pckey text is parsed to an int and turned back into a string, so only a
                    // plain integer reaches the WHERE clause, for example "007" becomes "7".
                    // Non-numeric text throws FormatException, which the catch turns into a false
                    // result.
                    szNewKey = Convert.ToInt32(objXmlNode.SelectSingleNode("pckey").InnerText).ToString();
                    
                    // The SET list leaves out macro and create_time, so an update never renames a
                    // macro or changes its creation time.
                    objSQl.Append("UPDATE	[AJS_MACRO]	SET " + NL);
                    objSQl.Append("	[modify_time] =  GETDATE()," + NL);

                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("definition").InnerText))
                    {
                        objSQl.Append(" [definition]=NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" [definition]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("definition").InnerText) + "'," + NL);
                    }
                    objSQl.Append(" [category]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("category").InnerText) + "'," + NL);
                    objSQl.Append(" [js_option]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("js_option").InnerText) + "'," + NL);
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("description").InnerText))
                    {
                        objSQl.Append(" [description]=NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" [description]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("description").InnerText) + "'," + NL);
                    }
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("ownername").InnerText))
                    {
                        objSQl.Append(" [ownername]=NULL, " + NL);
                    }
                    else
                    {
                        objSQl.Append(" [ownername]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("ownername").InnerText) + "'," + NL);
                    }
                    if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("fromnode").InnerText))
                    {
                        objSQl.Append(" [fromnode]=NULL " + NL);
                    }
                    else
                    {
                        objSQl.Append(" [fromnode]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("fromnode").InnerText) + "'" + NL);
                    }

                    objSQl.Append(" WHERE [pckey] = " + szNewKey + NL);
                    objDBOp.C1020_UpdateData(objSQl.ToString(), out OUT_szError);
                }

                // Setting Length to 0 empties the builder so it can be reused for the read-back
                // query.
                objSQl.Length = 0;
                objSQl.Append(" SELECT  [modify_time] " + NL);
                objSQl.Append(" FROM    [AJS_MACRO] " + NL);
                objSQl.Append(" WHERE   [pckey] = " + szNewKey + " " + NL);

                // Reading modify_time back gives the caller the timestamp the server actually
                // stored, and OUT_szError now reflects this query.
                OUT_szModifiedTime = objDBOp.C1030_GetValue(objSQl.ToString(), out OUT_szError).ToString();

                // Only a non-empty time is formatted; otherwise OUT_szModifiedTime stays empty.
                if (!string.IsNullOrEmpty(OUT_szModifiedTime))
                {
                    OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2100_SaveAlertDefinition");
            // Copying the exception message into OUT_szError is what makes the method return false
            // after a throw.
            OUT_szError = ex.Message;
        }
        finally
        {
            objXmlNode = null;
            objSQl = null;
            objDBOp = null;
        }

        // TryParse leaves OUT_iNewPCKey at 0 when szNewKey is still empty, for example when
        // DBOperation failed or the XML could not be parsed.
        int.TryParse(szNewKey, out OUT_iNewPCKey);
        // Success is decided only by OUT_szError being empty, so any error message from the last
        // database call makes the result false.
        if (string.IsNullOrEmpty(OUT_szError))
        {
            bSaveDataResult = true;
        }
        return bSaveDataResult;
    }
    #endregion


    /// <summary>
    /// Finds where a macro name is used as a substring. Tables[0] lists job templates whose alert,
    /// script, queue, file, parameter or exit code columns contain it, and Tables[1] lists alerts
    /// whose recipient or message columns contain it. Every row carries the searched name as
    /// MACRO_NAME. A null or empty name returns null with OUT_szError left empty.
    /// </summary>
    public DataSet L2300_GetDependencyMacro(string IN_szMacroName, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2300_GetDependencyMacro");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szMacroName", IN_szMacroName);

        DBOperation objDBOperation = null;
        StringBuilder objSQL = null;
        DataSet objReturnedData = null;
        string NL = "\r\n";

        OUT_szError = string.Empty;

        try
        {
            // Without a name no query runs, so the caller gets null together with an empty error.
            if (!string.IsNullOrEmpty(IN_szMacroName)) 
            {
                // The name is trimmed and passed through L1000_EscapeSQLString once, then placed
                // both in the MACRO_NAME column and in every LIKE pattern.
                IN_szMacroName = L1000_EscapeSQLString(IN_szMacroName.Trim());
                objDBOperation = new DBOperation(out OUT_szError);
                if (string.IsNullOrEmpty(OUT_szError))
                {
                    objSQL = new StringBuilder();

                    // MACRO_NAME echoes the searched name in each row so the result rows show
                    // which name matched.
                    objSQL.Append(" SELECT	    '" + IN_szMacroName + "' AS 'MACRO_NAME', T1.[PCKEY], T1.[NAME], T1.[alert_when_job_start], T1.[alert_when_job_abend], " + NL);
                    objSQL.Append("             T1.alert_when_runs_over_limit, T1.alert_when_job_late, T1.alert_when_job_start_late, T1.alert_when_job_end_late, " + NL);
                    objSQL.Append("             T1.alert_when_file_dep_check_1st_fails, T1.alert_when_file_dep_check_1st_unmet, T1.alert_when_file_dep_check_satisfied, " + NL);
                    objSQL.Append("             T1.alert_when_job_dep_check_1st_fails, T1.alert_when_job_dep_check_1st_unmet, T1.alert_when_job_dep_check_satisfied, " + NL);
                    objSQL.Append("             T1.alert_when_odbc_dep_check_1st_fails, T1.alert_when_odbc_dep_check_1st_unmet, T1.alert_when_odbc_dep_check_satisfied, " + NL);
                    objSQL.Append("             T1.exit_code_handling, T1.[js_when_job_start], T1.[js_when_job_abend], T1.[queues], T1.[job_file], T1.[job_params], T1.[log_file] " + NL);
                    objSQL.Append(" FROM		[AJS_JOB_TEMPLATE] AS T1  " + NL);
                    objSQL.Append(" WHERE		(  " + NL);
                    // Some columns count only when a flag column is 'true'; for example a name in
                    // alert_when_job_start matches only when notify_when_job_start is 'true'. The
                    // LIKE pattern wraps the name in %, so searching "ABC" also matches "ABCD".
                    objSQL.Append("             (T1.notify_when_job_start	=	'true' AND T1.[alert_when_job_start] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.notify_when_job_abend	=	'true' AND T1.[alert_when_job_abend] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.notify_when_job_start	=	'true' AND T1.[js_when_job_start] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.notify_when_job_abend	=	'true' AND T1.[js_when_job_abend] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.notify_when_runs_over_limit	=	'true' AND T1.[alert_when_runs_over_limit] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    // Here alert_when_job_late is matched only when abend_when_runs_over_limit is
                    // 'true'.
                    objSQL.Append("             (T1.abend_when_runs_over_limit = 'true'  AND T1.[alert_when_job_late] LIKE '%" + IN_szMacroName + "%')	" + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.job_start_late_limit	=	'true' AND T1.[alert_when_job_start_late] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.job_end_late_limit	=	'true' AND T1.[alert_when_job_end_late] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    // From here on, the dependency check columns, queues, job_file, job_params,
                    // log_file and exit_code_handling match with no flag condition.
                    objSQL.Append("             (T1.[alert_when_file_dep_check_1st_fails] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_file_dep_check_1st_unmet] LIKE '%" + IN_szMacroName + "%')	" + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_file_dep_check_satisfied] LIKE '%" + IN_szMacroName + "%')	" + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_1st_fails] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_1st_unmet] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_job_dep_check_satisfied] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_1st_fails] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_1st_unmet] LIKE '%" + IN_szMacroName + "%')	" + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[alert_when_odbc_dep_check_satisfied] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[queues] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[job_file] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[job_params] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[log_file] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append("     OR " + NL);
                    objSQL.Append("             (T1.[exit_code_handling] LIKE '%" + IN_szMacroName + "%') " + NL);
                    objSQL.Append(" ) " + NL);
                    // This second SELECT runs in the same batch, so its alert rows come back as
                    // Tables[1] of the returned DataSet.
                    objSQL.Append(" SELECT     '" + IN_szMacroName + "' AS 'MACRO_NAME', M.[PCKEY],M.[alert], M.[email_to], M.[email_cc], M.[phone], M.[message_sendto] " + NL);
                    objSQL.Append(" FROM       [AJS_ALERT] AS M  " + NL);
                    objSQL.Append(" WHERE   M.[email_to] LIKE '%" + IN_szMacroName + "%'  " + NL);
                    objSQL.Append("     OR  " + NL);
                    objSQL.Append("         M.[email_cc] LIKE '%" + IN_szMacroName + "%'  " + NL);
                    objSQL.Append("     OR  " + NL);
                    objSQL.Append("         M.[phone] LIKE '%" + IN_szMacroName + "%'  " + NL);
                    objSQL.Append("     OR  " + NL);
                    objSQL.Append("         M.[message_sendto] LIKE '%" + IN_szMacroName + "%'  " + NL);
                    // C1010_GetData writes its error text into OUT_szError, so the caller receives
                    // the query failure message along with the data.
                    objReturnedData = objDBOperation.C1010_GetData(objSQL.ToString(), out OUT_szError);
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2300_GetDependencyMacro");
            // The exception message is passed to the caller through OUT_szError, and the returned
            // DataSet stays null.
            OUT_szError = ex.Message;
        }
        finally
        {
            objSQL = null;
            objDBOperation = null;
        }
        return objReturnedData;
    }
}
