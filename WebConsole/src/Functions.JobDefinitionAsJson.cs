/*
 * Turns one job's stored definition into a JSON text for the web console. The single public method
 * fetches a DataSet through L2033_GetJobDefinition and reads the first row of its first table for
 * the job's fields. It reads every row of its second table for the job's schedules. Fields are
 * written by string concatenation in a fixed order, nested into sections such as basic, security,
 * server_group, limits, advanced, dependencies, post_job and schedule. A database null in a column
 * becomes an empty string, a zero, a default date or an empty array, depending on the field.
 * Errors are logged and not rethrown, so the caller gets whatever text was built before the
 * failure.
 */
using System;
using System.Data;
using System.Text;

public partial class Functions
{
/// <summary>
/// Returns the JSON text for the job whose key is IN_iJobPCKey, or an empty string when the DataSet
/// is null, has no tables, or its first table has no rows. Keys, brackets and commas are appended
/// by hand, so each appended piece must end with a comma exactly when another member of the same
/// object follows it. Any edit that adds, removes or reorders a field must keep that pairing, or
/// the result stops being valid JSON.
/// </summary>
public string L2033_GetJobDefinitionAsJson(int IN_iJobPCKey)
{
    // Logs entry into the method at the internals level before any database work starts, so this
    // trace appears even when the fetch below fails.
    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetJobDefinitionAsJson");
    // Holds the whole JSON text; it is what the method returns, including on the error path.
    StringBuilder json = null;
    // Collects the serialized schedule rows from the second table, joined by commas, before they
    // are wrapped in the schedules array further down.
    StringBuilder schedulejson = null;
    
    // Receives the job definition: table 0 carries the single job row and table 1 carries its
    // schedule rows.
    DataSet ds = null;
    // Created only when the row has a stored password, because that is the only place decoding is
    // needed.
    Encryption enc = null;

    // Everything that can fail, from the fetch to each Convert call, sits inside this try, so a
    // failure ends the build and is logged instead of reaching the caller.
    try
    {
        // Initialize a new StringBuilder
        json = new StringBuilder();
        // Starts empty; its Length is tested in the schedule loop to decide whether a separating
        // comma is needed.
        schedulejson = new StringBuilder();
        // The fetch happens inside the try, so a database error is caught and logged, and the
        // method then returns an empty string.
        ds = L2033_GetJobDefinition(IN_iJobPCKey);
        // Each of these three checks guards the next indexer; if any fails, nothing is appended
        // and json stays empty.
        if(ds!=null)
        {
            if(ds.Tables.Count >0)
            {
                if(ds.Tables[0].Rows.Count >0)
                {
                        // Only the first row is read; any further rows in table 0 are ignored.
                        DataRow dr = ds.Tables[0].Rows[0];

                        // Opens the root object, which is closed just before the catch block.
                        json.Append("{");
                        // pckey is left out entirely when null, unlike the fields below that fall
                        // back to an empty value. Its value is written as a quoted string without
                        // escaping.
                        if(!DBNull.Value.Equals(dr["pckey"]))
                        {
                            json.Append("\"pckey\":\"" + dr["pckey"].ToString() + "\",");
                        }

                        // The basic section holds the job's identity, files, log settings,
                        // parameters and description.
                        json.Append("\"basic\": {");

                        // Text fields go through L1000_EscapeJsonString so the value can sit
                        // inside the surrounding quotes; a null value gives an empty string.
                        if(!DBNull.Value.Equals(dr["name"]))
                        {
                            json.Append("\"name\":\"" + L1000_EscapeJsonString(dr["name"].ToString()) + "\",");
                        }
                        else
                        {
                            json.Append("\"name\":\"" + "" + "\",");
                        }

                        if(!DBNull.Value.Equals(dr["class"]))
                        {
                            json.Append("\"class\":\"" + L1000_EscapeJsonString(dr["class"].ToString()) + "\",");
                        }
                        else
                        {
                            json.Append("\"class\":\"" + "" + "\",");
                        }

                        // server_type is written unquoted, so the column's text becomes a JSON
                        // number. A null falls back to 1, not 0.
                        if(!DBNull.Value.Equals(dr["server_type"]))
                        {
                            json.Append("\"server_type\":" + dr["server_type"].ToString()+ ",");
                        }
                        else
                        {
                            json.Append("\"server_type\":" + "1" + ",");
                        }

                        if(!DBNull.Value.Equals(dr["owner"]))
                        {
                            json.Append("\"owner\":\"" + L1000_EscapeJsonString(dr["owner"].ToString()) + "\",");
                        }
                        else
                        {
                            json.Append("\"owner\":\"" + "" + "\",");
                        }

                        if(!DBNull.Value.Equals(dr["from_node"]))
                        {
                            json.Append("\"from_node\":\"" + L1000_EscapeJsonString(dr["from_node"].ToString()) + "\",");
                        }
                        else
                        {
                            json.Append("\"from_node\":\"" + "" + "\",");
                        }

                        // The date is formatted by L1140_FormatDate before quoting; a null date
                        // gives an empty string, not a default date.
                        if(!DBNull.Value.Equals(dr["modify_time"]))
                        {
                            json.Append("\"modify_time\":\"" + L1140_FormatDate(dr["modify_time"]) + "\",");
                        }
                        else
                        {
                            json.Append("\"modify_time\":\"" + "" + "\",");
                        }

                        // The JSON key here is file although the column is job_file. Free-text
                        // columns like this one first pass through L1000_ReplaceDoubleQuote and
                        // then through the escape; name, class and owner above skip the first
                        // step.
                        if(!DBNull.Value.Equals(dr["job_file"]))
                        {
                            json.Append("\"file\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["job_file"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"file\":\"" + "" + "\",");
                        }

                        // log_settings is a nested object inside basic, closed a few steps below
                        // with a trailing comma because parameters follows it.
                        json.Append("\"log_settings\":{");
                        if(!DBNull.Value.Equals(dr["log_file"]))
                        {
                            json.Append("\"file\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["log_file"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"file\":\"" + "" + "\",");
                        }

                        // A stored option of 4 is reported as option 1; any other value is passed
                        // through. For example, 4 gives "1" and 2 gives "2".
                        if(!DBNull.Value.Equals(dr["log_option"]))
                        {
                            json.Append("\"option\":\"" + (dr["log_option"].ToString() == "4" ? "1" : dr["log_option"].ToString()) + "\",");
                        }
                        else
                        {
                            json.Append("\"option\":\"" + "" + "\",");
                        }

                        

                        // append is true only when the stored option is 4, so 4 becomes option "1"
                        // with append true, and 2 becomes option "2" with append false. A null
                        // option makes append an empty string. append is the last member of
                        // log_settings, so nothing follows it before the closing brace.
                        if(!DBNull.Value.Equals(dr["log_option"]))
                        {
                            json.Append("\"append\":" + (((dr["log_option"].ToString() == "4" ? 1 : 0) == 1).ToString().ToLower()));
                        }
                        else
                        {
                            json.Append("\"append\":" + "\"\"");
                        }
                        // Closes log_settings with a comma, because the basic section continues.
                        json.Append("},");

                        if(!DBNull.Value.Equals(dr["job_params"]))
                        {
                            json.Append("\"parameters\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["job_params"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"parameters\":\"" + "" + "\",");
                        }

                        if(!DBNull.Value.Equals(dr["superlink"]))
                        {
                            json.Append("\"superlink\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["superlink"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"superlink\":\"" + "" + "\",");
                        }

                        // The column's text is lowercased and written unquoted; a boolean True or
                        // False becomes the JSON literal true or false. A null gives an empty
                        // quoted string instead.
                        if(!DBNull.Value.Equals(dr["heldmode"]))
                        {
                            json.Append("\"held_mode_submit\":" + dr["heldmode"].ToString().ToLower() + ",");
                        }
                        else
                        {
                            json.Append("\"held_mode_submit\":" + "\"\"" + ",");
                        }

                        // description is the last member of basic, so neither branch adds a
                        // trailing comma.
                        if(!DBNull.Value.Equals(dr["descript"]))
                        {
                            json.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["descript"].ToString())) + "\"");
                        }
                        else
                        {
                            json.Append("\"description\":\"" + "" + "\"");
                        }

                        // Closes basic; security follows.
                        json.Append("},");

                        json.Append("\"security\": {");
                        // The security option is chosen from two flags and is written only when
                        // both columns are non-null. Neither default user nor password gives "1",
                        // default user without password gives "2", and a password without default
                        // user gives "3".
                        if(!DBNull.Value.Equals(dr["use_default_user"]) && !DBNull.Value.Equals(dr["has_password"]))
                        {
                            // Both flags are read through Convert.ToBoolean, so the columns may
                            // hold booleans or any other value that converts to a boolean.
                            if(!(Convert.ToBoolean(dr["use_default_user"])) && !(Convert.ToBoolean(dr["has_password"])))
                            {
                                json.Append("\"option\":\"1\",");
                            }
                            
                            else if((Convert.ToBoolean(dr["use_default_user"])) && !(Convert.ToBoolean(dr["has_password"])))
                            {
                                json.Append("\"option\":\"2\",");
                            }
                            
                            else if(!(Convert.ToBoolean(dr["use_default_user"])) && (Convert.ToBoolean(dr["has_password"])))
                            {
                                json.Append("\"option\":\"3\",");
                            }
                        }
                        else
                        {
                            // When either flag is null, the option is the number 0 rather than a
                            // quoted string.
                            json.Append("\"option\":0,");
                        }

                         // Username and domain follow the same replace-then-escape path as the
                         // other free-text fields, with an empty string for null.
                         if(!DBNull.Value.Equals(dr["username"]))
                        {
                            json.Append("\"username\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["username"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"username\":\"" + "" + "\",");
                        }

                        if(!DBNull.Value.Equals(dr["domain"]))
                        {
                            json.Append("\"domain\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["domain"].ToString())) + "\",");
                        }
                        else
                        {
                            json.Append("\"domain\":\"" + "" + "\",");
                        }

                        // The stored password is decoded by C6060_DecodeProfilePassword and the
                        // decoded text, escaped, is what goes into the JSON. It is the last member
                        // of security, so no comma follows.
                        if(!DBNull.Value.Equals(dr["password"]))
                        {
                            enc = new Encryption();
                            json.Append("\"password\":\"" + L1000_EscapeJsonString(enc.C6060_DecodeProfilePassword(dr["password"].ToString())) + "\"");
                        }
                        else
                        {
                            json.Append("\"password\":\"" + "" + "\"");
                        }
                        // Closes security; server_group follows.
                        json.Append("},");

                        // server_group lists the queues the job may run on and the affinity option
                        // used to pick one.
                        json.Append("\"server_group\": {");
                            if(!DBNull.Value.Equals(dr["queues"]))
                            {
                                // The queue column holds several names separated by "<br />". Each
                                // marker becomes a closing quote, a comma and an opening quote,
                                // turning one string into an array of strings. For example, Q1<br
                                // />Q2 becomes ["Q1","Q2"]. The replacement runs on the escaped
                                // text, so the marker must come through the escape unchanged.
                                json.Append("\"server_queues\": [\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["queues"].ToString())).Replace("<br />", "\",\"") +"\"],");
                            }
                            else
                            {
                                // A null queue column gives an empty array, not an array holding
                                // one empty string.
                                json.Append("\"server_queues\": [" +"],");
                            }
                            
                            // The affinity value is quoted but not escaped. It is the last member
                            // of server_group.
                            if(!DBNull.Value.Equals(dr["queue_select_option"]))
                            {
                                json.Append("\"affinity\":\"" + dr["queue_select_option"].ToString() + "\"");
                            }
                            else
                            {
                                json.Append("\"affinity\":\"\"");
                            }
                        json.Append("},");

                        // The limits section holds the execution and CPU time limits, the
                        // run-count window, four lateness or overrun notifications and, when the
                        // schema has them, the held, cancelled and changed alerts.
                        json.Append("\"limits\": {");

                            json.Append("\"execution\": {");
                                // Each enabled flag is the lowercased column text, so a boolean
                                // becomes true or false; a null gives the number 0.
                                if(!DBNull.Value.Equals(dr["execute_time_limit"]))
                                {
                                    json.Append("\"enabled\":" + dr["execute_time_limit"].ToString().ToLower() + ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0," );
                                }
                                
                                // Hours and minutes are written as unquoted numbers with 0 for
                                // null. mins is the last member, so it takes no comma.
                                if(!DBNull.Value.Equals(dr["execute_time_limit_hour"]))
                                {
                                    json.Append("\"hours\":" + dr["execute_time_limit_hour"].ToString()+ ",");
                                }
                                else
                                {
                                    json.Append("\"hours\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["execute_time_limit_minute"]))
                                {
                                    json.Append("\"mins\":" + dr["execute_time_limit_minute"].ToString());
                                }
                                else
                                {
                                    json.Append("\"mins\":0");
                                }
                            json.Append("},");

                            // The CPU limit mirrors the execution limit: an enabled flag, hours
                            // and mins, with 0 for each null.
                            json.Append("\"cpu\": {");
                                if(!DBNull.Value.Equals(dr["execute_cputime_limit"]))
                                {
                                    json.Append("\"enabled\":" + dr["execute_cputime_limit"].ToString().ToLower() + ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0,");
                                }

                                if(!DBNull.Value.Equals(dr["execute_cputime_limit_hour"]))
                                {
                                    json.Append("\"hours\":" + dr["execute_cputime_limit_hour"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"hours\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["execute_cputime_limit_minute"]))
                                {
                                    json.Append("\"mins\":" + dr["execute_cputime_limit_minute"].ToString() );
                                }
                                else
                                {
                                    json.Append("\"mins\":" + "0" );
                                }
                            json.Append("},");

                            // running_job limits how many times the job may run within a date
                            // window.
                            json.Append("\"running_job\": {");
                            // enabled is true only when the count column is non-null and its value
                            // parses to more than zero. For example, 3 gives true and 0 gives the
                            // number 0. The value is parsed from its text by Convert.ToInt32.
                            if(!DBNull.Value.Equals(dr["limit_running_job_times"]) && Convert.ToInt32(dr["limit_running_job_times"].ToString())>0)
                            {
                                json.Append("\"enabled\":true,");
                            }
                            else
                            {
                                json.Append("\"enabled\":0,");
                            }
                                // The raw count is written as a number even when it is 0 or
                                // negative; only a null falls back to 0.
                                if(!DBNull.Value.Equals(dr["limit_running_job_times"]))
                                {
                                    json.Append("\"count\":" + dr["limit_running_job_times"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"count\":0,");
                                }

                                // The stored start date is used only when it exists and the run
                                // count is above zero. Only the first 11 characters of the
                                // formatted date are kept, then trimmed.
                                if(!DBNull.Value.Equals(dr["limit_running_job_startdate"]) && Convert.ToInt32(dr["limit_running_job_times"].ToString())>0)
                                {
                                    json.Append("\"start\":\"" + L1140_FormatDate(dr["limit_running_job_startdate"]).Substring(0,11).Trim() + "\",");
                                }
                                else
                                {
                                    // Otherwise the start defaults to the current date, cut to the
                                    // same 11 characters but not trimmed.
                                    json.Append("\"start\":\"" + L1140_FormatDate(DateTime.Now).Substring(0,11) + "\",");
                                }
                                
                                // The end date follows the same rule as the start, without the
                                // trim.
                                if(!DBNull.Value.Equals(dr["limit_running_job_enddate"]) && Convert.ToInt32(dr["limit_running_job_times"].ToString())>0)
                                {
                                    json.Append("\"end\":\"" + L1140_FormatDate(dr["limit_running_job_enddate"]).Substring(0,11) + "\",");
                                }
                                else
                                {
                                    // The default end is one month after the current date. For
                                    // example, the 15th of one month gives the 15th of the next,
                                    // as AddMonths does.
                                    json.Append("\"end\":\"" + L1140_FormatDate(DateTime.Now.AddMonths(1)).Substring(0,11) + "\",");
                                }

                                // ignore_year is the last member of running_job, so neither branch
                                // appends a comma.
                                if(!DBNull.Value.Equals(dr["limit_running_job_ignore_year"]))
                                {
                                    json.Append("\"ignore_year\":" + dr["limit_running_job_ignore_year"].ToString().ToLower() );
                                }
                                else
                                {
                                    json.Append("\"ignore_year\":0" );
                                }
                            json.Append("},");

                            // notify_more_runs configures an alert when the job's runs pass a time
                            // limit given in hours and minutes.
                            json.Append("\"notify_more_runs\": {");
                            if(!DBNull.Value.Equals(dr["notify_when_runs_over_limit"]))
                            {
                                json.Append("\"enabled\":" + dr["notify_when_runs_over_limit"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"enabled\":0,");
                            }
                            
                                if(!DBNull.Value.Equals(dr["job_runs_limit_hour"]))
                                {
                                    json.Append("\"hours\":" + dr["job_runs_limit_hour"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"hours\":0,");
                                }
                            

                                if(!DBNull.Value.Equals(dr["job_runs_limit_minute"]))
                                {
                                    json.Append("\"mins\":" + dr["job_runs_limit_minute"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"mins\":0,");
                                }
                                
                                // The alert text is escaped; a null gives an empty string.
                                if(!DBNull.Value.Equals(dr["alert_when_runs_over_limit"]))
                                {
                                    json.Append("\"alert\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_runs_over_limit"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert\":\"" + "" + "\",");
                                }
                                
                                // The key and is "1" only when the column's text is exactly True,
                                // which is how a boolean true prints; any other value, including
                                // False, gives an empty string. It is the last member of this
                                // object.
                                if(!DBNull.Value.Equals(dr["abend_when_runs_over_limit"]))
                                {
                                    json.Append("\"and\":\"" + (dr["abend_when_runs_over_limit"].ToString() == "True"? "1":"").ToString()  + "\"");
                                }
                                else
                                {
                                    json.Append("\"and\":\"" + "" + "\"");
                                }
                            json.Append("},");

                            // notify_late uses the same shape and rules as notify_more_runs, built
                            // from the job_late columns.
                            json.Append("\"notify_late\": {");
                                if(!DBNull.Value.Equals(dr["job_late_limit"]))
                                {
                                    json.Append("\"enabled\":" + dr["job_late_limit"].ToString().ToLower() + ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["job_late_hour"]))
                                {
                                    json.Append("\"hours\":" + dr["job_late_hour"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"hours\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["job_late_minute"]))
                                {
                                    json.Append("\"mins\":" + dr["job_late_minute"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"mins\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["alert_when_job_late"]))
                                {
                                    json.Append("\"alert\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_job_late"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert\":\"" + "" + "\",");
                                }
                                
                                // Same True-to-"1" mapping as the other and keys.
                                if(!DBNull.Value.Equals(dr["abend_when_job_late"]))
                                {
                                    json.Append("\"and\":\"" + (dr["abend_when_job_late"].ToString() == "True"? "1":"").ToString() + "\"");
                                }
                                else
                                {
                                    json.Append("\"and\":\"" + "" + "\"");
                                }
                            json.Append("},");

                            
                            // notify_not_start replaces hours and mins with a single time string
                            // produced by L2033_GetFormattedTime from the stored minute value.
                            json.Append("\"notify_not_start\": {");
                                if(!DBNull.Value.Equals(dr["job_start_late_limit"]))
                                {
                                    json.Append("\"enabled\":" + dr["job_start_late_limit"].ToString().ToLower() + ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0,");
                                }

                                if(!DBNull.Value.Equals(dr["job_start_late_minute"]))
                                {
                                    json.Append("\"time\":\"" + L2033_GetFormattedTime(dr["job_start_late_minute"].ToString()) + "\",");
                                }
                                else
                                {
                                    // A null minute value gives the fixed time 00:00.
                                    json.Append("\"time\":\"00:00\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_start_late"]))
                                {
                                    json.Append("\"alert\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_job_start_late"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert\":\"" + "" + "\",");
                                }
                                
                                if(!DBNull.Value.Equals(dr["abend_when_job_start_late"]))
                                {
                                    json.Append("\"and\":\"" + (dr["abend_when_job_start_late"].ToString() == "True"? "1":"").ToString()+ "\"");
                                }
                                else
                                {
                                    json.Append("\"and\":\"" + "" + "\"");
                                }
                            json.Append("},");

                            // notify_not_end mirrors notify_not_start, using the job_end_late
                            // columns.
                            json.Append("\"notify_not_end\": {");
                                if(!DBNull.Value.Equals(dr["job_end_late_limit"]))
                                {
                                    json.Append("\"enabled\":" + dr["job_end_late_limit"].ToString().ToLower()+ ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0,");
                                }
                                
                                if(!DBNull.Value.Equals(dr["job_end_late_minute"]))
                                {
                                    // The end-late minute value is formatted by the same helper as
                                    // the start-late one.
                                    json.Append("\"time\":\"" + L2033_GetFormattedTime(dr["job_end_late_minute"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"time\":\"00:00\",");
                                }
                                
                                if(!DBNull.Value.Equals(dr["alert_when_job_end_late"]))
                                {
                                    json.Append("\"alert\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_job_end_late"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert\":\"" + "" + "\",");
                                }
                                
                                if(!DBNull.Value.Equals(dr["abend_when_job_end_late"]))
                                {
                                    json.Append("\"and\":\"" + (dr["abend_when_job_end_late"].ToString() == "True"? "1":"").ToString() +"\"");
                                }
                                else
                                {
                                    json.Append("\"and\":\"" + "" + "\"");
                                }
                            
                            // notify_not_end closes without a comma, because the held, cancelled
                            // and changed alerts below are optional; they add their own leading
                            // comma.
                            json.Append("}");

                            // The three extra alert fields are emitted only when
                            // L2250_HasAlertWhenJobHeldFieldExists reports true, so the columns
                            // are read only in that case. The leading comma is added only here, so
                            // limits stays valid JSON either way.
                            if(L2250_HasAlertWhenJobHeldFieldExists())
                            {
                                json.Append(",");
                                if(!DBNull.Value.Equals(dr["alert_when_job_held"].ToString()))
                                {
                                    // The held alert is escaped but, unlike most alert texts, not
                                    // passed through L1000_ReplaceDoubleQuote.
                                    json.Append("\"notify_when_held\": \"" + L1000_EscapeJsonString(dr["alert_when_job_held"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"notify_when_held\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_cancelled"].ToString()))
                                {
                                    json.Append("\"notify_when_cancelled\": \"" + L1000_EscapeJsonString(dr["alert_when_job_cancelled"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"notify_when_cancelled\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_changed"].ToString()))
                                {
                                    // notify_when_change is the last optional member, so it has no
                                    // trailing comma.
                                    json.Append("\"notify_when_change\": \"" + L1000_EscapeJsonString(dr["alert_when_job_changed"].ToString()) + "\"");
                                }
                                else
                                {
                                    json.Append("\"notify_when_change\":\"" + "" + "\"");
                                }
                            }
                        // Closes limits; advanced follows.
                        json.Append("},");

                        // The advanced section holds per-job flags, environment strings and the
                        // pre- and post-job script lists.
                        json.Append("\"advanced\": {");
                            // The one-job-at-a-time flag is the lowercased column text, or 0 for
                            // null.
                            if(!DBNull.Value.Equals(dr["limit_running_job_instance"]))
                            {
                                json.Append("\"one_job_at_a_time\":" + dr["limit_running_job_instance"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"one_job_at_a_time\":" + "0"+ ",");
                            }

                            if(!DBNull.Value.Equals(dr["world_read"]))
                            {
                                // The read-protect flag is the inverse of world_read. For example,
                                // world_read true gives false and world_read false gives true. A
                                // null gives 0.
                                json.Append("\"everyone_read_protect\":" +((Convert.ToBoolean(dr["world_read"]) ? 0: 1) == 1).ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"everyone_read_protect\":" + "0"+ ",");
                            }

                            if(!DBNull.Value.Equals(dr["world_control"]))
                            {
                                // The full-protect flag is the inverse of world_control, computed
                                // the same way as the read-protect flag.
                                json.Append("\"everyone_full_protect\":" +((Convert.ToBoolean(dr["world_control"]) ? 0: 1) == 1).ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"everyone_full_protect\":0,");
                            }

                            // The keyboard-abort and message-box-abort flags are written from
                            // their columns as lowercase literals, with 0 for null.
                            if(!DBNull.Value.Equals(dr["detect_io_input"]))
                            {
                                json.Append("\"abort_keyboard\":" + dr["detect_io_input"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"abort_keyboard\":0,");
                            }

                            if(!DBNull.Value.Equals(dr["detect_msgbox"]))
                            {
                                json.Append("\"abort_msgbox\":" + dr["detect_msgbox"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"abort_msgbox\":0,");
                            }

                            // no_job_monitor is converted to a 16-bit integer and written as a
                            // number. A boolean gives 1 or 0. A null gives an empty array.
                            if(!DBNull.Value.Equals(dr["no_job_monitor"]))
                            {
                                json.Append("\"action_monitor\":" + Convert.ToInt16(dr["no_job_monitor"]) + ",");
                            }
                            else
                            {
                                json.Append("\"action_monitor\":[],");
                            }

                            // Both exit-code-file flags follow the lowercase-literal rule, with 0
                            // for null.
                            if(!DBNull.Value.Equals(dr["use_exitcode_file"]))
                            {
                                json.Append("\"use_exit_code_file\":" + dr["use_exitcode_file"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"use_exit_code_file\":0,");
                            }

                            if(!DBNull.Value.Equals(dr["keep_exitcode_file"]))
                            {
                                json.Append("\"dont_delete_exit_code_file\":" + dr["keep_exitcode_file"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"dont_delete_exit_code_file\":0,");
                            }

                            // The event-log flag is written as a lowercase literal, with 0 for
                            // null.
                            if(!DBNull.Value.Equals(dr["report_eventlog"]))
                            {
                                json.Append("\"write_windows_log\":" + dr["report_eventlog"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"write_windows_log\":0,");
                            }

                            // Environment strings stay a single escaped string; they are not split
                            // on the <br /> marker.
                            if(!DBNull.Value.Equals(dr["environment_strings"]))
                            {
                                json.Append("\"environment_strings\": \"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["environment_strings"].ToString())) + "\",");
                            }
                            else
                            {
                                json.Append("\"environment_strings\": \"" + "" + "\",");
                            }

                            // Script lists are split on "<br />" into arrays, the same way as the
                            // queues. They are escaped but not passed through
                            // L1000_ReplaceDoubleQuote. A null gives an empty array.
                            if(!DBNull.Value.Equals(dr["job_prescript"]))
                            {
                                json.Append("\"pre_job_scripts\": [\"" + L1000_EscapeJsonString(dr["job_prescript"].ToString()).Replace("<br />", "\",\"") + "\"],");
                            }
                            else
                            {
                                json.Append("\"pre_job_scripts\": []" + ",");
                            }

                            if(!DBNull.Value.Equals(dr["job_postscript"]))
                            {
                                // post_job_scripts is the last member of advanced, so it has no
                                // trailing comma.
                                json.Append("\"post_job_scripts\": [\"" + L1000_EscapeJsonString(dr["job_postscript"].ToString()).Replace("<br />", "\",\"") + "\"]");
                            }
                            else
                            {
                                json.Append("\"post_job_scripts\": []");
                            }

                        // Closes advanced; dependencies follows.
                        json.Append("},");

                        
                        // dependencies holds three sub-objects, file, job and odbc. Each has a
                        // dependency list, a log message frequency, three alert texts and a
                        // time_limits object.
                        json.Append("\"dependencies\": {");

                            json.Append("\"file\": {");

                                // File dependencies are split on "<br />" after replace and
                                // escape. For example, a<br />b becomes ["a","b"].
                                if(!DBNull.Value.Equals(dr["file_dependency"]))
                                {
                                    json.Append("\"dependencies\":[\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["file_dependency"].ToString())).Replace("<br />", "\",\"") + "\"],");
                                }
                                else
                                {
                                    json.Append("\"dependencies\":[" +"],");
                                }

                                // The frequency is written as an unquoted number, with 0 for null.
                                if(!DBNull.Value.Equals(dr["file_dep_check_log_msg_seconds"]))
                                {
                                    json.Append("\"log_msg_frequency\":" + dr["file_dep_check_log_msg_seconds"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"log_msg_frequency\":" + "0" +",");
                                }

                                // Each alert text is escaped and written, with an empty string for
                                // null.
                                if(!DBNull.Value.Equals(dr["alert_when_file_dep_check_1st_unmet"]))
                                {
                                    json.Append("\"alert_first_unmet\":\"" + L1000_EscapeJsonString(dr["alert_when_file_dep_check_1st_unmet"].ToString())+ "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_unmet\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_file_dep_check_1st_fails"]))
                                {
                                    json.Append("\"alert_first_error\":\"" + L1000_EscapeJsonString(dr["alert_when_file_dep_check_1st_fails"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_error\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_file_dep_check_satisfied"]))
                                {
                                    json.Append("\"alert_satisfied\":\"" + L1000_EscapeJsonString(dr["alert_when_file_dep_check_satisfied"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_satisfied\":\"" + "" + "\",");
                                }

                                // time_limits reads one column twice: a stored -1 means no limit.
                                json.Append("\"time_limits\": {");
                                    if(!DBNull.Value.Equals(dr["file_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        // enabled is false when the stored maximum is -1 and true
                                        // otherwise. For example, -1 gives false and 300 gives
                                        // true.
                                        json.Append("\"enabled\":" + (((Convert.ToInt32(dr["file_dep_check_max_seconds_to_satisfy"]) == -1) ? 0 : 1) == 1).ToString().ToLower()+ ",");
                                    }
                                    else
                                    {
                                        json.Append("\"enabled\":0,");
                                    }

                                    if(!DBNull.Value.Equals(dr["file_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        // max_time_to_satisfy turns -1 into 0 and otherwise passes
                                        // the stored value through. For example, -1 gives 0 and
                                        // 300 gives 300.
                                        json.Append("\"max_time_to_satisfy\":" + ((Convert.ToInt32(dr["file_dep_check_max_seconds_to_satisfy"]) == -1) ? "0" : dr["file_dep_check_max_seconds_to_satisfy"].ToString()) + ",");
                                    }
                                    else
                                    {
                                        json.Append("\"max_time_to_satisfy\":" + "0" + ",");
                                    }
                                    
                                    if(!DBNull.Value.Equals(dr["file_dep_check_exit_code_if_not_satisfied"]))
                                    {
                                        // exit_code is the last member of time_limits.
                                        json.Append("\"exit_code\":" + dr["file_dep_check_exit_code_if_not_satisfied"].ToString());
                                    }
                                    else
                                    {
                                        json.Append("\"exit_code\":0");
                                    }
                                // Closes time_limits, then the file object, which takes a comma
                                // because job follows.
                                json.Append("}");
                            json.Append("},");

                            // Job dependencies use the same layout as file dependencies, except
                            // that the list is escaped without L1000_ReplaceDoubleQuote.
                            json.Append("\"job\": {");
                                if(!DBNull.Value.Equals(dr["job_dependency"]))
                                {
                                    json.Append("\"dependencies\":[\"" + L1000_EscapeJsonString(dr["job_dependency"].ToString()).Replace("<br />", "\",\"") + "\"],");
                                }
                                else
                                {
                                    json.Append("\"dependencies\":[" + "],");
                                }

                                if(!DBNull.Value.Equals(dr["job_dep_check_log_msg_seconds"]))
                                {
                                    json.Append("\"log_msg_frequency\":" + dr["job_dep_check_log_msg_seconds"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"log_msg_frequency\":" + "0" + ",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_dep_check_1st_unmet"]))
                                {
                                    json.Append("\"alert_first_unmet\":\"" + L1000_EscapeJsonString(dr["alert_when_job_dep_check_1st_unmet"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_unmet\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_dep_check_1st_fails"]))
                                {
                                    json.Append("\"alert_first_error\":\"" + L1000_EscapeJsonString(dr["alert_when_job_dep_check_1st_fails"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_error\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_dep_check_satisfied"]))
                                {
                                    json.Append("\"alert_satisfied\":\"" + L1000_EscapeJsonString(dr["alert_when_job_dep_check_satisfied"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_satisfied\":\"" + "" + "\",");
                                }

                                json.Append("\"time_limits\": {");
                                    // Same -1 rule as the file limits. For example, 600 gives
                                    // enabled true and max 600.
                                    if(!DBNull.Value.Equals(dr["job_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        json.Append("\"enabled\":" + (((Convert.ToInt32(dr["job_dep_check_max_seconds_to_satisfy"]) == -1) ? 0 : 1) == 1).ToString().ToLower()+ ",");
                                    }
                                    else
                                    {
                                        json.Append("\"enabled\":0,");
                                    }

                                    if(!DBNull.Value.Equals(dr["job_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        json.Append("\"max_time_to_satisfy\":" + ((Convert.ToInt32(dr["job_dep_check_max_seconds_to_satisfy"]) == -1) ? "0" : dr["job_dep_check_max_seconds_to_satisfy"].ToString()) + ",");
                                    }
                                    else
                                    {
                                        json.Append("\"max_time_to_satisfy\":" + "0" + ",");
                                    }

                                    if(!DBNull.Value.Equals(dr["job_dep_check_exit_code_if_not_satisfied"]))
                                    {
                                        json.Append("\"exit_code\":" + dr["job_dep_check_exit_code_if_not_satisfied"].ToString());
                                    }
                                    else
                                    {
                                        json.Append("\"exit_code\":" + "0");
                                    }
                                // Closes job's time_limits, then job itself with a comma because
                                // odbc follows.
                                json.Append("}");

                            json.Append("},");

                            // ODBC dependencies add a data source, a SQL statement and a
                            // result-check option, with a first value, to the common layout.
                            json.Append("\"odbc\": {");
                                if(!DBNull.Value.Equals(dr["odbc_dependency"]))
                                {
                                    // ODBC dependency entries are split on "<br />" after replace
                                    // and escape, as the file list is.
                                    json.Append("\"dependencies\": [\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["odbc_dependency"].ToString())).Replace("<br />", "\",\"") + "\"],");
                                }
                                else
                                {
                                    json.Append("\"dependencies\": [" + "],");
                                }

                                if(!DBNull.Value.Equals(dr["odbc_source"]))
                                {
                                    json.Append("\"data_source\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["odbc_source"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"data_source\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["odbc_sql"]))
                                {
                                    // The SQL text is passed through replace and escape so it can
                                    // sit in one JSON string.
                                    json.Append("\"sql_statement\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["odbc_sql"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"sql_statement\":\"" + "" + "\",");
                                }

                                // The check option is quoted but not escaped when present. A null
                                // gives an unquoted 0; the char '0' concatenates as the text 0.
                                if(!DBNull.Value.Equals(dr["odbc_checkrow_option"]))
                                {
                                    json.Append("\"check_result_option\":\"" + dr["odbc_checkrow_option"].ToString() + "\",");
                                }
                                else
                                {
                                    json.Append("\"check_result_option\":" + '0' + ",");
                                }

                                // The first value for the result check is an unquoted number, with
                                // 0 for null.
                                if(!DBNull.Value.Equals(dr["odbc_checkrow_count"]))
                                {
                                    json.Append("\"check_result_option_first_value\":" + dr["odbc_checkrow_count"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"check_result_option_first_value\":" + "0" + ",");
                                }

                                if(!DBNull.Value.Equals(dr["odbc_dep_check_log_msg_seconds"]))
                                {
                                    json.Append("\"log_msg_frequency\":" + dr["odbc_dep_check_log_msg_seconds"].ToString() + ",");
                                }
                                else
                                {
                                    json.Append("\"log_msg_frequency\":" + "0" + ",");
                                }
                                
                                if(!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_1st_unmet"]))
                                {
                                    json.Append("\"alert_first_unmet\":\"" + L1000_EscapeJsonString(dr["alert_when_odbc_dep_check_1st_unmet"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_unmet\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_1st_fails"]))
                                {
                                    json.Append("\"alert_first_error\":\"" + L1000_EscapeJsonString(dr["alert_when_odbc_dep_check_1st_fails"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_first_error\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_odbc_dep_check_satisfied"]))
                                {
                                    json.Append("\"alert_satisfied\":\"" + L1000_EscapeJsonString(dr["alert_when_odbc_dep_check_satisfied"].ToString()) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alert_satisfied\":\"" + "" + "\",");
                                }

                                json.Append("\"time_limits\": {");
                                    // Here enabled compares the column's text with "-1" and writes
                                    // the number 0 or 1, not the true or false literals used for
                                    // file and job. For example, -1 gives 0 and 120 gives 1.
                                    if(!DBNull.Value.Equals(dr["odbc_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        json.Append("\"enabled\":" + (dr["odbc_dep_check_max_seconds_to_satisfy"].ToString() == "-1" ? "0" : "1") + ",");
                                    }
                                    else
                                    {
                                        json.Append("\"enabled\":0,");
                                    }

                                    if(!DBNull.Value.Equals(dr["odbc_dep_check_max_seconds_to_satisfy"]))
                                    {
                                        // Same -1-to-0 rule as the other max_time_to_satisfy
                                        // fields.
                                        json.Append("\"max_time_to_satisfy\":" + ((Convert.ToInt32(dr["odbc_dep_check_max_seconds_to_satisfy"]) == -1) ? "0" : dr["odbc_dep_check_max_seconds_to_satisfy"].ToString()) + ",");
                                    }
                                    else
                                    {
                                        json.Append("\"max_time_to_satisfy\":" + "0" + ",");
                                    }

                                    if(!DBNull.Value.Equals(dr["odbc_dep_check_exit_code_if_not_satisfied"]))
                                    {
                                        json.Append("\"exit_code\":" + dr["odbc_dep_check_exit_code_if_not_satisfied"].ToString());
                                    }
                                    else
                                    {
                                        json.Append("\"exit_code\":" + "0");
                                    }
                                // Closes odbc's time_limits and then odbc itself; odbc is the last
                                // dependency kind, so no comma follows.
                                json.Append("}");
                            json.Append("}");

                        // Closes dependencies; post_job follows.
                        json.Append("},");

                        // post_job holds the exit-code handling list and the start and error
                        // notifications.
                        json.Append("\"post_job\": {");
                            if(!DBNull.Value.Equals(dr["exit_code_handling"]))
                            {
                                // Exit-code handling rules are split on "<br />" into an array of
                                // escaped strings, with an empty array for null.
                                json.Append("\"exit_code_handling\": [\"" + L1000_EscapeJsonString(dr["exit_code_handling"].ToString()).Replace("<br />", "\",\"") + "\"],");
                            }
                            else
                            {
                                json.Append("\"exit_code_handling\": [" + "],");
                            }

                            json.Append("\"notify_job_starts\": {");
                                // notify_job_starts has an enabled flag plus alert and job texts,
                                // each replaced and escaped.
                                if(!DBNull.Value.Equals(dr["notify_when_job_start"]))
                                {
                                    json.Append("\"enabled\":" + dr["notify_when_job_start"].ToString().ToLower() + ",");
                                }
                                else
                                {
                                    json.Append("\"enabled\":0,");
                                }

                                if(!DBNull.Value.Equals(dr["alert_when_job_start"]))
                                {
                                    json.Append("\"alerts\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_job_start"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alerts\":\"" + "" + "\",");
                                }

                                if(!DBNull.Value.Equals(dr["js_when_job_start"]))
                                {
                                    // jobs is the last member of notify_job_starts, so no comma
                                    // follows it.
                                    json.Append("\"jobs\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["js_when_job_start"].ToString())) + "\"" );
                                }
                                else
                                {
                                    json.Append("\"jobs\":\"" + "" + "\"");
                                }
                            json.Append("},");

                            json.Append("\"notify_error\": {");
                            // notify_error mirrors notify_job_starts, using the abend columns.
                            if(!DBNull.Value.Equals(dr["notify_when_job_abend"]))
                            {
                                json.Append("\"enabled\":" + dr["notify_when_job_abend"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"enabled\":0,");
                            }
                            
                                if(!DBNull.Value.Equals(dr["alert_when_job_abend"]))
                                {
                                    json.Append("\"alerts\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["alert_when_job_abend"].ToString())) + "\",");
                                }
                                else
                                {
                                    json.Append("\"alerts\":\"" + "" + "\",");
                                }
                                
                                if(!DBNull.Value.Equals(dr["js_when_job_abend"]))
                                {
                                    json.Append("\"jobs\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["js_when_job_abend"].ToString())) +  "\"" );
                                }
                                else
                                {
                                    json.Append("\"jobs\":\"" + ""+ "\"" );
                                }
                            // Closes notify_error and then post_job, which takes a comma because
                            // schedule follows.
                            json.Append("}");

                        json.Append("},");

                        // SCHEDULE
                        json.Append("\"schedule\": {");

                            // use_job_schedule is read without a null check, lowercased and
                            // written unquoted.
                            json.Append("\"use_job_schedule\":" + dr["use_job_schedule"].ToString().ToLower() + ",");

                            //schedules
                            string scheduleDescription;
                            // Table 1 must exist here; its rows are the job's schedules.
                            if(ds.Tables[1].Rows.Count>0)
                            {
                                foreach(DataRow row in ds.Tables[1].Rows)
                                {
                                    // New Schedule
                                    if(schedulejson.Length>0)
                                    {
                                        // A comma is added before every schedule except the first.
                                        // For example, three rows give A,B,C.
                                        schedulejson.Append(",");
                                    }

                                    // Each row is turned into its JSON text by
                                    // L2033_GetDataBaseTableRowAsString and appended as it is.
                                    scheduleDescription = L2033_GetDataBaseTableRowAsString(row);
                                    schedulejson.Append(scheduleDescription);
                                    // END New Schedule

                                }
                            }
                            // The collected schedules are written only when the cell's value
                            // equals the boolean true. A non-boolean cell, such as the integer 1,
                            // compares unequal and gives an empty list even when table 1 has rows.
                            if(dr["use_job_schedule"].Equals(true))
                            {
                                // schedulejson is converted to text by the concatenation, and the
                                // square brackets turn it into a JSON array.
                                json.Append("\"schedules\": [" + schedulejson + "]," );
                            }
                            else
                            {
                                json.Append("\"schedules\": [],");
                            }
                            

                            if(!DBNull.Value.Equals(dr["timezone"]))
                            {
                                json.Append("\"timezone_option\":\"" + dr["timezone"].ToString() + "\",");
                            }
                            else
                            {
                                // A null timezone gives the quoted text "0", because the integer 0
                                // is concatenated between quotes.
                                json.Append("\"timezone_option\":\"" + 0 + "\",");
                            }

                            // The batch server name is escaped and quoted under the key
                            // timezone_server, with an empty string for null.
                            if(!DBNull.Value.Equals(dr["batch_server"]))
                            {
                                json.Append("\"timezone_server\":\"" + L1000_EscapeJsonString(dr["batch_server"].ToString()) + "\",");
                            }
                            else
                            {
                                json.Append("\"timezone_server\":" + "\"\"" +",");
                            }

                            // The column testmode is written under include_in_rollover as a
                            // lowercase literal, with 0 for null.
                            if(!DBNull.Value.Equals(dr["testmode"]))
                            {
                                json.Append("\"include_in_rollover\":" + dr["testmode"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"include_in_rollover\":" + "0" + ",");
                            }

                            // The two rollover and purge flags follow the lowercase-literal rule,
                            // with 0 for null.
                            if(!DBNull.Value.Equals(dr["purge_wait_when_rollover"]))
                            {
                                json.Append("\"rollover_on_not_start\":" + dr["purge_wait_when_rollover"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"rollover_on_not_start\":" + "0" + ",");
                            }

                            if(!DBNull.Value.Equals(dr["purge_old_instance"]))
                            {
                                json.Append("\"purge_on_not_start\":" + dr["purge_old_instance"].ToString().ToLower() + ",");
                            }
                            else
                            {
                                json.Append("\"purge_on_not_start\":" + "0" + ",");
                            }

                            if(!DBNull.Value.Equals(dr["purge_old_adhoc_instance"]))
                            {
                                // purge_on_adhoc_not_start is the last member of schedule, so no
                                // comma follows.
                                json.Append("\"purge_on_adhoc_not_start\":" + dr["purge_old_adhoc_instance"].ToString().ToLower() );
                            }
                            else
                            {
                                json.Append("\"purge_on_adhoc_not_start\":" + "0" );
                            }

                        // Closes schedule with a comma because settings follows.
                        json.Append("},");

                        // settings is always written as an empty array, and it is the last member
                        // of the root object.
                        json.Append("\"settings\":[]");

                    // Closes the root object opened at the start of the row's output.
                    json.Append("}");
                }
            }
        }
    }
    catch (Exception Ex)
    {
        // The exception is logged at the low level and swallowed. The method still reaches the
        // return, giving whatever text was appended before the failure.
        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Ex, "Error in L2033_GetJobDefinitionAsJson");
    }
    finally
    {
        // Clears the local references after both the success and the error paths; the JSON builder
        // is kept because it is still needed for the return.
        ds = null;
        enc = null;
    }
    
    // json is created first inside the try, so it is non-null here whenever the method reaches
    // this line.
    return json.ToString();
}
}
