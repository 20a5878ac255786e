/*
 * Saves one alert definition, received as XML text with an ALERT root element, into the AJS_ALERT
 * table and reports back its key and last modification time. The pckey element decides the path.
 * When it is empty, an INSERT is built whose OUTPUT clause returns the new key. When it is not, an
 * UPDATE is built for that row's editable columns. Both statements are assembled as SQL text in
 * one StringBuilder, element by element, and optional elements become NULL when empty. The builder
 * is then cleared and reused for a SELECT that reads back modify_time for the same key, and the
 * boolean result is true only when OUT_szError ends up empty.
 */
using System;
using System.Linq;
using System.Text;
using System.Xml;
using GarroLia;
using System.Web.UI.WebControls;
using System.Data.Common;

public partial class Functions
{
    /// <summary>
    /// Returns true when no error text is left in OUT_szError. OUT_iNewPCKey receives the newly
    /// inserted key or the existing key being updated, and 0 when no key text parses as an integer.
    /// OUT_szModifiedTime receives the row's modify_time after formatting, or stays empty when the
    /// save is skipped or fails before the read-back. All failures, from the database helper or
    /// from exceptions, are reported through OUT_szError rather than thrown to the caller.
    /// </summary>
    public bool L2100_SaveAlertDefinition(string IN_szXMLData, string IN_szUserName, out int OUT_iNewPCKey, out string OUT_szModifiedTime, out string OUT_szError)
    {
        // Records entry into the method at the internals log level before any work is done, so a
        // trace shows the call even when parsing fails immediately.
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "L2100_SaveAlertDefinition");
        DBOperation objDBOperation = null;
        XmlDocument objXmlDoc = null;
        XmlNode objXmlNode = null;
        Boolean bIsReturnStatus = false;
        // iMAX_COMMAND_LINES is 6 because both statements write exactly six columns,
        // command_line_1 through command_line_6. iCommandLinesArrayCount holds how many command
        // children the XML supplied, clamped to that maximum.
        int iMAX_COMMAND_LINES = 6, iLoop = 0, iCommandLinesArrayCount = 0;
        String szPCKeyToUpdate = String.Empty;  // It may be a insert/update, so datatype is a string
        // Each appended SQL fragment ends with this CR LF pair, so the generated statement has one
        // column or value per line; SQL Server treats the line breaks as ordinary whitespace.
        String SZ_COLUMN_SEPERATOR = "\r\n";
        StringBuilder sbQuery = null;

        // The out strings are set before the try so every exit, including an exception thrown on
        // the first statement, leaves them defined; OUT_iNewPCKey is assigned later by TryParse
        // after the finally block.
        OUT_szError = String.Empty;
        OUT_szModifiedTime = String.Empty;

        try
        {
            szPCKeyToUpdate = String.Empty;
            String szXmlData = IN_szXMLData;

            // The DBOperation constructor reports a setup failure through OUT_szError instead of
            // throwing, which is why the error string is tested immediately afterwards.
            objDBOperation = new DBOperation(out OUT_szError);

            // When the constructor left error text, no XML is parsed and no SQL runs. Control
            // falls through to the end, where TryParse on the empty key yields 0 and the method
            // returns false.
            if (String.IsNullOrEmpty(OUT_szError))
            {
                    sbQuery = new StringBuilder();
                    objXmlDoc = new System.Xml.XmlDocument();
                    // LoadXml throws XmlException on malformed text; the catch block turns that
                    // into OUT_szError, and nothing reaches the database.
                    objXmlDoc.LoadXml(szXmlData);

                    // Selects the child named ALERT of the document node, so only a root element
                    // with that exact name matches. Any other root gives null, and the next line
                    // then throws NullReferenceException, which the catch below handles.
                    objXmlNode = objXmlDoc.SelectSingleNode("ALERT");
                    


                    // An empty pckey element means a new alert, so the INSERT branch runs; any
                    // other text means an existing row, so the UPDATE branch runs. A missing pckey
                    // element makes SelectSingleNode return null and throws here.
                    if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pckey").InnerText))
                    {

                        //This is a new insert, no pckey, so we gonna insert here
                        sbQuery.Append(" INSERT INTO [AJS_ALERT](" + SZ_COLUMN_SEPERATOR);
                        // The column list must stay in the same order as the values appended
                        // below, one value per column. For example, [alert] comes first and is
                        // filled from the name element; inserting a column here without adding its
                        // value at the matching position shifts every later value into the wrong
                        // column.
                        sbQuery.Append("     [alert],[priority],[description],[use_beep],[use_command],[use_email]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [use_message],[use_pager],[use_tag]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [email_attach],[email_cc],[email_include_detail_option],[email_include_log],[email_message]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [email_subject],[email_to],[email_type]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [phone],[pagerid],[baudrate],[comport],[pager_type],[retry_if_fail]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [retry_delay],[retry_times],[text_limit],[include_detail_option],[message]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [init_string],[debug_filespec],[end_string],[debug_level],[data_bit],[stop_bit]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [parity],[flow_control],[parity_check],[timing_cap],[dial_type]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [bell_duration],[bell_frequency],[bell_repeat]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [command_line_1],[command_line_2],[command_line_3],[command_line_4],[command_line_5],[command_line_6]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [message_message],[message_sendto],[message_include_detail_option]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [tag_alert],[tag_comment],[tag_include_detail],[tag_message],[tag_server],[tag_summary]," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append("     [ownername],[fromnode],[create_time],[modify_time]" + SZ_COLUMN_SEPERATOR);
                        // OUTPUT INSERTED.pckey makes the INSERT return the key SQL Server
                        // assigned to the new row as a one-row result. C1030_GetValue reads that
                        // result back as a scalar further down.
                        sbQuery.Append(")    OUTPUT INSERTED.pckey  VALUES ( " + SZ_COLUMN_SEPERATOR);

                        // Optional elements follow one pattern: empty text becomes an unquoted
                        // NULL, and anything else is passed through L1000_EscapeSQLString and
                        // wrapped in single quotes. Here name fills the [alert] column.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("name").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("name").InnerText) + "'," + SZ_COLUMN_SEPERATOR);


                        // Required elements such as priority are always quoted, even when empty,
                        // so an empty element becomes the string literal '' rather than NULL.
                        // Every value is sent as a string literal, and any conversion to the
                        // column's type is left to SQL Server.
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/priority").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("basic/description").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/description").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The six basic/use_* flags are copied as quoted text in the same order as
                        // [use_beep] through [use_tag] in the column list.
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_beep").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_command").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_email").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_pager").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_tag").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The email attachment and cc fields are optional, so empty elements
                        // become NULL.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_attach").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_attach").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_cc").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_cc").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The detail-option and include-log flags are always written as quoted
                        // text, even when empty.
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_include_log").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_message").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);


                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_subject").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_subject").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_to").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_to").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // Phone and pager id are optional; the serial settings that follow,
                        // baudrate through include_detail_option, are always quoted.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/phone").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/phone").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/pagerid").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/pagerid").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/baudrate").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/comport").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/pager_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_if_fail").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_delay").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_times").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/text_limit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/message").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/init_string").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/debug_filespec").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/debug_filespec").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/end_string").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // debug_level is the one value in the INSERT whose empty case writes the
                        // number 0 instead of NULL. The UPDATE branch below always quotes
                        // debug_level, so an empty element there sends '' instead.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/debug_level").InnerText))
                            sbQuery.Append("0, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/debug_level").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/data_bit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/stop_bit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/parity").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/flow_control").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/parity_check").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/timing_cap").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/dial_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        // The three bell settings come from a separate bell element but fill the
                        // columns listed right after dial_type.
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_duration").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_frequency").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_repeat").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The number of child nodes under command decides how many command lines
                        // are read. Zero children takes the else branch, which writes six NULLs. A
                        // missing command element throws here and is caught below.
                        if (!objXmlNode.SelectSingleNode("command").ChildNodes.Count.Equals(0))
                        {
                            iCommandLinesArrayCount = Convert.ToInt32(objXmlNode.SelectSingleNode("command").ChildNodes.Count);

                            // Clamps the count to six so no more values are written than there are
                            // command_line columns. For example, eight children still produce
                            // exactly six values.
                            if (iCommandLinesArrayCount > iMAX_COMMAND_LINES)
                            {
                                iCommandLinesArrayCount = iMAX_COMMAND_LINES;
                            }
                            
                            // Looks each line up by name, command_line_1 up to command_line_N, not
                            // by position among the children. For example, children command_line_1
                            // and command_line_3 give a count of 2. The loop then asks for
                            // command_line_2, gets null, and throws.
                            for (iLoop = 0; iLoop < iCommandLinesArrayCount; iLoop++)
                            {
                                sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("command/command_line_" + (iLoop + 1)).InnerText) + "' ," + SZ_COLUMN_SEPERATOR);
                            }

                            
                            // Pads with NULL so the INSERT always supplies six command values. For
                            // example, a count of 2 writes two quoted lines followed by four
                            // NULLs, keeping the later values aligned with their columns.
                            if (iCommandLinesArrayCount < iMAX_COMMAND_LINES)
                            {
                                for (iLoop = 0; iLoop < (iMAX_COMMAND_LINES - iCommandLinesArrayCount); iLoop++)
                                {
                                    sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                                }
                            }
                            
                        }
                        else
                        {
                            // With no command children at all, all six command columns receive
                            // NULL.
                            for (iLoop = 0; iLoop < iMAX_COMMAND_LINES; iLoop++)
                            {
                                sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                            }
                        }

                        // The message text and send-to fields are optional; the detail option
                        // after them is always quoted.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("message/message_message").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("message/message_sendto").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_sendto").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The console tag fields are optional except tag_include_detail, which is
                        // always quoted.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_alert").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_alert").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_comment").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_comment").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_include_detail").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_message").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_server").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_server").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_summary").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_summary").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The owner element fills [ownername] and node fills [fromnode], both
                        // optional.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("owner").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("owner").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("node").InnerText))
                            sbQuery.Append("NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" '" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("node").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // create_time and modify_time are both set from the server clock with
                        // GETDATE(), so a fresh row starts with the two times equal.
                        sbQuery.Append(" GETDATE()," + SZ_COLUMN_SEPERATOR);
                        // The final value has no trailing comma because it closes the VALUES list.
                        sbQuery.Append(" GETDATE()" + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append("\t) " + SZ_COLUMN_SEPERATOR);

                        // The scalar returned by the OUTPUT clause is the new row's key, kept as
                        // text so the modify_time query below can use it for either branch.
                        szPCKeyToUpdate = objDBOperation.C1030_GetValue(sbQuery.ToString(), out OUT_szError).ToString();
                    }
                    else
                    {
                        // The key is parsed to an int and printed back, so the WHERE clauses
                        // receive the integer's own text form. For example, "0042" becomes "42".
                        // Text that is not an integer throws FormatException here, before any SQL
                        // is built.
                        szPCKeyToUpdate = Convert.ToInt32(objXmlNode.SelectSingleNode("pckey").InnerText).ToString();

                        //This is a Update

                        sbQuery.Append("UPDATE\t[AJS_ALERT]\tSET " + SZ_COLUMN_SEPERATOR);
                        
                        // The SET list starts at priority and has no [alert] or [create_time]
                        // entry, so an update leaves the stored name and creation time as they
                        // were.
                        sbQuery.Append(" [priority]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/priority").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The update follows the insert's rules per field: optional elements set
                        // the column to NULL when empty, and required ones are always quoted.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("basic/description").InnerText))
                            sbQuery.Append(" [description]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [description]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/description").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" [use_beep]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_beep").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [use_command]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_command").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [use_email]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_email").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [use_message]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [use_pager]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_pager").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [use_tag]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("basic/use_tag").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // Empty attachment and cc elements clear the stored values to NULL rather
                        // than leaving them unchanged.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_attach").InnerText))
                            sbQuery.Append(" [email_attach]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [email_attach]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_attach").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                            
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_cc").InnerText))
                            sbQuery.Append(" [email_cc]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [email_cc]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_cc").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        
                        sbQuery.Append(" [email_include_detail_option]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [email_include_log]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_include_log").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_message").InnerText))
                            sbQuery.Append(" [email_message]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [email_message]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_subject").InnerText))
                            sbQuery.Append(" [email_subject]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [email_subject]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_subject").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("email/email_to").InnerText))
                            sbQuery.Append(" [email_to]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [email_to]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_to").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        
                        sbQuery.Append(" [email_type]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("email/email_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // As in the insert, phone and pager id may be cleared to NULL, and the
                        // serial settings that follow are always quoted.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/phone").InnerText))
                            sbQuery.Append(" [phone]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [phone]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/phone").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/pagerid").InnerText))
                            sbQuery.Append(" [pagerid]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [pagerid]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/pagerid").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        
                        sbQuery.Append(" [baudrate]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/baudrate").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [comport]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/comport").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [pager_type]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/pager_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [retry_if_fail]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_if_fail").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [retry_delay]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_delay").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [retry_times]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/retry_times").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [text_limit]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/text_limit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [include_detail_option]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // The pager message column is cleared to NULL when its element is empty.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/message").InnerText))
                            sbQuery.Append("[message]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [message]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" [init_string]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/init_string").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("pager/debug_filespec").InnerText))
                            sbQuery.Append(" [debug_filespec]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [debug_filespec]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/debug_filespec").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" [end_string]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/end_string").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        // Unlike the insert, debug_level is always quoted here, so an empty
                        // element is stored as '' and not as 0.
                        sbQuery.Append(" [debug_level]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/debug_level").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [data_bit]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/data_bit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [stop_bit]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/stop_bit").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" [parity]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/parity").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        sbQuery.Append(" [flow_control]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/flow_control").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [parity_check]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/parity_check").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [timing_cap]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/timing_cap").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [dial_type]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("pager/dial_type").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [bell_duration]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_duration").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [bell_frequency]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_frequency").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        sbQuery.Append(" [bell_repeat]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("bell/bell_repeat").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // Same counting, clamping and by-name lookup as in the insert branch, but
                        // each value is written as a named assignment, so position in the list
                        // does not matter here.
                        if (!objXmlNode.SelectSingleNode("command").ChildNodes.Count.Equals(0))
                        {
                            iCommandLinesArrayCount = Convert.ToInt32(objXmlNode.SelectSingleNode("command").ChildNodes.Count);

                            if (iCommandLinesArrayCount > iMAX_COMMAND_LINES)
                            {
                                iCommandLinesArrayCount = iMAX_COMMAND_LINES;
                            }

                            for (iLoop = 0; iLoop < iCommandLinesArrayCount; iLoop++)
                            {
                                // The column number and the element number both come from iLoop +
                                // 1, so command_line_3 in the XML always updates [command_line_3].
                                sbQuery.Append(" [command_line_" + (iLoop + 1) + "]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("command/command_line_" + (iLoop + 1)).InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                            }

                            if (iMAX_COMMAND_LINES > iCommandLinesArrayCount)
                            {
                                // Starts at the supplied count so numbering continues where the
                                // quoted lines stopped. For example, a count of 4 sets
                                // [command_line_5] and [command_line_6] to NULL and clears any
                                // lines left from an earlier save.
                                for (iLoop = iCommandLinesArrayCount; iLoop < iMAX_COMMAND_LINES; iLoop++)
                                {
                                    sbQuery.Append(" [command_line_" + (iLoop + 1) + "]= NULL," + SZ_COLUMN_SEPERATOR);
                                }
                            }
                        }
                        else
                        {
                            // No command children clears all six command columns on the existing
                            // row.
                            for (iLoop = 0; iLoop < iMAX_COMMAND_LINES; iLoop++)
                            {
                                sbQuery.Append (" [command_line_" + (iLoop + 1) + "]= NULL," + SZ_COLUMN_SEPERATOR);
                            }
                        }

                        // message_sendto_opt is written only by the UPDATE branch. The test is
                        // negated: non-empty text is quoted and stored, and empty text stores '0'.
                        // A missing element still throws, because InnerText is read before the
                        // test.
                        if (!String.IsNullOrEmpty(objXmlNode.SelectSingleNode("message/message_sendto_opt").InnerText))
                            sbQuery.Append(" [message_sendto_opt]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_sendto_opt").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [message_sendto_opt]='0'," + SZ_COLUMN_SEPERATOR);

                        // The remaining message and console fields use the same NULL-when-empty
                        // pattern as the insert.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("message/message_message").InnerText))
                            sbQuery.Append(" [message_message]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [message_message]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("message/message_sendto").InnerText))
                            sbQuery.Append(" [message_sendto]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [message_sendto]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_sendto").InnerText) + "'," + SZ_COLUMN_SEPERATOR);                        

                        sbQuery.Append(" [message_include_detail_option]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("message/message_include_detail_option").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_alert").InnerText))
                            sbQuery.Append(" [tag_alert]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [tag_alert]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_alert").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_comment").InnerText))
                            sbQuery.Append(" [tag_comment]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [tag_comment]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_comment").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        
                        sbQuery.Append(" [tag_include_detail]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_include_detail").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_message").InnerText))
                            sbQuery.Append(" [tag_message]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [tag_message]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_message").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_server").InnerText))
                            sbQuery.Append("[tag_server]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [tag_server]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_server").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("console/tag_summary").InnerText))
                            sbQuery.Append("[tag_summary]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [tag_summary]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("console/tag_summary").InnerText) + "'," + SZ_COLUMN_SEPERATOR);
                        
                        // owner and node map to [ownername] and [fromnode], as in the insert.
                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("owner").InnerText))
                            sbQuery.Append("[ownername]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [ownername]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("owner").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        if (String.IsNullOrEmpty(objXmlNode.SelectSingleNode("node").InnerText))
                            sbQuery.Append("[fromnode]=NULL, " + SZ_COLUMN_SEPERATOR);
                        else
                            sbQuery.Append(" [fromnode]='" + L1000_EscapeSQLString(objXmlNode.SelectSingleNode("node").InnerText) + "'," + SZ_COLUMN_SEPERATOR);

                        // modify_time is the last assignment and has no trailing comma. Every
                        // earlier entry ends with one, so a new SET entry must go above this line.
                        sbQuery.Append("\t    [modify_time] = GETDATE() " + SZ_COLUMN_SEPERATOR);
                        // The WHERE clause uses the integer text produced from pckey, so exactly
                        // that row is targeted.
                        sbQuery.Append(" WHERE [pckey] = " + szPCKeyToUpdate + SZ_COLUMN_SEPERATOR);

                        // Runs the UPDATE through the helper, which reports failure through
                        // OUT_szError. The same key is then used to read back modify_time.
                        objDBOperation.C1020_UpdateData(sbQuery.ToString(), out OUT_szError);
                    }                    
                    sbQuery.Length = 0; //Emptyng it first

                    // The SELECT reads modify_time back from the row just inserted or updated.
                    // This works for both branches because szPCKeyToUpdate holds the new key after
                    // an insert and the existing key after an update.
                    sbQuery.Append(" SELECT  [modify_time] " + SZ_COLUMN_SEPERATOR);
                    sbQuery.Append(" FROM    [AJS_ALERT] " + SZ_COLUMN_SEPERATOR);
                    sbQuery.Append(" WHERE   [pckey] = " + szPCKeyToUpdate + " " + SZ_COLUMN_SEPERATOR);

                    // This call assigns OUT_szError again, so when it returns, the error string
                    // reflects this read-back query.
                    OUT_szModifiedTime = objDBOperation.C1030_GetValue(sbQuery.ToString(), out OUT_szError).ToString();

                    // Formatting is applied only when a time came back, so an empty result leaves
                    // OUT_szModifiedTime empty instead of passing empty text to L1140_FormatDate.
                    if (!String.IsNullOrEmpty(OUT_szModifiedTime))
                    {
                        OUT_szModifiedTime = L1140_FormatDate(OUT_szModifiedTime);
                    }

                
            }
        }
        catch (Exception EX)
        {
            // Any exception in parsing, XPath lookup, key conversion or a database call is logged
            // at the low level together with the exception object.
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, EX, "Error in L2100_SaveAlertDefinition");

            // The exception message becomes the error returned to the caller. szPCKeyToUpdate
            // keeps whatever it already held, so a failure after the insert still reports the new
            // key.
            OUT_szError = EX.Message;
        }
        finally
        {
            // Drops the local references on every path.
            objXmlNode = null;
            sbQuery = null;
            objDBOperation = null;
        }

        // TryParse always assigns its out value. Empty or non-integer key text gives 0, and text
        // such as "42" gives 42, the new or existing key.
        int.TryParse(szPCKeyToUpdate, out OUT_iNewPCKey);

        // Success is judged only by the final content of OUT_szError, not by whether a row was
        // actually changed.
        if (String.IsNullOrEmpty(OUT_szError))
        {
            bIsReturnStatus = true;
        }

        // Returns false when the constructor, a query or an exception left error text, and true
        // otherwise.
        return bIsReturnStatus;
    }
    
}
