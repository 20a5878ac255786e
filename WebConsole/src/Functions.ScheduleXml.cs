/*
 * Turns a comma-separated schedule description from the user interface into an XML node of
 * schedule fields, converts between Unix-epoch seconds and local "HH:mm" text or parsed dates, and
 * builds a JSON text of alerts, macros and calendars. The schedule parser fills a fixed XML
 * template by string replacement, one comma token at a time. It folds the collected weekday and
 * month tokens into bitmaps at the last token, then loads the XML and gives each still-empty field
 * a default. The JSON builder reads five tables from the dataset returned by
 * L2034_GetAlertMacroDetails and writes each one as an array by hand. All methods log errors
 * through objLog rather than throwing, and return whatever result they had built when the error
 * happened.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Xml;
using System.Globalization;
using System.Data.SqlClient;
using Microsoft.Win32;
using System.Security.Cryptography;
using System.Text;
using Newtonsoft.Json;



public partial class Functions
{


    #region OtherUtilities


    /// <summary>
    /// Parses a schedule string such as "At 10:00, Every Week On Mon, Wed, Fri, Repeat Job Every 15
    /// Minutes, Until 18:00" into a "schedules" XmlNode. Token 0 is the start time and token 1 is
    /// the frequency. Every token, including those two, is then checked for calendar, weekday,
    /// month, repeat, until, duration and date-range phrases. IN_szStartDate and IN_szEndDate, when
    /// not empty, override any parsed start or end date. Returns null if anything fails before the
    /// XML is loaded.
    /// </summary>
    public XmlNode L2033_GetScheduleXmlFromString(string IN_szString, string IN_szStartDate, string IN_szEndDate)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetScheduleXmlFromString");

        StringBuilder szSql = new StringBuilder();
        XmlDocument objXmlDoc = new XmlDocument();
        // Weekday and month abbreviations are gathered here from any token and only turned into
        // bitmaps at the last token, so the order of tokens does not matter.
        List<string> objWeekdays = new List<string>();
        List<string> objMonths = new List<string>();

        String[] arrResults;
        // The index in this array becomes number_weekday, so "First" maps to 0 and "Fourth" maps
        // to 3.
        String[] arrOrder = { "First", "Second", "Third", "Fourth" };
        String[] arrMonths = { "Jan", "Feb", "Mar", "Apr", "May", "Jun", "Jul", "Aug", "Sep", "Oct", "Nov", "Dec" };
        // The index in this array becomes weekday_of_month, with Mon at 0 and Sun at 6. It is the
        // same order as the bits of the weekdays bitmap.
        String[] arrWeekdays = { "Mon", "Tue", "Wed", "Thu", "Fri", "Sat", "Sun" };
        XmlNode objXmlNode = null;

        // These flags record whether a repeat phrase or a "Start From" phrase was seen, so the
        // final step knows which fields to fill with "no" values.
        bool blnHasRepeat = false;
        bool blnHasDateRange = false;


        // Bit n stands for entry n of arrWeekdays or arrMonths. For example, Mon+Wed+Fri gives
        // 1|4|16 = 21.
        Int32 iMonthsBitMap = 0;
        Int32 iWeekdaysBitMap = 0;
        try
        {
            // Each field starts as an empty self-closing tag and is filled by replacing that exact
            // tag text. Once a tag has been replaced, later replacements for it find nothing, so
            // the first value written to a field wins. Fields still empty after parsing get
            // defaults after LoadXml.
            string szScheduleXml = "<schedules>"
                                        + "<schedule_type/>"
                                        + "<start_time/>"
                                        + "<day_interval/>"
                                        + "<week_interval/>"
                                        + "<weekdays_bitmap/>"
                                        + "<month_type/>"
                                        + "<day_of_month/>"
                                        + "<number_weekday/>"
                                        + "<weekday_of_month/>"
                                        + "<months_bitmap/>"
                                        + "<advanced_calendaring/>"
                                        + "<has_start_date/>"
                                        + "<start_date/>"
                                        + "<has_end_date/>"
                                        + "<end_date/>"
                                        + "<ignore_year/>"
                                        + "<repeat/>"
                                        + "<repetition/>"
                                        + "<repetition_unit/>"
                                        + "<until_option/>"
                                        + "<end_time/>"
                                        + "<duration_hour/>"
                                        + "<duration_minute/>"
                                    + "</schedules>";
            string szInputStr = IN_szString;
            // Tokens keep their leading spaces after the split. That is why most checks below use
            // IndexOf or Trim rather than exact matches.
            arrResults = szInputStr.Split(',');

            // j is the token position. It selects the start-time token (0) and the frequency token
            // (1), and it detects the last token for the bitmap step.
            Int32 j = 0;
            foreach (string szOut in arrResults)
            {
                //All scheduling option strings come with AT in the beginning which comes directly from user interface
                //So no need to append AT at the beginning
                if (j == 0)
                {
                    // "At 10:00" becomes start_time "10:00". Every "At" in the token is removed,
                    // not only the leading one.
                    szScheduleXml = szScheduleXml.Replace("<start_time/>", "<start_time>" + szOut.Replace("At", "").Trim() + "</start_time>");
                }
                else if (j == 1)
                {
                    // The order of these checks matters. "Every" must begin the token for the
                    // daily case, so "Day 15 Of Every Month" skips it and is caught by the "Every
                    // Month" check instead. The token "Once" yields type 0, and the other types go
                    // from 1 (daily) through 4 (calendar).
                    if (szOut.IndexOf("Once") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>0</schedule_type>");
                    }
                    else if (szOut.Trim().IndexOf("Every") == 0 && szOut.IndexOf("Day") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>1</schedule_type>");
                        // "Every 3 Day" leaves "3". Plain "Every Day" leaves an empty string,
                        // which becomes interval 1.
                        string szDayInterval = szOut.Trim().Replace("Every", "").Replace("Day", "").Trim();
                        szScheduleXml = szScheduleXml.Replace("<day_interval/>", "<day_interval>" + (szDayInterval.Trim() == "" ? "1" : szDayInterval) + "</day_interval>");
                    }
                    else if (szOut.IndexOf("Every") > -1 && szOut.IndexOf("Week") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>2</schedule_type>");
                        // "Every 2 Week On Mon" gives the first word "2" after "Every" is removed.
                        // "Every Week On Mon" gives "Week", which means an interval of 1.
                        string szText = szOut.Replace("Every", "").Trim().Split(' ')[0];
                        szScheduleXml = szScheduleXml.Replace("<week_interval/>", "<week_interval>" + (szText == "Week" ? "1" : szText) + "</week_interval>");
                        // The last three characters are taken as the first chosen weekday, for
                        // example "Mon" in "Every Week On Mon". Any further days arrive as
                        // separate tokens.
                        if (Array.IndexOf<string>(arrWeekdays, szOut.Substring(szOut.Length - 3)) > -1)
                        {
                            objWeekdays.Add(szOut.Substring(szOut.Length - 3));
                        }
                        else
                        {
                            // Writing 0 here fills the tag, so weekday tokens that come later
                            // cannot change weekdays_bitmap.
                            szScheduleXml = szScheduleXml.Replace("<weekdays_bitmap/>", "<weekdays_bitmap>0</weekdays_bitmap>");
                        }
                    }
                    else if (szOut.IndexOf("Every Month") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>3</schedule_type>");
                        if (szOut.IndexOf("Day") > -1)
                        {
                            // "Day 15 Of Every Month" becomes " 15 " after both removals, and the
                            // day_of_month is "15". month_type 0 means a fixed day of the month.
                            string szDay = szOut.Trim().Replace("Day", "").Replace("Of Every Month", "");
                            szScheduleXml = szScheduleXml.Replace("<month_type/>", "<month_type>0</month_type>");
                            szScheduleXml = szScheduleXml.Replace("<day_of_month/>", "<day_of_month>" + szDay.Trim() + "</day_of_month>");
                        }
                        else
                        {
                            // This handles the ordinal form such as "Second Tue Of Every Month".
                            // number_weekday becomes 1 and weekday_of_month becomes 1, with
                            // month_type 1.
                            if (Array.IndexOf<string>(arrOrder, szOut.Trim().Split(' ')[0]) > -1)
                            {
                                szScheduleXml = szScheduleXml.Replace("<month_type/>", "<month_type>1</month_type>");
                                szScheduleXml = szScheduleXml.Replace("<number_weekday/>", "<number_weekday>" + Array.IndexOf<string>(arrOrder, szOut.Trim().Split(' ')[0]) + "</number_weekday>");
                                if (Array.IndexOf<string>(arrWeekdays, szOut.Trim().Split(' ')[1]) > -1)
                                {
                                    szScheduleXml = szScheduleXml.Replace("<weekday_of_month/>", "<weekday_of_month>" + Array.IndexOf<string>(arrWeekdays, szOut.Trim().Split(' ')[1]) + "</weekday_of_month>");
                                }
                            }
                        }
                        // 4095 sets all twelve month bits (2^12 - 1). Because this fills the tag
                        // first, month tokens in a monthly-every-month schedule are ignored.
                        szScheduleXml = szScheduleXml.Replace("<months_bitmap/>", "<months_bitmap>4095</months_bitmap>");
                    }
                    else if (szOut.IndexOf("Month") > -1 && szOut.IndexOf("Every") == -1)
                    {
                        // This is the monthly form without "Every", which names specific months.
                        // The first month is at the end of this token and the others come as
                        // separate tokens.
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>3</schedule_type>");
                        if (szOut.IndexOf("Day") > -1)
                        {
                            szScheduleXml = szScheduleXml.Replace("<month_type/>", "<month_type>0</month_type>");
                            // The second word is taken as the day number, so "Day 15 Of Month Jan"
                            // gives "15".
                            string szText = szOut.Trim().Split(' ')[1];
                            szScheduleXml = szScheduleXml.Replace("<day_of_month/>", "<day_of_month>" + szText + "</day_of_month>");
                        }
                        else
                        {
                            if (Array.IndexOf<string>(arrOrder, szOut.Trim().Split(' ')[0]) > -1)
                            {
                                szScheduleXml = szScheduleXml.Replace("<month_type/>", "<month_type>1</month_type>");
                                szScheduleXml = szScheduleXml.Replace("<number_weekday/>", "<number_weekday>" + Array.IndexOf<string>(arrOrder, szOut.Trim().Split(' ')[0]) + "</number_weekday>");
                            }
                        }
                        // This runs for both monthly forms. In the fixed-day form the second word
                        // is a number, so weekday_of_month stays empty here.
                        if (Array.IndexOf<string>(arrWeekdays, szOut.Trim().Split(' ')[1]) > -1)
                        {
                            szScheduleXml = szScheduleXml.Replace("<weekday_of_month/>", "<weekday_of_month>" + Array.IndexOf<string>(arrWeekdays, szOut.Trim().Split(' ')[1]) + "</weekday_of_month>");
                        }
                        // A trailing month such as "Jan" starts the month list. If there is none,
                        // months_bitmap is set to 0, and later month tokens can no longer change
                        // it.
                        if (Array.IndexOf<string>(arrMonths, szOut.Substring(szOut.Trim().Length - 3).Trim()) > -1)
                        {
                            objMonths.Add(szOut.Substring(szOut.Length - 3).Trim());
                        }
                        else
                        {
                            szScheduleXml = szScheduleXml.Replace("<months_bitmap/>", "<months_bitmap>0</months_bitmap>");
                        }
                    }
                    else if (szOut.IndexOf("Use Calendar Definition") > -1)
                    {
                        // Type 4 marks a calendar-driven schedule. The calendar name itself is
                        // taken by the general check below.
                        szScheduleXml = szScheduleXml.Replace("<schedule_type/>", "<schedule_type>4</schedule_type>");
                    }
                }

                // This second chain runs for every token, including tokens 0 and 1. That way a
                // frequency token can also supply a calendar name, and the extra comma tokens
                // supply weekdays, months and options.
                if (szOut.IndexOf("Use Calendar Definition") > -1)
                {
                    // Whatever follows "Use Calendar Definition" is stored as
                    // advanced_calendaring.
                    szScheduleXml = szScheduleXml.Replace("<advanced_calendaring/>", "<advanced_calendaring>" + szOut.Replace("Use Calendar Definition", "").Trim() + "</advanced_calendaring>");
                }
                else if (Array.IndexOf<string>(arrWeekdays, szOut.Trim()) > -1)
                {
                    objWeekdays.Add(szOut.Trim());
                }
                else if (Array.IndexOf<string>(arrMonths, szOut.Trim()) > -1)
                {
                    objMonths.Add(szOut.Trim());
                }
                else if (szOut.IndexOf("Repeat Job Every") > -1)
                {
                    blnHasRepeat = true;
                    szScheduleXml = szScheduleXml.Replace("<repeat/>", "<repeat>1</repeat>");
                    // "Repeat Job Every 15 Minutes" yields repetition "15" from the first word and
                    // unit text "Minutes" from the second word.
                    string szRepetition = szOut.Replace("Repeat Job Every", "").Trim().Split(' ')[0];
                    szScheduleXml = szScheduleXml.Replace("<repetition/>", "<repetition>" + szRepetition + "</repetition>");
                    string szRepetitionUnit = szOut.Replace("Repeat Job Every", "").Trim().Split(' ')[1];
                    // Unit codes are 0 for minutes, 1 for hours and 2 for days. An unrecognised
                    // unit leaves the tag empty, which later defaults to 0.
                    if (szRepetitionUnit.IndexOf("Minute") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<repetition_unit/>", "<repetition_unit>0</repetition_unit>");
                    }
                    else if (szRepetitionUnit.IndexOf("Hour") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<repetition_unit/>", "<repetition_unit>1</repetition_unit>");
                    }
                    else if (szRepetitionUnit.IndexOf("Day") > -1)
                    {
                        szScheduleXml = szScheduleXml.Replace("<repetition_unit/>", "<repetition_unit>2</repetition_unit>");
                    }
                }
                else if (szOut.IndexOf("Until") > -1)
                {
                    // until_option 0 means "stop at a time". The text after "Until" becomes
                    // end_time.
                    szScheduleXml = szScheduleXml.Replace("<until_option/>", "<until_option>0</until_option>");
                    szScheduleXml = szScheduleXml.Replace("<end_time/>", "<end_time>" + szOut.Replace("Until", "").Trim() + "</end_time>");
                }
                else if (szOut.IndexOf("For Duration Of") > -1)
                {
                    // until_option 1 means "run for a duration". The words are read by position.
                    // "For Duration Of 2 Hours 30 Minutes" splits into seven words: word 3 is "2",
                    // word 4 is "Hours", word 5 is "30" and word 6 is "Minutes", giving hour 2 and
                    // minute 30.
                    szScheduleXml = szScheduleXml.Replace("<until_option/>", "<until_option>1</until_option>");
                    if (szOut.Trim().Split(' ').Length > 3)
                    {
                        if (szOut.Trim().Split(' ')[4].IndexOf("Hour") > -1)
                        {
                            szScheduleXml = szScheduleXml.Replace("<duration_hour/>", "<duration_hour>" + szOut.Trim().Split(' ')[3] + "</duration_hour>");
                        }
                        else if (szOut.Trim().Split(' ')[4].IndexOf("Minute") > -1)
                        {
                            // A duration given only in minutes, such as "For Duration Of 45
                            // Minutes", sets hour 0 and minute 45.
                            szScheduleXml = szScheduleXml.Replace("<duration_hour/>", "<duration_hour>0</duration_hour>");
                            szScheduleXml = szScheduleXml.Replace("<duration_minute/>", "<duration_minute>" + szOut.Trim().Split(' ')[3] + "</duration_minute>");
                        }
                        // A second value–unit pair exists only when there are more than six words.
                        // With exactly five words, the else branch zeroes the unit that was not
                        // given.
                        if (szOut.Trim().Split(' ').Length > 6)
                        {
                            if (szOut.Trim().Split(' ')[6].IndexOf("Minute") > -1)
                            {
                                szScheduleXml = szScheduleXml.Replace("<duration_minute/>", "<duration_minute>" + szOut.Trim().Split(' ')[5] + "</duration_minute>");
                            }
                        }
                        else
                        {
                            if (szOut.Trim().Split(' ')[4].IndexOf("Hour") > -1)
                            {
                                szScheduleXml = szScheduleXml.Replace("<duration_minute/>", "<duration_minute>0</duration_minute>");
                            }
                            else if (szOut.Trim().Split(' ')[4].IndexOf("Minute") > -1)
                            {
                                szScheduleXml = szScheduleXml.Replace("<duration_hour/>", "<duration_hour>0</duration_hour>");
                            }
                        }
                    }
                    else
                    {
                        // "For Duration Of" with no number gives a duration of 0 hours and 0
                        // minutes.
                        szScheduleXml = szScheduleXml.Replace("<duration_hour/>", "<duration_hour>0</duration_hour>");
                        szScheduleXml = szScheduleXml.Replace("<duration_minute/>", "<duration_minute>0</duration_minute>");
                    }
                }
                else if (szOut.IndexOf("Start From") > -1)
                {
                    // "Start From X Stop At Y" fills both dates. "Start From X" alone fills only
                    // the start date and marks has_end_date 0.
                    blnHasDateRange = true;
                    szScheduleXml = szScheduleXml.Replace("<has_start_date/>", "<has_start_date>1</has_start_date>");
                    if (szOut.IndexOf("Stop At") > -1)
                    {
                        // The start date is the text before "Stop At" with "Start From" removed.
                        // The end date is everything after "Stop At".
                        string szStartDate = szOut.Substring(0, szOut.IndexOf("Stop At")).Replace("Start From", "").Trim();
                        string szEndDate = szOut.Substring(szOut.IndexOf("Stop At")).Replace("Stop At", "").Trim();
                        szScheduleXml = szScheduleXml.Replace("<start_date/>", "<start_date>" + szStartDate + "</start_date>");
                        szScheduleXml = szScheduleXml.Replace("<has_end_date/>", "<has_end_date>1</has_end_date>");
                        szScheduleXml = szScheduleXml.Replace("<end_date/>", "<end_date>" + szEndDate + "</end_date>");
                        // A start date of more than two space-separated words is treated as
                        // including a year, so ignore_year is false. One or two words, such as a
                        // month and a day, set ignore_year true.
                        if (szStartDate.Trim().Split(' ').Length > 2)
                        {
                            szScheduleXml = szScheduleXml.Replace("<ignore_year/>", "<ignore_year>false</ignore_year>");
                        }
                        else
                        {
                            szScheduleXml = szScheduleXml.Replace("<ignore_year/>", "<ignore_year>true</ignore_year>");
                        }
                    }
                    else
                    {
                        string szStartDate = szOut.Replace("Start From", "").Trim();
                        szScheduleXml = szScheduleXml.Replace("<start_date/>", "<start_date>" + szStartDate + "</start_date>");
                        szScheduleXml = szScheduleXml.Replace("<has_end_date/>", "<has_end_date>0</has_end_date>");
                        if (szStartDate.Trim().Split(' ').Length > 2)
                        {
                            szScheduleXml = szScheduleXml.Replace("<ignore_year/>", "<ignore_year>false</ignore_year>");
                        }
                        else
                        {
                            szScheduleXml = szScheduleXml.Replace("<ignore_year/>", "<ignore_year>true</ignore_year>");
                        }
                    }
                }

                // The last token also runs the final step: it folds the collected weekdays and
                // months into bitmaps and fills the "no" values. If the input has no comma, token
                // 0 is also the last token.
                if (j == (arrResults.Length - 1))
                {
                    if (objWeekdays.Count > 0)
                    {
                        foreach (string szWeekday in objWeekdays)
                        {
                            switch (szWeekday.Trim())
                            {
                                case "Mon":
                                    // Each weekday sets bit 2^index, from Mon = 1 through Sun =
                                    // 64. Duplicate entries are harmless because the bits are
                                    // OR-ed.
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)0);
                                    break;
                                case "Tue":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)1);
                                    break;
                                case "Wed":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)2);
                                    break;
                                case "Thu":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)3);
                                    break;
                                case "Fri":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)4);
                                    break;
                                case "Sat":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)5);
                                    break;
                                case "Sun":
                                    iWeekdaysBitMap = iWeekdaysBitMap | (Int32)Math.Pow((Int32)2, (Int32)6);
                                    break;
                            }
                        }
                    }
                    if (objMonths.Count > 0)
                    {
                        foreach (string szMonth in objMonths)
                        {
                            switch (szMonth.Trim())
                            {
                                case "Jan":
                                    // Months set bits from Jan = 1 through Dec = 2048.
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)0);
                                    break;
                                case "Feb":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)1);
                                    break;
                                case "Mar":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)2);
                                    break;
                                case "Apr":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)3);
                                    break;
                                case "May":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)4);
                                    break;
                                case "Jun":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)5);
                                    break;
                                case "Jul":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)6);
                                    break;
                                case "Aug":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)7);
                                    break;
                                case "Sep":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)8);
                                    break;
                                case "Oct":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)9);
                                    break;
                                case "Nov":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)10);
                                    break;
                                case "Dec":
                                    iMonthsBitMap = iMonthsBitMap | (Int32)Math.Pow((Int32)2, (Int32)11);
                                    break;
                            }
                        }
                    }
                    // An empty bitmap is not written here. The tag stays empty and later defaults
                    // to 127 for weekdays or 4095 for months, meaning all of them.
                    if (iWeekdaysBitMap != 0)
                    {
                        szScheduleXml = szScheduleXml.Replace("<weekdays_bitmap/>", "<weekdays_bitmap>" + iWeekdaysBitMap + "</weekdays_bitmap>");
                    }
                    if (iMonthsBitMap != 0)
                    {
                        szScheduleXml = szScheduleXml.Replace("<months_bitmap/>", "<months_bitmap>" + iMonthsBitMap + "</months_bitmap>");
                    }
                    if (blnHasRepeat == false)
                    {
                        szScheduleXml.Replace("<repeat/>", "<repeat>0</repeat>");
                    }
                    // When there was no "Start From" phrase, both date flags are set to 0 and
                    // ignore_year to false.
                    if (blnHasDateRange == false)
                    {
                        szScheduleXml = szScheduleXml.Replace("<has_start_date/>", "<has_start_date>0</has_start_date>");
                        szScheduleXml = szScheduleXml.Replace("<has_end_date/>", "<has_end_date>0</has_end_date>");
                        szScheduleXml = szScheduleXml.Replace("<ignore_year/>", "<ignore_year>false</ignore_year>");
                    }
                }
                j = j + 1;
            }

            // Values from the input are placed into the XML text unescaped. If the result is not
            // valid XML, LoadXml throws, the error is logged and null is returned.
            objXmlDoc.LoadXml(szScheduleXml);
            // From here on, only fields still empty after parsing get defaults. Start and end
            // dates are the exception: they are always rewritten through
            // L2080_FormatDateForSaving.
            objXmlNode = objXmlDoc.SelectSingleNode("schedules");

            //Provide default values in XML where missing

            //Set default recurrence
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("day_interval").InnerText))
            {
                objXmlNode.SelectSingleNode("day_interval").InnerText = "1";
            }

            //Set default week interval
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("week_interval").InnerText))
            {
                objXmlNode.SelectSingleNode("week_interval").InnerText = "1";
            }
            //Set default week days from Mon to Sun 
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("weekdays_bitmap").InnerText))
            {
                // 127 sets all seven weekday bits (2^7 - 1).
                objXmlNode.SelectSingleNode("weekdays_bitmap").InnerText = "127";
            }
            //Set default month type 
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("month_type").InnerText))
            {
                objXmlNode.SelectSingleNode("month_type").InnerText = "0";
            }
            //Set default day of month
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("day_of_month").InnerText))
            {
                objXmlNode.SelectSingleNode("day_of_month").InnerText = "1";
            }
            //Set default number of weekday
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("number_weekday").InnerText))
            {
                objXmlNode.SelectSingleNode("number_weekday").InnerText = "0";
            }
            //Set default weekday of month
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("weekday_of_month").InnerText))
            {
                objXmlNode.SelectSingleNode("weekday_of_month").InnerText = "0";
            }
            //Set default month to Jan thru Dec
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("months_bitmap").InnerText))
            {
                // 4095 sets all twelve month bits.
                objXmlNode.SelectSingleNode("months_bitmap").InnerText = "4095";
            }
            //Set default advanced calendaring to null
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("advanced_calendaring").InnerText))
            {
                // A missing calendar name is set from the text of DBNull.Value.
                objXmlNode.SelectSingleNode("advanced_calendaring").InnerText = System.DBNull.Value.ToString();
            }
            //Set default has start date
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("has_start_date").InnerText))
            {
                objXmlNode.SelectSingleNode("has_start_date").InnerText = "0";
            }
            //Set default start date
            if ((string.IsNullOrEmpty(objXmlNode.SelectSingleNode("start_date").InnerText)) && (string.IsNullOrEmpty(IN_szStartDate)))
            {
                // With neither a parsed start date nor IN_szStartDate, the current time is used.
                objXmlNode.SelectSingleNode("start_date").InnerText = L2080_FormatDateForSaving(DateTime.Now.ToString());
            }
            else
            {
                // A non-empty IN_szStartDate takes precedence over any "Start From" value parsed
                // from the string.
                objXmlNode.SelectSingleNode("start_date").InnerText = L2080_FormatDateForSaving(string.IsNullOrEmpty(IN_szStartDate) ? objXmlNode.SelectSingleNode("start_date").InnerText : IN_szStartDate);
            }

            //Set default has end date
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("has_end_date").InnerText))
            {
                objXmlNode.SelectSingleNode("has_end_date").InnerText = "0";
            }
            //Set default end date
            if ((string.IsNullOrEmpty(objXmlNode.SelectSingleNode("end_date").InnerText)) && (string.IsNullOrEmpty(IN_szEndDate)))
            {
                // The end date follows the same rule: the current time if both sources are empty,
                // otherwise the IN_szEndDate override or else the parsed value.
                objXmlNode.SelectSingleNode("end_date").InnerText = L2080_FormatDateForSaving(DateTime.Now.ToString());
            }
            else
            {
                objXmlNode.SelectSingleNode("end_date").InnerText = L2080_FormatDateForSaving(string.IsNullOrEmpty(IN_szEndDate) ? objXmlNode.SelectSingleNode("end_date").InnerText : IN_szEndDate);
            }
            //Set default ignore year
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("ignore_year").InnerText))
            {
                objXmlNode.SelectSingleNode("ignore_year").InnerText = "false";
            }
            //Set default repeat 
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("repeat").InnerText))
            {
                objXmlNode.SelectSingleNode("repeat").InnerText = "0";
            }
            //Set default repetition
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("repetition").InnerText))
            {
                objXmlNode.SelectSingleNode("repetition").InnerText = "0";
            }
            //Set default repetition_unit
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("repetition_unit").InnerText))
            {
                objXmlNode.SelectSingleNode("repetition_unit").InnerText = "0";
            }
            //Set default until_option
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("until_option").InnerText))
            {
                objXmlNode.SelectSingleNode("until_option").InnerText = "0";
            }
            //Set default end_time
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("end_time").InnerText))
            {
                // An empty end_time also defaults to the current time, formatted the same way as
                // the dates.
                objXmlNode.SelectSingleNode("end_time").InnerText = L2080_FormatDateForSaving(DateTime.Now.ToString());
            }
            //Set default duration_hour
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("duration_hour").InnerText))
            {
                objXmlNode.SelectSingleNode("duration_hour").InnerText = "0";
            }
            //Set default duration_minute
            if (string.IsNullOrEmpty(objXmlNode.SelectSingleNode("duration_minute").InnerText))
            {
                objXmlNode.SelectSingleNode("duration_minute").InnerText = "0";
            }
        }
        catch (Exception objException)
        {
            // On an error after LoadXml, the partly defaulted node is still returned.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, objException, "Error in L2033_GetScheduleXmlFromString");
        }
        finally
        {
        }

        return objXmlNode;
    }


    /// <summary>
    /// Converts Unix-epoch seconds held as text into a local "HH:mm" string. For example, "3600" is
    /// 01:00 UTC, shifted to the machine's time zone. It returns null for empty input or when the
    /// text is not a whole number.
    /// </summary>
    public string L2033_GetFormattedTime(string IN_szValue)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetFormattedTime");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szValue", IN_szValue);

        DateTime tm1970;
        int hours, minutes;
        string szResultTime = null;
        try
        {
            if (!string.IsNullOrEmpty(IN_szValue))
            {
                DateTime timeutc = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                // Multiplying by 1000 and dividing by 1000.0 gives back the same seconds count.
                // The round only turns it into a double for AddSeconds.
                timeutc = timeutc.AddSeconds(Math.Round((Convert.ToInt64(IN_szValue) * 1000) / 1000.0));
                // The base DateTime has Unspecified kind, which ToLocalTime treats as UTC. This
                // makes the seconds an offset from midnight UTC.
                tm1970 = timeutc.ToLocalTime();
                hours = Convert.ToInt32(tm1970.Hour);
                minutes = Convert.ToInt32(tm1970.Minute);
                // Hours and minutes are zero-padded, so 9 hours and 5 minutes gives "09:05". The
                // date part and the seconds are dropped.
                szResultTime = (hours < 10 ? "0" + hours.ToString() : hours.ToString()) + ":" + (minutes < 10 ? "0" + minutes.ToString() : minutes.ToString());
            }
        }
        catch (Exception Exc)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Exc, "Error in L2033_GetFormattedTime");
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_szResultTime", szResultTime);
        return szResultTime;
    }

    /// <summary>
    /// Does the reverse of L2033_GetFormattedTime: it parses a date/time string and returns whole
    /// seconds since 1970-01-01 UTC. Empty input or a parse failure returns 0.
    /// </summary>
    public double L2033_GetNumericalTime(string IN_szValue)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2033_GetNumericalTime");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szValue", IN_szValue);

        DateTime time1970, dt;
        TimeSpan ts;
        double dblResultTime = 0;

        try
        {
            if (!string.IsNullOrEmpty(IN_szValue))
            {
                time1970 = new DateTime(1970, 1, 1, 0, 0, 0, 0);
                // DateTime.Parse uses the current culture, and the parsed value is treated as
                // local time when converted to UTC.
                dt = DateTime.Parse(IN_szValue);
                ts = dt.ToUniversalTime().Subtract(time1970);
                // Fractional seconds are rounded to the nearest whole second.
                dblResultTime = Math.Round(ts.TotalSeconds);
            }
        }
        catch (Exception Exc)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Exc, "Error in L2033_GetNumericalTime");
        }

        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "OUT_iResultTime", dblResultTime.ToString());
        return dblResultTime;
    }

    /// <summary>
    /// Builds one JSON object with the arrays "queues" (always empty), "alert", "macro",
    /// "jobs_macro", "queue_macro" and "calendar". They come from tables 0 to 4 of
    /// L2034_GetAlertMacroDetails. Returns an empty string when no dataset or no table comes back.
    /// </summary>
    public string L2034_GetAlertMacroDetailsAsJson()
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2034_GetAlertMacroDetailsAsJson");

        DataSet dsResult = null;
        StringBuilder objResult = null;
        Int32 iCount = 1;
        try
        {
            dsResult = new DataSet();
            objResult = new StringBuilder();
            dsResult = L2034_GetAlertMacroDetails();
            if (dsResult != null)
            {
                if (dsResult.Tables.Count > 0)
                {
                    // The object is written by hand, so every comma and bracket below is appended
                    // explicitly.
                    objResult.Append("{");
                    #region Queues
                    objResult.Append("\"queues\": [");
                    objResult.Append("],");
                    #endregion Queues

                    #region Alerts
                    // iCount decides whether a row closes with "}," or with "}". With 3 rows, rows
                    // 1 and 2 get "}," and row 3 gets "}", so the array has no trailing comma.
                    iCount = 1;
                    objResult.Append("\"alert\": [");
                    foreach (DataRow dr in dsResult.Tables[0].Rows)
                    {
                        if (!System.DBNull.Value.Equals(dr["pckey_alert"]))
                        {
                            objResult.Append("{");
                            objResult.Append("\"pckey\":\"" + dr["pckey_alert"] + "\",");
                        }
                        else
                        {
                            objResult.Append("\"pckey\":\"\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["alert"]))
                        {
                            // After escaping, each "<br />" in the text ends one array string and
                            // starts the next. "a<br />b" becomes ["a","b"].
                            objResult.Append("\"alert\": [\"" + L1000_EscapeJsonString(dr["alert"].ToString()).Replace("<br />", "\",\"") + "\"],");
                        }
                        else
                        {
                            objResult.Append("\"alert\": [],");
                        }
                        if (!System.DBNull.Value.Equals(dr["priority"]))
                        {
                            // A priority of "0" is written as "Low" and any other value as "High".
                            objResult.Append("\"priority\":\"" + (dr["priority"].ToString() == "0" ? "Low" : "High") + "\",");
                        }
                        else
                        {
                            objResult.Append("\"priority\":0,");
                        }
                        if (!System.DBNull.Value.Equals(dr["description"]))
                        {
                            objResult.Append("\"description\":\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["description"].ToString())) + "\"");
                        }
                        else
                        {
                            objResult.Append("\"description\":\"\"");
                        }
                        if (iCount < dsResult.Tables[0].Rows.Count)
                        {
                            objResult.Append("},");
                            iCount = iCount + 1;
                        }
                        else
                        {
                            objResult.Append("}");
                        }
                    }
                    objResult.Append("],");
                    #endregion Alerts

                    #region Macros
                    iCount = 1;
                    objResult.Append("\"macro\": [");
                    // Table 1 holds the macros. Rows are written in the same way as alerts, but
                    // the opening brace is written for every row.
                    foreach (DataRow dr in dsResult.Tables[1].Rows)
                    {
                        objResult.Append("{");
                        if (!System.DBNull.Value.Equals(dr["pckey_macro"]))
                        {
                            objResult.Append("\"pckey\":\"" + dr["pckey_macro"].ToString() + "\",");
                        }
                        else
                        {
                            objResult.Append("\"pckey\":\"\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["macro"]))
                        {
                            objResult.Append("\"macro\":[\"" + L1000_EscapeJsonString(dr["macro"].ToString()).Replace("<br />", "\",\"") + "\"],");
                        }
                        else
                        {
                            objResult.Append("\"macro\":[],");
                        }
                        if (!System.DBNull.Value.Equals(dr["category"]))
                        {
                            // The category is written without quotes, so it is expected to be a
                            // JSON number.
                            objResult.Append("\"category\":" + L1000_EscapeJsonString(dr["category"].ToString()).Replace("<br />", "\",\"") + ",");
                        }
                        else
                        {
                            objResult.Append("\"category\":0,");
                        }
                        if (!System.DBNull.Value.Equals(dr["definition"]))
                        {
                            objResult.Append("\"definition\":[\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["definition"].ToString().Trim())).Replace("<br />", "\",\"") + "\"]");
                        }
                        else
                        {
                            objResult.Append("\"definition\":[]");
                        }
                        if (iCount < dsResult.Tables[1].Rows.Count)
                        {
                            objResult.Append("},");
                            iCount = iCount + 1;
                        }
                        else
                        {
                            objResult.Append("}");
                        }
                    }
                    objResult.Append("],");
                    #endregion Macros

                    #region Job Macros - new implementation
                    iCount = 1;
                    objResult.Append("\"jobs_macro\":[");
                    // Table 2 holds the job macros. Here the macro text is not split on "<br />";
                    // only the definition is split.
                    foreach (DataRow dr in dsResult.Tables[2].Rows)
                    {
                        objResult.Append("{");
                        if (!System.DBNull.Value.Equals(dr["pckey_macro"]))
                        {
                            objResult.Append("\"pckey\":\"" + dr["pckey_macro"].ToString() + "\",");
                        }
                        else
                        {
                            objResult.Append("\"pckey\":\"\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["macro"]))
                        {
                            objResult.Append("\"macro\":[\"" + L1000_EscapeJsonString(dr["macro"].ToString()) + "\"],");
                        }
                        else
                        {
                            objResult.Append("\"macro\":[],");
                        }
                        if (!System.DBNull.Value.Equals(dr["category"]))
                        {
                            objResult.Append("\"category\":" + L1000_EscapeJsonString(dr["category"].ToString()) + ",");
                        }
                        else
                        {
                            objResult.Append("\"category\":\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["definition"]))
                        {
                            objResult.Append("\"definition\":[\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["definition"].ToString().Trim())).Replace("<br />", "\",\"") + "\"]");
                        }
                        else
                        {
                            objResult.Append("\"definition\":[]");
                        }
                        if (iCount < dsResult.Tables[2].Rows.Count)
                        {
                            objResult.Append("},");
                            iCount = iCount + 1;
                        }
                        else
                        {
                            objResult.Append("}");
                        }

                    }
                    objResult.Append("],");
                    #endregion Job Macros

                    #region Queue Macros New Implementation
                    iCount = 1;
                    objResult.Append("\"queue_macro\":[");
                    // Table 3 holds the queue macros. The category is appended as raw text, with
                    // no escaping.
                    foreach (DataRow dr in dsResult.Tables[3].Rows)
                    {
                        objResult.Append("{");
                        if (!System.DBNull.Value.Equals(dr["pckey_macro"]))
                        {
                            objResult.Append("\"pckey\":\"" + dr["pckey_macro"].ToString() + "\",");
                        }
                        else
                        {
                            objResult.Append("\"pckey\":\"\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["macro"]))
                        {
                            objResult.Append("\"macro\":[\"" + L1000_EscapeJsonString(dr["macro"].ToString()) + "\"],");
                        }
                        else
                        {
                            objResult.Append("\"macro\":[],");
                        }
                        if (!System.DBNull.Value.Equals(dr["category"]))
                        {
                            objResult.Append("\"category\":" + dr["category"].ToString() + ",");
                        }
                        else
                        {
                            objResult.Append("\"category\":\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["definition"]))
                        {
                            objResult.Append("\"definition\":[\"" + L1000_EscapeJsonString(L1000_ReplaceDoubleQuote(dr["definition"].ToString().Trim())).Replace("<br />", "\",\"") + "\"]");
                        }
                        else
                        {
                            objResult.Append("\"definition\":[]");
                        }
                        if (iCount < dsResult.Tables[3].Rows.Count)
                        {
                            objResult.Append("},");
                            iCount = iCount + 1;
                        }
                        else
                        {
                            objResult.Append("}");
                        }

                    }
                    objResult.Append("],");
                    #endregion Queue Macros

                    #region Calendar
                    iCount = 1;
                    objResult.Append("\"calendar\":[");
                    // Table 4 holds the calendars. Each one gets a key and a one-element name
                    // array.
                    foreach (DataRow dr in dsResult.Tables[4].Rows)
                    {
                        objResult.Append("{");
                        if (!System.DBNull.Value.Equals(dr["pckey_calendar"]))
                        {
                            objResult.Append("\"pckey\":\"" + dr["pckey_calendar"].ToString() + "\",");
                        }
                        else
                        {
                            objResult.Append("\"pckey\":\"\"\",");
                        }
                        if (!System.DBNull.Value.Equals(dr["name"]))
                        {
                            objResult.Append("\"name\":[\"" + L1000_EscapeJsonString(dr["name"].ToString()) + "\"]");
                        }
                        else
                        {
                            objResult.Append("\"name\":[]");
                        }
                        if (iCount < dsResult.Tables[4].Rows.Count)
                        {
                            objResult.Append("},");
                            iCount = iCount + 1;
                        }
                        else
                        {
                            objResult.Append("}");
                        }
                    }
                    // The calendar array is the last member, so it has no trailing comma before
                    // the closing brace.
                    objResult.Append("]");
                    #endregion Calendar
                    objResult.Append("}");
                }
            }
        }
        catch (Exception Exc)
        {
            // If an error occurs, for example when fewer than five tables come back, the text
            // built so far is still returned.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, Exc, "Error in L2034_GetAlertMacroDetailsAsJson");
        }
        finally
        {
            dsResult = null;
        }

        // objResult is created before the data call, so this always returns a string. It is empty
        // when nothing was appended.
        return objResult.ToString();
    }

    #endregion OtherUtilities


}
