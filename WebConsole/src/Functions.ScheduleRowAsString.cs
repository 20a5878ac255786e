/*
 * Builds a readable one-line description of a schedule row and returns it inside a JSON object
 * string together with the row's key, rank and date range. Each column is read only when it is not
 * DBNull, and the description is put together in a fixed order: start time, schedule type,
 * repetition and its limit, then the start and stop dates. Date text comes from L1140_FormatDate
 * and is cut by position, so the output depends on that method's format. L1000_EscapeJsonString
 * escapes only the two string fields of the JSON. A null row or any exception yields an empty
 * string.
 */
using System;
using System.Collections.Generic;
using System.Web;
using System.Data;
using System.Text;
using System.Globalization;

public partial class Functions
{
    #region Function L2033_GetDataBaseTableRowAsString
    /// <summary>
    /// This function describes a schedule row and returns it as a JSON string
    /// </summary>
    /// <param name="IN_objRow"></param>
    /// <returns></returns>
    public string L2033_GetDataBaseTableRowAsString(DataRow IN_objRow)
    {
        // Writes an entry trace at the internals log level before any row access, so the call is
        // recorded even when the row later fails.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetDataBaseTableRowAsString");
        // Main variables
        DataRow objRow = null;

        StringBuilder objStringBuilderResult = null;
        // Holds the repetition count for the unit wording below; it stays 0 when repetition is
        // DBNull, which makes the unit plural.
        int repetition = 0;
        // Index 0 is Monday, which matches the lowest bit of weekdays_bitmap; weekday_of_month
        // also indexes this array, so 0 to 6 map to Mon to Sun.
        string[] arrWeekday = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
        // number_weekday indexes this array, so only 0 to 3 (First to Fourth) are accepted; any
        // other value throws and is handled by the catch block.
        string[] arrNumWeekday = { "First", "Second", "Third", "Fourth" };
        // Index 0 is January, which matches the lowest bit of months_bitmap.
        string[] arrMonth = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        List<string> lstarrWeekday = new List<string>();
        List<string> lstarrMonth = new List<string>();
        string scheduleType = string.Empty;
        string strRank = string.Empty;
        string strFullDate = string.Empty;
        string resultStr = string.Empty;
        string output = string.Empty;
        bool ignoreYear = false;


        try
        {
            // Any exception from here on, including a missing column, is caught below, and the
            // method returns the empty string.
            objRow = IN_objRow;
            objStringBuilderResult = new StringBuilder();

            // With a null row, nothing is built and the method returns the empty string.
            if (!(objRow == null))
            {
                /// Get Start Time
                if (!DBNull.Value.Equals(objRow["start_time"]))
                {
                    ///	At (time)                       STARTTIME
                    string strStarttime = L1140_FormatDate(objRow["start_time"]);

                    // Only the fourth space-separated token of the formatted start_time is kept
                    // after "At". A formatted value with fewer than four tokens throws and the
                    // result is empty.
                    strStarttime = strStarttime.ToString().Split(' ')[3];
                    objStringBuilderResult.Append("At " + strStarttime);
                }
                ///Switch For Schedule Type
                if (!DBNull.Value.Equals(objRow["schedule_type"]))
                {
                    // schedule_type is compared as text, so only "0" to "4" add a fragment; any
                    // other value leaves the type part empty. The fragments start with ", "
                    // because they follow "At time".
                    switch (objRow["schedule_type"].ToString())
                    {

                        /// Once
                        case "0":
                            resultStr = ", Once";
                            break;

                        /// Every Day
                        case "1":
                            // An interval of "1" is dropped from the wording. For example, 1 gives
                            // ", Every Day" and 3 gives ", Every 3 Day".
                            if (!DBNull.Value.Equals(objRow["day_interval"]))
                            {
                                /// ,Every {DayInterval}
                                resultStr = ", Every" + (!((objRow["day_interval"].ToString() == "1")) ? " " + objRow["day_interval"].ToString() : "") + " Day";
                            }
                            break;

                        /// Every Week
                        case "2":
                            /// Get the Freq Of Occurance  ,Every 
                            if (!DBNull.Value.Equals(objRow["week_interval"]))
                            {
                                // Same rule as the daily interval. A week_interval of 2 gives ",
                                // Every 2 Week On ", and the weekday names follow.
                                resultStr = ", Every" + ((objRow["week_interval"].ToString() == "1") ? "" : " " + objRow["week_interval"].ToString()) + " Week On ";
                                ///   Check Week Day's on 
                                if (!DBNull.Value.Equals(objRow["weekdays_bitmap"]))
                                {
                                    /// Monday =      1
                                    /// Tuesday =    2
                                    /// Wednesday =  4
                                    /// Thursday =   8
                                    /// Friday =     16
                                    /// Saturday =   32
                                    /// Sunday =     64
                                    int iWeekDayOn = Convert.ToInt32(objRow["weekdays_bitmap"]);
                                    // Each set bit adds its day in Monday-to-Sunday order. For
                                    // example, 21 = 1+4+16 gives Mon, Wed, Fri, and 65 = 1+64
                                    // gives Mon, Sun. Bits above 64 are ignored.
                                    if ((iWeekDayOn & 1) != 0) lstarrWeekday.Add(arrWeekday[0]);
                                    if ((iWeekDayOn & 2) != 0) lstarrWeekday.Add(arrWeekday[1]);
                                    if ((iWeekDayOn & 4) != 0) lstarrWeekday.Add(arrWeekday[2]);
                                    if ((iWeekDayOn & 8) != 0) lstarrWeekday.Add(arrWeekday[3]);
                                    if ((iWeekDayOn & 16) != 0) lstarrWeekday.Add(arrWeekday[4]);
                                    if ((iWeekDayOn & 32) != 0) lstarrWeekday.Add(arrWeekday[5]);
                                    if ((iWeekDayOn & 64) != 0) lstarrWeekday.Add(arrWeekday[6]);

                                    // Joins the names with a comma and no space, for example
                                    // "Mon,Wed,Fri". A bitmap of 0 leaves the text ending in "On
                                    // ".
                                    for (int i = 0; i < lstarrWeekday.Count; i++)
                                    {
                                        resultStr += lstarrWeekday[i];
                                        if (i + 1 < lstarrWeekday.Count)
                                        {
                                            resultStr += ",";
                                        }
                                    }

                                }

                            }
                            break;

                        /// Every Month
                        case "3":
                            if (!DBNull.Value.Equals(objRow["month_type"]))
                            {
                                // month_type 0 means a fixed day of the month and 1 means an nth
                                // weekday; other values add no day part, but the month list below
                                // is still added.
                                int iMonthType = Convert.ToInt32(objRow["month_type"]);
                                if (iMonthType.Equals(0))
                                {
                                    if (!DBNull.Value.Equals(objRow["day_of_month"]))
                                    {
                                        // A day_of_month of 15 gives ", Day 15 Of", and the month
                                        // part follows.
                                        resultStr = ", Day " + objRow["day_of_month"].ToString() + " Of";
                                    }
                                }
                                if (iMonthType.Equals(1))
                                {
                                    if (!DBNull.Value.Equals(objRow["number_weekday"]))
                                    {
                                        int iNumberOfWeek = Convert.ToInt32(objRow["number_weekday"]);
                                        // resultStr is still empty at this point, so += starts the
                                        // fragment. number_weekday 1 with weekday_of_month 4 gives
                                        // ", Second Fri Of".
                                        resultStr += ", " + arrNumWeekday[iNumberOfWeek];
                                    }
                                    if (!DBNull.Value.Equals(objRow["weekday_of_month"]))
                                    {
                                        int iWeekDay = Convert.ToInt32(objRow["weekday_of_month"]);
                                        resultStr += " " + arrWeekday[iWeekDay] + " Of";
                                    }
                                }

                            }
                            // The month list does not depend on month_type and is added even when
                            // month_type is DBNull.
                            if (!DBNull.Value.Equals(objRow["months_bitmap"]))
                            {
                                /// January =       1
                                /// February =      2
                                /// March =         4
                                /// April =         8
                                /// May =           16
                                /// June =          32
                                /// July =          64
                                /// August =    128
                                /// September = 256
                                /// October =   512
                                /// November =  1024
                                /// December =  2048
                                int iMonthsBitmap = Convert.ToInt32(objRow["months_bitmap"]);
                                // Each set bit adds its month in calendar order, so 5 = 1+4 gives
                                // Jan and Mar; bits above 2048 are ignored.
                                if ((iMonthsBitmap & 1) != 0) lstarrMonth.Add(arrMonth[0]);
                                if ((iMonthsBitmap & 2) != 0) lstarrMonth.Add(arrMonth[1]);
                                if ((iMonthsBitmap & 4) != 0) lstarrMonth.Add(arrMonth[2]);
                                if ((iMonthsBitmap & 8) != 0) lstarrMonth.Add(arrMonth[3]);
                                if ((iMonthsBitmap & 16) != 0) lstarrMonth.Add(arrMonth[4]);
                                if ((iMonthsBitmap & 32) != 0) lstarrMonth.Add(arrMonth[5]);
                                if ((iMonthsBitmap & 64) != 0) lstarrMonth.Add(arrMonth[6]);
                                if ((iMonthsBitmap & 128) != 0) lstarrMonth.Add(arrMonth[7]);
                                if ((iMonthsBitmap & 256) != 0) lstarrMonth.Add(arrMonth[8]);
                                if ((iMonthsBitmap & 512) != 0) lstarrMonth.Add(arrMonth[9]);
                                if ((iMonthsBitmap & 1024) != 0) lstarrMonth.Add(arrMonth[10]);
                                if ((iMonthsBitmap & 2048) != 0) lstarrMonth.Add(arrMonth[11]);
                                // All twelve bits set (4095) gives " Every Month" instead of a
                                // list of twelve names.
                                if ((lstarrMonth.Count) == 12)
                                {
                                    resultStr += " Every Month";
                                }
                                else
                                {
                                    resultStr += " Month ";

                                    // Gives, for example, " Month Jan,Mar". A bitmap of 0 leaves "
                                    // Month " with no names.
                                    for (int i = 0; i < lstarrMonth.Count; i++)
                                    {
                                        resultStr += lstarrMonth[i];
                                        if (i + 1 < lstarrMonth.Count)
                                        {
                                            resultStr += ",";
                                        }
                                    }
                                }
                            }
                            break;

                        case "4":
                            // The advanced_calendaring value is appended as its text. When it is
                            // DBNull, the label is written with nothing after it.
                            if (!DBNull.Value.Equals(objRow["advanced_calendaring"]))
                            {
                                resultStr += ", Use Calendar Definition " + objRow["advanced_calendaring"].ToString();
                            }
                            else
                            {
                                resultStr += ", Use Calendar Definition ";
                            }
                            break;
                    }
                }
                /// Get Repetition(EVERY)
                if (!DBNull.Value.Equals(objRow["repeat"]))
                {
                    // Repetition, its unit and its limit are described only when repeat is exactly
                    // 1; otherwise the dates follow the type part directly.
                    if (Convert.ToInt32(objRow["repeat"]).Equals(1))
                    {
                        if (!DBNull.Value.Equals(objRow["repetition"]))
                        {
                            repetition = Convert.ToInt32(objRow["repetition"]);
                            // These fragments start with "," and no space. A repetition of 15 with
                            // unit 0 gives ",Repeat Job Every 15 Minutes".
                            resultStr += ",Repeat Job Every " + repetition;
                        }
                        if (!DBNull.Value.Equals(objRow["repetition_unit"]))
                        {
                            int repetExe = Convert.ToInt32(objRow["repetition_unit"]);
                            // Unit 0 is minutes, 1 is hours and 2 is days. Any other unit adds no
                            // word after the number.
                            if (repetExe.Equals(0))
                            {
                                resultStr += (repetition == 1 ? " Minute" : " Minutes");
                            }
                            else if (repetExe.Equals(1))
                            {
                                resultStr += (repetition == 1 ? " Hour" : " Hours");
                            }
                            else if (repetExe.Equals(2))
                            {
                                resultStr += (repetition == 1 ? " Day" : " Days");
                            }


                        }
                        if (!DBNull.Value.Equals(objRow["until_option"]))
                        {
                            /// Get EndTime or Duration 
                            int iuntil_option = Convert.ToInt32(objRow["until_option"]);
                            /// UntilOption EndTime or Duration
                            /// EndTime - 0
                            /// Duration - 1
                            if (iuntil_option.Equals(0))
                            {
                                if (!DBNull.Value.Equals(objRow["end_time"]))
                                {
                                    string strEndtime = L1140_FormatDate(objRow["end_time"]);
                                    // For a Once schedule (type 0), or a DBNull type, the whole
                                    // formatted end_time is kept. Every other type keeps only the
                                    // fourth token, the same as the start time.
                                    if (!DBNull.Value.Equals(objRow["schedule_type"]) && Convert.ToInt32(objRow["schedule_type"]) != 0)
                                    { strEndtime = strEndtime.ToString().Split(' ')[3]; }

                                    resultStr += ",Until " + strEndtime;
                                }
                            }
                            else
                            {
                                if (!DBNull.Value.Equals(objRow["duration_hour"]))
                                {
                                    int iStrEndtimehr = Convert.ToInt32(objRow["duration_hour"]);
                                    // An hour count of 0 is left out. 1 gives "1 Hour " and 2
                                    // gives "2 Hours ", each with a trailing space so the minutes
                                    // can follow.
                                    resultStr += ",For Duration Of " + (iStrEndtimehr == 0 ? "" : (iStrEndtimehr == 1 ? iStrEndtimehr + " Hour " : iStrEndtimehr + " Hours "));
                                }
                                if (!DBNull.Value.Equals(objRow["duration_minute"]))
                                {
                                    int iStrEndtimemin = Convert.ToInt32(objRow["duration_minute"]);
                                    // Minutes follow the same rule, so 1 hour and 30 minutes gives
                                    // ",For Duration Of 1 Hour 30 Minutes". Zero for both leaves
                                    // ",For Duration Of " with nothing after it.
                                    resultStr += (iStrEndtimemin == 0 ? "" : (iStrEndtimemin == 1 ? iStrEndtimemin + " Minute" : iStrEndtimemin + " Minutes"));
                                }

                            }



                        }
                    }
                }
                if (!DBNull.Value.Equals(objRow["ignore_year"]))
                {
                    // ignore_year only affects the length of the start and stop dates added below.
                    // It is read before them so that both use it.
                    ignoreYear = Convert.ToBoolean(objRow["ignore_year"]);
                }
                if (!DBNull.Value.Equals(objRow["has_start_date"]))
                {
                    // The start date appears only when has_start_date is exactly 1 and start_date
                    // is present.
                    if (Convert.ToInt32(objRow["has_start_date"]).Equals(1))
                    {
                        if (!DBNull.Value.Equals(objRow["start_date"]))
                        {
                            string from = L1140_FormatDate(objRow["start_date"]);
                            // Keeps the first 6 characters of the formatted date when the year is
                            // ignored, and the first 11 otherwise. A shorter formatted string
                            // throws, and the result is empty.
                            from = ignoreYear ? from.Substring(0, 6) : from.Substring(0, 11);
                            resultStr += ", Start From " + from;
                        }
                    }
                }
                if (!DBNull.Value.Equals(objRow["has_end_date"]))
                {
                    if (Convert.ToInt32(objRow["has_end_date"]).Equals(1))
                    {
                        if (!DBNull.Value.Equals(objRow["end_date"]))
                        {
                            string till = L1140_FormatDate(objRow["end_date"]);
                            till = ignoreYear ? till.Substring(0, 6) : till.Substring(0, 11);
                            // Unlike the other fragments, this one starts with a space and no
                            // comma.
                            resultStr += " Stop At " + till;
                        }
                    }
                }




                ///Append Result
                objStringBuilderResult.Append(resultStr);

                /// PKey - 000000001/N
                if (!DBNull.Value.Equals(objRow["pckey"]))
                {
                    // The pckey text becomes the pc_key value unchanged and unquoted. It stays
                    // empty when pckey is DBNull.
                    scheduleType = objRow["pckey"].ToString();
                }

                /// RankP
                if (!DBNull.Value.Equals(objRow["rank"]))
                {
                    // An empty rank is written as JSON null below; otherwise the rank text is
                    // inserted without quotes.
                    strRank = objRow["rank"].ToString();
                }

                /// Add Start Date
                if (!DBNull.Value.Equals(objRow["start_date"]))
                {
                    // full_date uses start_date whenever the column has a value, even if
                    // has_start_date is not 1. It falls back to the current time, cut to the first
                    // 11 characters and trimmed.
                    strFullDate = L1140_FormatDate(objRow["start_date"]).Substring(0, 11).Trim();
                }
                else
                {
                    strFullDate = L1140_FormatDate(DateTime.Now).Substring(0, 11).Trim();
                }

                /// Add until Date 
                if (!DBNull.Value.Equals(objRow["end_date"]))
                {
                    // The end of the range follows the same rules with end_date, joined by " & ".
                    // A row with neither date gives today's date on both sides.
                    strFullDate += " & " + L1140_FormatDate(objRow["end_date"]).Substring(0, 11).Trim();
                }
                else
                {
                    strFullDate += " & " + L1140_FormatDate(DateTime.Now).Substring(0, 11).Trim();
                }

                /// Create string jsonObjStr for filter option Dropdown Option Text
                string jsonObjStr = "{\"pc_key\":" + scheduleType + ",\"rank\":" + (strRank == string.Empty ? "null" : strRank) + ",\"full_date\":\"" + L1000_EscapeJsonString(strFullDate) +
                    "\",\"schedule_string\":\"" + L1000_EscapeJsonString(objStringBuilderResult.ToString()) + "\"}";

                // output is assigned only after the JSON text is complete, so an exception before
                // this point returns the empty string rather than a partial object. Only full_date
                // and schedule_string pass through L1000_EscapeJsonString.
                output = jsonObjStr;
            }
        }
        catch (Exception ex)
        {
            // The error is logged at low level and not rethrown, so callers receive the empty
            // string instead of an exception.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in L2033_GetDataBaseTableRowAsString");

        }
        finally
        {
            objRow = null;
            arrWeekday = null;
            arrNumWeekday = null;
            lstarrWeekday = null;
            lstarrMonth = null;
            arrMonth = null;
        }

        // Returns the JSON object string, or the empty string for a null row or after an error.
        return output;
    }
    #endregion
}
