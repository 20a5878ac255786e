/*
 * Builds the JSON text that the web console uses for its alert screens, by concatenating strings
 * rather than serializing objects. L2070 turns the first row returned by L2160_GetAlerts for one
 * key into a single object with seven nested groups: basic, email, pager, bell, command, message
 * and console. L2080 runs one SQL batch containing two SELECTs, one for alerts and one for macros
 * of categories 0, 1 and 3. L2090 reads the first table of that DataSet as the alerts array and
 * the second as three macro arrays, and adds the engine name read from the registry. All three
 * methods catch and log exceptions instead of throwing, so on failure a caller gets an empty or
 * partly built string, or a null DataSet. Database nulls are replaced by fixed defaults, so nearly
 * every key appears even when its column is empty.
 */
using System;
using System.Data;
using System.Text;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public partial class Functions
{
    /// <summary>
    /// To retrieve the alert configuration as JSON
    /// </summary>
    /// <param name="iAlertPCKey">Alert Key</param>
    /// <returns>String of Alert as JSON</returns>
    public string L2070_GetAlertDefinitionAsJson(int iAlertPCKey)
    {
        // Logs entry at the internals level and the requested key at debug level before any
        // database access, so a failed lookup still records which key was asked for.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2070_GetAlertDefinitionAsJson");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "iAlertPCKey", iAlertPCKey.ToString());
        // objSB is created as the first step inside the try, so the final ToString call always has
        // a builder to read. When no row is found the builder stays empty, and the method returns
        // an empty string rather than "{}".
        StringBuilder objSB = null;
        DataSet objData = null;
        
        try
        {
            objSB = new StringBuilder();
            
            // The whole DataSet comes from L2160_GetAlerts. Every column read below must exist in
            // its first table, because DataRow's string indexer throws for an unknown column name;
            // that exception lands in the catch and ends the output early.
            objData = L2160_GetAlerts(iAlertPCKey);
            
            // Three guards are checked in turn: a null DataSet, no tables, and no rows. Any one of
            // them skips all output, so an unknown key produces an empty string.
            if (objData != null)
            {
                if (objData.Tables.Count > 0)
                {
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        // Only the first row of the first table is used. Any further rows returned
                        // for the same key are ignored.
                        DataRow objRow = objData.Tables[0].Rows[0];
                        // Opens the root object. The matching close is the second of the two
                        // braces appended after the console group.
                        objSB.Append("{");
                        // pckey is the one field written only when it is present; a null key
                        // leaves the object without it, whereas every other field below falls back
                        // to a default. The value is quoted as a string and is not passed through
                        // the escaping helpers.
                        if (!DBNull.Value.Equals(objRow["pckey"]))
                        {
                            objSB.Append("\"pckey\":\"" + objRow["pckey"].ToString() + "\",");
                        }

                        // basic info
                        objSB.Append("\"basic\": {");
                        // Numeric fields are escaped but written without quotes, so the column
                        // text becomes a JSON number. For example, a priority of 3 emits
                        // "priority":3, and a null priority emits 0.
                        if (!DBNull.Value.Equals(objRow["priority"]))
                        {
                            objSB.Append("\"priority\":" + L1000_EscapeJsonString(objRow["priority"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"priority\":0,");
                        }

                        // Free-text columns go through L1000_ReplaceDoubleQuote and then
                        // L1000_EscapeJsonString before being wrapped in quotes. A null becomes an
                        // empty string rather than JSON null, so the key is always a string.
                        if (!DBNull.Value.Equals(objRow["description"]))
                        {
                            objSB.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["description"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"description\":\"\",");
                        }

                        // Flag columns are lowercased before output. If the column holds a .NET
                        // Boolean, ToString gives "True" or "False", and lowercasing yields the
                        // JSON literals true and false. A null flag is written as 0, so readers of
                        // this JSON receive either a literal or the number 0.
                        if (!DBNull.Value.Equals(objRow["use_beep"]))
                        {
                            objSB.Append("\"use_beep\":" + L1000_EscapeJsonString(objRow["use_beep"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"use_beep\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["use_command"]))
                        {
                            objSB.Append("\"use_command\":" + L1000_EscapeJsonString(objRow["use_command"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"use_command\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["use_email"]))
                        {
                            objSB.Append("\"use_email\":" + L1000_EscapeJsonString(objRow["use_email"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"use_email\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["use_message"]))
                        {
                            objSB.Append("\"use_message\":" + L1000_EscapeJsonString(objRow["use_message"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"use_message\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["use_pager"]))
                        {
                            objSB.Append("\"use_pager\":" + L1000_EscapeJsonString(objRow["use_pager"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"use_pager\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["use_tag"]))
                        {
                            // use_tag is the last key of the basic group, so it has no trailing
                            // comma. The group is then closed with "}," because further groups
                            // follow; adding a field after this one means moving that comma.
                            objSB.Append("\"use_tag\":" + L1000_EscapeJsonString(objRow["use_tag"].ToString().ToLower()));
                        }
                        else
                        {
                            objSB.Append("\"use_tag\":0");
                        }
                        objSB.Append("},");

                        // email option
                        objSB.Append("\"email\": {");
                        // The email group follows the same pattern as the basic group: text fields
                        // are quoted with an empty-string default, and numeric or flag fields are
                        // bare with a default of 0.
                        if (!DBNull.Value.Equals(objRow["email_attach"]))
                        {
                            objSB.Append("\"email_attach\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["email_attach"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"email_attach\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["email_cc"]))
                        {
                            objSB.Append("\"email_cc\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["email_cc"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"email_cc\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["email_include_detail_option"]))
                        {
                            objSB.Append("\"email_include_detail_option\":" + L1000_EscapeJsonString(objRow["email_include_detail_option"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"email_include_detail_option\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["email_include_log"]))
                        {
                            objSB.Append("\"email_include_log\":" + L1000_EscapeJsonString(objRow["email_include_log"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"email_include_log\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["email_message"]))
                        {
                            objSB.Append("\"email_message\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["email_message"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"email_message\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["email_subject"]))
                        {
                            objSB.Append("\"email_subject\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["email_subject"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"email_subject\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["email_to"]))
                        {
                            objSB.Append("\"email_to\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["email_to"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"email_to\":\"\",");
                        }

                        // email_type is the only field whose null default is -1 instead of 0. It
                        // also ends the email group, so it carries no comma.
                        if (!DBNull.Value.Equals(objRow["email_type"]))
                        {
                            objSB.Append("\"email_type\":" + L1000_EscapeJsonString(objRow["email_type"].ToString()));
                        }
                        else
                        {
                            objSB.Append("\"email_type\":-1");
                        }
                        objSB.Append("},");

                        // pager option
                        objSB.Append("\"pager\":{");
                        // The pager group holds the phone, modem and serial settings from the row.
                        // The pagerid column is written under the key pager_id and is escaped
                        // without L1000_ReplaceDoubleQuote, unlike most quoted text fields here.
                        if (!DBNull.Value.Equals(objRow["phone"]))
                        {
                            objSB.Append("\"phone\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["phone"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"phone\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["pagerid"]))
                        {
                            objSB.Append("\"pager_id\":\"" + L1000_EscapeJsonString(objRow["pagerid"].ToString()) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"pager_id\":\"\",");
                        }

                        // baudrate, comport, pager_type and the retry and limit values below are
                        // written as bare numbers. For example, a value of 9600 appears as
                        // "baudrate":9600.
                        if (!DBNull.Value.Equals(objRow["baudrate"]))
                        {
                            objSB.Append("\"baudrate\":" + L1000_EscapeJsonString(objRow["baudrate"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"baudrate\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["comport"]))
                        {
                            objSB.Append("\"comport\":" + L1000_EscapeJsonString(objRow["comport"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"comport\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["pager_type"]))
                        {
                            objSB.Append("\"pager_type\":" + L1000_EscapeJsonString(objRow["pager_type"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"pager_type\":0,");
                        }

                        // retry_if_fail is lowercased in the same way as the flags in the basic
                        // group, and defaults to 0 when null.
                        if (!DBNull.Value.Equals(objRow["retry_if_fail"]))
                        {
                            objSB.Append("\"retry_if_fail\":" + L1000_EscapeJsonString(objRow["retry_if_fail"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"retry_if_fail\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["retry_delay"]))
                        {
                            objSB.Append("\"retry_delay\":" + L1000_EscapeJsonString(objRow["retry_delay"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"retry_delay\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["retry_times"]))
                        {
                            objSB.Append("\"retry_times\":" + L1000_EscapeJsonString(objRow["retry_times"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"retry_times\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["text_limit"]))
                        {
                            objSB.Append("\"text_limit\":" + L1000_EscapeJsonString(objRow["text_limit"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"text_limit\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["include_detail_option"]))
                        {
                            objSB.Append("\"include_detail_option\":" + L1000_EscapeJsonString(objRow["include_detail_option"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"include_detail_option\":0,");
                        }

                        // This message key sits inside the pager object, so it does not collide
                        // with the top-level message group written later. A JSON reader sees
                        // pager.message and message as different paths.
                        if (!DBNull.Value.Equals(objRow["message"]))
                        {
                            objSB.Append("\"message\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["message"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"message\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["init_string"]))
                        {
                            objSB.Append("\"init_string\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["init_string"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"init_string\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["debug_filespec"]))
                        {
                            objSB.Append("\"debug_filespec\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["debug_filespec"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"debug_filespec\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["end_string"]))
                        {
                            objSB.Append("\"end_string\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["end_string"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"end_string\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["debug_level"]))
                        {
                            objSB.Append("\"debug_level\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["debug_level"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"debug_level\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["data_bit"]))
                        {
                            objSB.Append("\"data_bit\":" + L1000_EscapeJsonString(objRow["data_bit"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"data_bit\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["stop_bit"]))
                        {
                            objSB.Append("\"stop_bit\":" + L1000_EscapeJsonString(objRow["stop_bit"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"stop_bit\":0,");
                        }

                        // parity and parity_check are lowercased like flags, while data_bit,
                        // stop_bit, flow_control and timing_cap keep their raw text.
                        if (!DBNull.Value.Equals(objRow["parity"]))
                        {
                            objSB.Append("\"parity\":" + L1000_EscapeJsonString(objRow["parity"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"parity\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["flow_control"]))
                        {
                            objSB.Append("\"flow_control\":" + L1000_EscapeJsonString(objRow["flow_control"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"flow_control\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["parity_check"]))
                        {
                            objSB.Append("\"parity_check\":" + L1000_EscapeJsonString(objRow["parity_check"].ToString().ToLower()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"parity_check\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["timing_cap"]))
                        {
                            objSB.Append("\"timing_cap\":" + L1000_EscapeJsonString(objRow["timing_cap"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"timing_cap\":0,");
                        }

                        // dial_type closes the pager group, so it has no trailing comma before the
                        // "}," that follows.
                        if (!DBNull.Value.Equals(objRow["dial_type"]))
                        {
                            objSB.Append("\"dial_type\":" + L1000_EscapeJsonString(objRow["dial_type"].ToString()));
                        }
                        else
                        {
                            objSB.Append("\"dial_type\":0");
                        }
                        objSB.Append("},");

                        // bell option
                        objSB.Append("\"bell\":{");
                        // The bell group has three values. bell_repeat is lowercased like the
                        // basic flags and, as the last key, carries no comma.
                        if (!DBNull.Value.Equals(objRow["bell_duration"]))
                        {
                            objSB.Append("\"bell_duration\":" + L1000_EscapeJsonString(objRow["bell_duration"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"bell_duration\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["bell_frequency"]))
                        {
                            objSB.Append("\"bell_frequency\":" + L1000_EscapeJsonString(objRow["bell_frequency"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"bell_frequency\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["bell_repeat"]))
                        {
                            objSB.Append("\"bell_repeat\":" + L1000_EscapeJsonString(objRow["bell_repeat"].ToString().ToLower()));
                        }
                        else
                        {
                            objSB.Append("\"bell_repeat\":0");
                        }
                        objSB.Append("},");

                        // command option
                        objSB.Append("\"command\":{");
                        // Each of the six command lines is emitted as its own quoted key, numbered
                        // 1 to 6, rather than as an array. An unset line becomes an empty string,
                        // so the command object always has all six keys.
                        if (!DBNull.Value.Equals(objRow["command_line_1"]))
                        {
                            objSB.Append("\"command_line_1\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_1"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"command_line_1\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["command_line_2"]))
                        {
                            objSB.Append("\"command_line_2\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_2"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"command_line_2\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["command_line_3"]))
                        {
                            objSB.Append("\"command_line_3\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_3"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"command_line_3\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["command_line_4"]))
                        {
                            objSB.Append("\"command_line_4\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_4"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"command_line_4\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["command_line_5"]))
                        {
                            objSB.Append("\"command_line_5\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_5"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"command_line_5\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["command_line_6"]))
                        {
                            objSB.Append("\"command_line_6\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["command_line_6"].ToString())) + "\"");
                        }
                        else
                        {
                            objSB.Append("\"command_line_6\":\"\"");
                        }
                        objSB.Append("},");

                        // message option
                        objSB.Append("\"message\":{");
                        // message_sendto_opt is escaped without L1000_ReplaceDoubleQuote, while
                        // the message text and the recipient list pass through both helpers.
                        if (!DBNull.Value.Equals(objRow["message_sendto_opt"]))
                        {
                            objSB.Append("\"message_sendto_opt\":\"" + L1000_EscapeJsonString(objRow["message_sendto_opt"].ToString()) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"message_sendto_opt\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["message_message"]))
                        {
                            objSB.Append("\"message_message\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["message_message"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"message_message\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["message_sendto"]))
                        {
                            objSB.Append("\"message_sendto\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["message_sendto"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"message_sendto\":\"\",");
                        }

                        // message_include_detail_option is numeric and last in its group, so it is
                        // written bare and without a comma.
                        if (!DBNull.Value.Equals(objRow["message_include_detail_option"]))
                        {
                            objSB.Append("\"message_include_detail_option\":" + L1000_EscapeJsonString(objRow["message_include_detail_option"].ToString()));
                        }
                        else
                        {
                            objSB.Append("\"message_include_detail_option\":0");
                        }
                        objSB.Append("},");

                        // console option
                        objSB.Append("\"console\":{");
                        // The console group gathers the tag fields together with the row's
                        // modify_time, ownername and fromnode columns.
                        if (!DBNull.Value.Equals(objRow["tag_alert"]))
                        {
                            objSB.Append("\"tag_alert\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["tag_alert"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"tag_alert\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["tag_comment"]))
                        {
                            objSB.Append("\"tag_comment\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["tag_comment"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"tag_comment\":\"\",");
                        }

                        // tag_include_detail is written bare, as a number, unlike the quoted tag
                        // text fields around it.
                        if (!DBNull.Value.Equals(objRow["tag_include_detail"]))
                        {
                            objSB.Append("\"tag_include_detail\":" + L1000_EscapeJsonString(objRow["tag_include_detail"].ToString()) + ",");
                        }
                        else
                        {
                            objSB.Append("\"tag_include_detail\":0,");
                        }

                        if (!DBNull.Value.Equals(objRow["tag_message"]))
                        {
                            objSB.Append("\"tag_message\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["tag_message"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"tag_message\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["tag_server"]))
                        {
                            objSB.Append("\"tag_server\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["tag_server"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"tag_server\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["tag_summary"]))
                        {
                            objSB.Append("\"tag_summary\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["tag_summary"].ToString())) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"tag_summary\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["modify_time"]))
                        {
                            // modify_time is formatted by L1140_FormatDate and placed in quotes
                            // without passing through L1000_EscapeJsonString.
                            objSB.Append("\"modify_time\":\"" + L1140_FormatDate(objRow["modify_time"]) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"modify_time\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["ownername"]))
                        {
                            objSB.Append("\"ownername\":\"" + L1000_EscapeJsonString(objRow["ownername"].ToString()) + "\",");
                        }
                        else
                        {
                            objSB.Append("\"ownername\":\"\",");
                        }

                        if (!DBNull.Value.Equals(objRow["fromnode"]))
                        {
                            // fromnode is the last key of the console group, which is the final
                            // group. The two braces appended next close the console object and
                            // then the root object.
                            objSB.Append("\"fromnode\":\"" + L1000_EscapeJsonString(objRow["fromnode"].ToString()) + "\"");
                        }
                        else
                        {
                            objSB.Append("\"fromnode\":\"\"");
                        }
                        objSB.Append("}");
                        objSB.Append("}");
                    }
                }
            }
        }
        catch (Exception objErr)
        {
            // Any exception, including one from a missing column, is logged at low level and not
            // rethrown. The method then returns whatever text had been appended before the
            // failure, which in that case lacks its closing braces.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objErr, "Error in L2070_GetAlertDefinitionAsJson");
        }
        finally
        {
            // Only the DataSet reference is dropped here. The builder is kept because its contents
            // are the return value.
            objData = null;
        }
        
        return objSB.ToString();
    }

    /// <summary>
    /// To get alert list
    /// </summary>
    /// <returns>Returns a alert list from the database,
    /// if there is an exception return null
    /// </returns>
    public DataSet L2080_GetAlertsList()
    {
        // Logs entry at the internals level. This method takes no parameters, so no parameters are
        // logged.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2080_GetAlertsList");
        StringBuilder objSQL = null;
        DBOperation objOp = null;
        DataSet objData = null;
        string sLineBreak;
        string sErrMsg = string.Empty;
        
        try
        {
            objSQL = new StringBuilder();
            // A new DBOperation is created for each call and released in the finally block.
            objOp = new DBOperation(out sErrMsg);
            // sLineBreak only shapes the layout of the SQL text and of the logged statement; it
            // does not change what the statement means.
            sLineBreak = "\r\n";
            
            // The first SELECT returns one row per alert with only the list columns, sorted by
            // alert name. Its ORDER BY is followed directly by the next SELECT, with only that
            // fragment's leading space between them, so both statements go out as one batch.
            objSQL.Append(" SELECT" +
                            "\t    A.[pckey], A.[alert], A.[modify_time], A.[ownername], A.[description] " + sLineBreak);
            objSQL.Append(" FROM" +
                            "\t    [AJS_ALERT] A " + sLineBreak);
            objSQL.Append(" ORDER BY" +
                            "    A.[alert] ASC");

            // The second SELECT returns macros of categories 0, 1 and 3, sorted by name. L2090
            // routes those three categories to its pager, email and user macro arrays, so adding a
            // category needs both this filter and a new branch there.
            objSQL.Append(" SELECT" +
                            "      M.[macro], M.[definition], M.[category] " + sLineBreak);
            objSQL.Append(" FROM" +
                            "        [AJS_MACRO] M " + sLineBreak);
            objSQL.Append(" WHERE" +
                            "       M.[category] IN (0, 1, 3)" + sLineBreak);
            objSQL.Append(" ORDER BY" +
                            "    M.[macro] ASC");
            
            // The complete batch is logged at debug level before it runs, so a failing statement
            // can be read back from the log.
            objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "objSQL", objSQL.ToString());
            // Both statements are sent in one call. The resulting DataSet is read by L2090 with
            // the alerts as Tables[0] and the macros as Tables[1].
            objData = objOp.C1010_GetData(objSQL.ToString(), out sErrMsg);
            
            // These checks only log the alert count at debug level. An empty result is still
            // returned as the DataSet, not replaced by null.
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
        catch (Exception objErr)
        {
            // When an exception occurs, objData keeps the value it had at that point, which is
            // null unless C1010_GetData had already returned.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objErr, "Error in L2080_GetAlertsList");
        }
        finally
        {
            objSQL = null;
            objOp = null;
        }
        
        return objData;
    }
    
    /// <summary>
    /// To get alert list as json
    /// </summary>
    /// <returns>Returns a alert list as json string from the database
    /// </returns>
    public string L2090_GetAlertsListAsJSON()
    {
        // Logs entry at the internals level before the registry and database are read.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2090_GetAlertsListAsJSON");
        StringBuilder objSB = null;
        StringBuilder objPagerSB;
        StringBuilder objEmailSB;
        StringBuilder objMessageSB;
        DataSet objData;
        RegistryReading objReg;
        int iNoOfRow;
        // iCounter counts the alert objects written so far and decides comma placement. It is
        // declared outside the loop so the count persists across rows.
        int iCounter = 0;
        int iCounter2;
        string sEngineName = string.Empty;
        
        try
        {
            objSB = new StringBuilder();
            objReg = new RegistryReading();
            // The engine name read from the registry becomes the root-level tag_server value. It
            // is read before the database query, so an exception here skips the query and the
            // method returns an empty string.
            sEngineName = objReg.C4060_GetConsoleMainEngineName();
            
            // Reuses L2080_GetAlertsList, which returns null on error. In that case, or when the
            // DataSet has no tables, nothing is appended and the result is an empty string.
            objData = L2080_GetAlertsList();
            
            if (objData != null)
            {
                if (objData.Tables.Count > 0)
                {
                    // The root object opens with a fixed open_state of false, followed by
                    // has_alerts taken from the row count of the alerts table.
                    objSB.Append("{");
                    objSB.Append("\"open_state\":false,");
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        objSB.Append("\"has_alerts\":true,");
                    }
                    else
                    {
                        objSB.Append("\"has_alerts\":false,");
                    }
                    // An empty or null engine name is written as an empty string, so tag_server is
                    // always present.
                    if (!string.IsNullOrEmpty(sEngineName))
                    {
                        objSB.Append("\"tag_server\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(sEngineName)) + "\",");
                    }
                    else
                    {
                        objSB.Append("\"tag_server\":\"\",");
                    }
                    // The alerts array is always written, and it stays empty when the first table
                    // has no rows.
                    objSB.Append("\"alerts\":[");
                    
                    if (objData.Tables[0].Rows.Count > 0)
                    {
                        
                        foreach (DataRow objRow in objData.Tables[0].Rows)
                        {
                            // iNoOfRow holds the total alert count and is reread on every pass.
                            // After each object, comparing it with iCounter decides whether a
                            // comma follows; with three rows iCounter becomes 1, 2 and 3, so
                            // commas follow only the first two objects.
                            iNoOfRow = objData.Tables[0].Rows.Count;
                            
                            objSB.Append("{");
                            // pckey is quoted and left out when null, in the same way as in L2070.
                            if (!DBNull.Value.Equals(objRow["pckey"]))
                            {
                                objSB.Append("\"pckey\":\"" + objRow["pckey"].ToString() + "\",");
                            }
                            
                            // The alert column is written as name, modify_time as date and
                            // ownername as owner, so these keys differ from the column names used
                            // in L2070.
                            if (!DBNull.Value.Equals(objRow["alert"]))
                            {
                                objSB.Append("\"name\":\"" + L1000_EscapeJsonString(objRow["alert"].ToString()) + "\",");
                            }
                            else
                            {
                                objSB.Append("\"name\":\"\",");
                            }
                            if (!DBNull.Value.Equals(objRow["modify_time"]))
                            {
                                // Here L1140_FormatDate receives the column's ToString text,
                                // whereas L2070 passes it the raw column value.
                                objSB.Append("\"date\":\"" + L1140_FormatDate(objRow["modify_time"].ToString()) + "\",");
                            }
                            else
                            {
                                objSB.Append("\"date\":\"\",");
                            }
                            if (!DBNull.Value.Equals(objRow["ownername"]))
                            {
                                objSB.Append("\"owner\":\"" + L1000_EscapeJsonString(objRow["ownername"].ToString()) + "\",");
                            }
                            else
                            {
                                objSB.Append("\"owner\":\"\",");
                            }

                            if (!DBNull.Value.Equals(objRow["description"]))
                            {
                                // description is the last key of each alert object, so it carries
                                // no comma before the closing brace.
                                objSB.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(objRow["description"].ToString())) + "\"");
                            }
                            else
                            {
                                objSB.Append("\"description\":\"\"");
                            }

                            objSB.Append("}");
                            iCounter = iCounter + 1;
                            if (iCounter < iNoOfRow)
                            {
                                objSB.Append(",");
                            }
                        }
                    }
                    
                    objSB.Append("]");
                    
                    // Macro output happens only when a second table exists and has rows. Otherwise
                    // the else branches below only close the root object, and no macro key appears
                    // at all.
                    if (objData.Tables.Count > 1)
                    {
                        if (objData.Tables[1].Rows.Count > 0)
                        {
                            objPagerSB = new StringBuilder();
                            objEmailSB = new StringBuilder();
                            objMessageSB = new StringBuilder();
                            // lineSeparator is reset to an empty array after each use. Only the
                            // CRLF array assigned just before each Split is ever passed to it.
                            string[] lineSeparator = new string[] { };
                            // This comma separates the closed alerts array from the macro key
                            // written after the loop.
                            objSB.Append(",");
                            
                            // Each macro row is routed by its category text into one of three
                            // builders. A row whose category is null, or is anything other than
                            // "0", "1" or "3", is skipped.
                            foreach (DataRow objRow in objData.Tables[1].Rows)
                            {
                                if (!DBNull.Value.Equals(objRow["Category"]))
                                {
                                    if (objRow["category"].ToString().Equals("0"))
                                    {
                                        
                                        // A comma is prepended only when the builder already has
                                        // content, so the first pager macro begins the list
                                        // without one.
                                        if (!string.IsNullOrEmpty(objPagerSB.ToString()))
                                        {
                                            objPagerSB.Append(",");
                                        }
                                        objPagerSB.Append("{");
                                        if (!DBNull.Value.Equals(objRow["category"]))
                                        {
                                            objPagerSB.Append("\"category\":\"" + L1000_EscapeJsonString(objRow["category"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objPagerSB.Append("\"category\":\"\",");
                                        }
                                        
                                        if (!DBNull.Value.Equals(objRow["macro"]))
                                        {
                                            objPagerSB.Append("\"name\":\"" + L1000_EscapeJsonString(objRow["macro"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objPagerSB.Append("\"name\":\"\",");
                                        }

                                        if (!DBNull.Value.Equals(objRow["definition"]))
                                        {
                                            // The definition text is split on CRLF into a JSON
                                            // array with one string per line. For example,
                                            // "A\r\nB" yields ["A","B"]. With
                                            // StringSplitOptions.None an empty definition yields
                                            // [""], a trailing CRLF adds a final empty string, and
                                            // lines separated by a lone LF stay in one element.
                                            string sStr = objRow["definition"].ToString();
                                            lineSeparator = new string[] { "\r\n" };
                                            string[] definitionLines = sStr.Split(lineSeparator, StringSplitOptions.None);
                                            objPagerSB.Append("\"definition\":[");
                                            for (iCounter2 = 0; iCounter2 < definitionLines.Length; iCounter2++)
                                            {
                                                // A comma is written before every element except the
                                                // first, which keeps the array valid for any number
                                                // of lines.
                                                if (iCounter2 > 0)
                                                {
                                                    objPagerSB.Append(",");
                                                }
                                                objPagerSB.Append("\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(definitionLines[iCounter2].ToString())) + "\"");
                                            }
                                            objPagerSB.Append("]");
                                            lineSeparator = new string[] { };
                                        }
                                        else
                                        {
                                            // A null definition becomes an empty array, so the
                                            // definition key is always an array.
                                            objPagerSB.Append("\"definition\":[]");
                                        }
                                        objPagerSB.Append("}");
                                    }
                                    else if (objRow["category"].ToString().Equals("1"))
                                    {
                                        // Email macros, category 1, use the same layout as pager
                                        // macros but are collected in their own builder.
                                        if (!string.IsNullOrEmpty(objEmailSB.ToString()))
                                        {
                                            objEmailSB.Append(",");
                                        }
                                        objEmailSB.Append("{");
                                        if (!DBNull.Value.Equals(objRow["category"]))
                                        {
                                            objEmailSB.Append("\"category\":\"" + L1000_EscapeJsonString(objRow["category"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objEmailSB.Append("\"category\":\"\",");
                                        }

                                        if (!DBNull.Value.Equals(objRow["macro"]))
                                        {
                                            objEmailSB.Append("\"name\":\"" + L1000_EscapeJsonString(objRow["macro"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objEmailSB.Append("\"name\":\"\",");
                                        }

                                        if (!DBNull.Value.Equals(objRow["definition"]))
                                        {
                                            string sStr = objRow["definition"].ToString();
                                            lineSeparator = new string[] { "\r\n" };
                                            // This is the same CRLF split used for pager macros,
                                            // with the same results for empty or trailing lines.
                                            string[] definitionLines = sStr.Split(lineSeparator, StringSplitOptions.None);
                                            objEmailSB.Append("\"definition\":[");
                                            for (iCounter2 = 0; iCounter2 < definitionLines.Length; iCounter2++)
                                            {
                                                if (iCounter2 > 0)
                                                {
                                                    objEmailSB.Append(",");
                                                }
                                                objEmailSB.Append("\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(definitionLines[iCounter2].ToString())) + "\"");
                                            }
                                            objEmailSB.Append("]");
                                            lineSeparator = new string[] { };
                                        }
                                        else
                                        {
                                            objEmailSB.Append("\"definition\":[]");
                                        }
                                        objEmailSB.Append("}");
                                    }
                                    else if (objRow["category"].ToString().Equals("3"))
                                    {
                                        // Category 3 rows are collected in objMessageSB, which is
                                        // emitted under the key user_macro.
                                        if (!string.IsNullOrEmpty(objMessageSB.ToString()))
                                        {
                                            objMessageSB.Append(",");
                                        }
                                        objMessageSB.Append("{");
                                        if (!DBNull.Value.Equals(objRow["category"]))
                                        {
                                            objMessageSB.Append("\"category\":\"" + L1000_EscapeJsonString(objRow["category"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objMessageSB.Append("\"category\":\"\",");
                                        }

                                        if (!DBNull.Value.Equals(objRow["macro"]))
                                        {
                                            objMessageSB.Append("\"name\":\"" + L1000_EscapeJsonString(objRow["macro"].ToString()) + "\",");
                                        }
                                        else
                                        {
                                            objMessageSB.Append("\"name\":\"\",");
                                        }

                                        if (!DBNull.Value.Equals(objRow["definition"]))
                                        {
                                            string sStr = objRow["definition"].ToString();
                                            lineSeparator = new string[] { "\r\n" };
                                            // This is the same CRLF split as in the other two
                                            // branches; each line is escaped separately before
                                            // being quoted.
                                            string[] definitionLines = sStr.Split(lineSeparator, StringSplitOptions.None);
                                            objMessageSB.Append("\"definition\":[");
                                            for (iCounter2 = 0; iCounter2 < definitionLines.Length; iCounter2++)
                                            {
                                                if (iCounter2 > 0)
                                                {
                                                    objMessageSB.Append(",");
                                                }
                                                objMessageSB.Append("\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(definitionLines[iCounter2].ToString())) + "\"");
                                            }
                                            objMessageSB.Append("]");
                                            lineSeparator = new string[] { };
                                        }
                                        else
                                        {
                                            objMessageSB.Append("\"definition\":[]");
                                        }
                                        objMessageSB.Append("}");
                                    }
                                }
                            }
                            
                            // The three builders are placed under one macro object in a fixed
                            // order: pager, email, user. An empty builder produces an empty array,
                            // so all three keys are present whenever this branch runs.
                            objSB.Append("\"macro\":{");
                            objSB.Append("\"pager_macro\":[");
                            if (!string.IsNullOrEmpty(objPagerSB.ToString()))
                            {
                                objSB.Append(objPagerSB);
                            }
                            objSB.Append("],");
                            objSB.Append("\"email_macro\":[");
                            if (!string.IsNullOrEmpty(objEmailSB.ToString()))
                            {
                                objSB.Append(objEmailSB);
                            }
                            objSB.Append("],");
                            objSB.Append("\"user_macro\":[");
                            if (!string.IsNullOrEmpty(objMessageSB.ToString()))
                            {
                                objSB.Append(objMessageSB);
                            }
                            objSB.Append("]");
                            // Closes the macro object and then the root object opened at the
                            // start.
                            objSB.Append("}}");
                        }
                        else
                        {
                            // The second table exists but has no rows, so only the root object is
                            // closed.
                            objSB.Append("}");
                        }
                    }
                    else
                    {
                        // There is no second table, so only the root object is closed.
                        objSB.Append("}");
                    }
                }
            }
        }
        catch (Exception objErr)
        {
            // Exceptions are logged at low level and not rethrown. The text built so far is
            // returned, without the braces that had not yet been appended.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objErr, "Error in L2090_GetAlertsListAsJSON");
        }
        
        // The result is an empty string when the DataSet was null or had no tables, because
        // nothing was appended in those cases.
        return objSB.ToString();
    }
}
