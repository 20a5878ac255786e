/*
 * xUnit tests that drive the web console's Encryption, Functions, JobFilter, RegistryReading and
 * AUDIT_LOG classes in-process, with no web server. The constructor sets up HttpContext.Current
 * and the Web.config app settings before any class under test runs. Tests that read the
 * scheduler's registry configuration write one value under the current user through
 * WithSchedulerRegistryValue, and the whole tree is deleted afterwards. The remaining tests run
 * with no database and expect failures to come back as return values and error texts.
 */
using System;
using System.Linq;
using Microsoft.Win32;
using Xunit;

public class WebConsoleTests
{
    /// <summary>
    /// xUnit builds a new instance for each test, so every test gets a fresh context and an empty
    /// session.
    /// </summary>
    public WebConsoleTests()
    {
        TestRequest.Start();
    }

    /// <summary>
    /// What a client does: asks for the public key, RSA-encrypts the user name and password with it
    /// and sends them back in hex.
    /// </summary>
    static string LogIn(string user, string password, string machine)
    {
        // The answer is split on "|||". Part 0 is the "exponent,modulus" key that RsaClient
        // encrypts with. Part 1 goes back to ValidateUser unchanged as its fourth argument.
        string[] answer = new Encryption().C5010_GetPublicKey().Split(new[] { "|||" }, StringSplitOptions.None);
        return new Encryption().C5020_ValidateUser(RsaClient.Encrypt(answer[0], user), RsaClient.Encrypt(answer[0], password), machine, answer[1]);
    }

    /// <summary>
    /// Runs a test with one value set under the scheduler's registry key, then removes the key.
    /// </summary>
    static void WithSchedulerRegistryValue(string subKey, string name, object value, Action test)
    {
        // The subKey is appended as is, so callers pass "" or a path that starts with a backslash,
        // such as "\\GUI". The key is closed before the test runs.
        using (RegistryKey key = Registry.CurrentUser.CreateSubKey("SOFTWARE\\Pelvatra\\SchedulingEngine" + subKey))
            key.SetValue(name, value);
        try
        {
            test();
        }
        finally
        {
            // This removes the whole vendor tree, not just the one value. It runs even when the
            // test throws.
            Registry.CurrentUser.DeleteSubKeyTree("SOFTWARE\\Pelvatra");
        }
    }

    [Fact]
    public void LoginGivesAKeyThatOnlyItsMachinePasses()
    {
        // On success the test expects a key made only of digits. Wrong credentials, here the same
        // ones in lower case, are expected to give the text "Invalid User".
        string key = LogIn("WEBADMIN", "Console-2026", "WEB-01");
        Assert.True(key.All(char.IsDigit), key);
        Assert.True(new Encryption().C5030_ValidateKey(key, "WEB-01"));
        // The key passes only for the machine name that was given at login.
        Assert.False(new Encryption().C5030_ValidateKey(key, "WEB-02"));
        Assert.False(new Encryption().C5030_ValidateKey("123456", "WEB-01"));
        Assert.Equal("Invalid User", LogIn("webadmin", "console-2026", "WEB-01"));

        // Two clients asking for a key at the same moment each keep their own key pair.
        string[] first = new Encryption().C5010_GetPublicKey().Split(new[] { "|||" }, StringSplitOptions.None);
        // This second login happens between fetching `first` and using it, and it must not disturb
        // the key pair that `first` belongs to.
        Assert.True(LogIn("WEBADMIN", "Console-2026", "WEB-01").All(char.IsDigit));
        Assert.True(new Encryption().C5020_ValidateUser(RsaClient.Encrypt(first[0], "WEBADMIN"), RsaClient.Encrypt(first[0], "Console-2026"), "WEB-01", first[1]).All(char.IsDigit));
    }

    [Fact]
    public void DatesAreFormattedForDisplay()
    {
        var functions = new Functions();
        var date = new DateTime(2026, 3, 7, 9, 5, 4);
        // With no format argument the expected text drops the seconds; with gk_szDateFormat1 the
        // seconds are kept.
        Assert.Equal("7 Mar 2026 09:05", functions.L1140_FormatDate(date));
        Assert.Equal("7 Mar 2026 09:05:04", functions.L1140_FormatDate(date, Global.gk_szDateFormat1));
        // The three-argument form reads the input with the second format and writes it with the
        // third.
        Assert.Equal("7 Mar 2026 09:05", functions.L1140_FormatDate("03/07/2026 09:05", Global.gk_szDateFormatDefault, Global.gk_szArchivedJobDateFormat));
        Assert.Equal("", functions.L1140_FormatDate(DBNull.Value));
        Assert.Equal("soon", functions.L1140_FormatDate("soon"));
    }

    [Fact]
    public void DatesAreSavedInIsoForm()
    {
        var functions = new Functions();
        // Every accepted input ends in ISO form, including the current culture's DateTime.ToString
        // output; missing seconds become ":00" and text that can't be parsed is returned
        // unchanged.
        Assert.Equal("2026-03-07T09:05:04", functions.L2080_FormatDateForSaving("7 Mar 2026 09:05:04"));
        Assert.Equal("2026-03-07T09:05:00", functions.L2080_FormatDateForSaving("7 Mar 2026 09:05"));
        Assert.Equal("2026-03-07T09:05:04", functions.L2080_FormatDateForSaving("2026-03-07T09:05:04"));
        Assert.Equal("2026-03-07T09:05:04", functions.L2080_FormatDateForSaving(new DateTime(2026, 3, 7, 9, 5, 4).ToString()));
        Assert.Equal("never", functions.L2080_FormatDateForSaving("never"));
    }

    [Fact]
    public void StatusCodesGetTheirText()
    {
        var functions = new Functions();
        Assert.Equal(Global.C_JOB_STATUS_HELD_TXT, functions.L1120_GetStatus("8"));
        Assert.Equal(Global.C_JOB_STATUS_DEPENDENCY_TXT, functions.L1120_GetStatus("99"));
        // Unknown numbers and text that isn't a number both map to "".
        Assert.Equal("", functions.L1120_GetStatus("42"));
        Assert.Equal("", functions.L1120_GetStatus("held"));
    }

    [Fact]
    public void JobFilterReadsItsXml()
    {
        JobFilter filter = JobFilter.FromXmlString(
            "<JobFilter><JobMask JobName=\"NIGHT*\" JobClass=\"\" /><JobStatusMask><Status id=\"1\" status_id=\"8\" selected=\"true\" /></JobStatusMask>" +
            "<DateMask ShowAllJobs=\"true\" StartTime=\"08:00\" /></JobFilter>");
        Assert.Equal("NIGHT*", filter.JobMasks.JobName);
        Assert.Equal("8", filter.JobStatusMasks.StatusList.Single().status_id);
        Assert.Equal("true", filter.DateMasks.ShowAllJobs);
        // A mask element missing from the XML leaves its property null, and any other root element
        // throws.
        Assert.Null(filter.QueueEngineMasks);
        Assert.ThrowsAny<InvalidOperationException>(() => JobFilter.FromXmlString("<Other />"));
    }

    [Fact]
    public void EscapeHelpersQuoteForJsonSqlAndHtml()
    {
        var functions = new Functions();
        // A worked case from these expectations: the leading space is trimmed, the backslash is
        // doubled, quotes are doubled, CRLF becomes "<br />", and everything from the NUL
        // character onward is dropped.
        Assert.Equal("a\\\\b \"\"q\"\"<br />c", functions.L1000_EscapeJsonString(" a\\b \"q\"\r\nc\0tail"));
        Assert.Equal("O''Neil", functions.L1000_EscapeSQLString("O'Neil"));
        Assert.Equal("&quotes&x&quotes&", functions.L1000_ReplaceDoubleQuote("\"x\""));
        Assert.Null(functions.L1000_EscapeJsonString(null));
    }

    [Fact]
    public void ConnectionStringKeepsDsnUserAndPasswordFromTheRegistry()
    {
        WithSchedulerRegistryValue("", "ODBC_DATASOURCE", "DSN=AJS;SERVER=127.0.0.1;UID=ajs;DATABASE=ajs;PWD=secret", () =>
        {
            // Only DSN, UID and PWD are kept, each ending with ';'; SERVER and DATABASE are
            // dropped.
            Assert.Equal("DSN=AJS;UID=ajs;PWD=secret;", new RegistryReading().C4010_GetConnectionString());
        });
    }

    [Fact]
    public void QueueEngineRightsDecideWhichEnginesTheUserMayListActOnAndDelete()
    {
        // A string array is stored as a multi-string registry value.
        WithSchedulerRegistryValue("\\GUI", "AQE_SERVERS", new[] { "QE_DENIED", "QE_FULL", "QE_READ", "QE_RUN" }, () =>
        {
            var functions = new Functions();
            // Each entry pairs an engine name with a level, separated by "||". With every flag
            // false, all engines except QE_DENIED are listed. Setting the sixth argument also
            // drops QE_READ, and setting the eighth as well leaves only QE_FULL.
            string rights = "QE_DENIED||1,QE_READ||2,QE_FULL||3,QE_RUN||4";
            Assert.Equal(" QE IN ('QE_FULL','QE_READ','QE_RUN')   ", functions.L2022_GetAllAllowedQueueEngineList("3", rights, "QE", "", null, false, false, false));
            Assert.Equal(" QE IN ('QE_FULL','QE_RUN')   ", functions.L2022_GetAllAllowedQueueEngineList("3", rights, "QE", "", null, true, false, false));
            Assert.Equal(" QE IN ('QE_FULL')   ", functions.L2022_GetAllAllowedQueueEngineList("3", rights, "QE", "", null, true, false, true));
        });
    }

    [Fact]
    public void ServerTypesTurnIntoNamesAndBack()
    {
        var functions = new Functions();
        // With true, numbers and names convert both ways using the gk_iQEServerType values. With
        // false, the gk_iServerType values are used, the name is matched case-insensitively, and a
        // QE number gives "".
        Assert.Equal("SAP", functions.L2200_GetServerTypeOrName(Global.gk_iQEServerTypeSAP.ToString(), true));
        Assert.Equal("AIX", functions.L2200_GetServerTypeOrName(Global.gk_iQEServerTypeAIX.ToString(), true));
        Assert.Equal(Global.gk_iQEServerTypeSAP.ToString(), functions.L2200_GetServerTypeOrName("SAP", true));
        Assert.Equal(Global.gk_iServerTypeSAP.ToString(), functions.L2200_GetServerTypeOrName("sap", false));
        Assert.Equal("", functions.L2200_GetServerTypeOrName(Global.gk_iQEServerTypeSAP.ToString(), false));
    }

    [Fact]
    public void EachQueueLineIsCheckedOnItsOwn()
    {
        WithSchedulerRegistryValue("\\GUI", "AQE_SERVERS", new[] { "SRV1", "SRV2" }, () =>
        {
            var functions = new Functions();
            string invalid;
            // Lines are split on CRLF, and a server with no queue part is accepted.
            Assert.True(functions.L2220_ValidateQueue("SRV1\\[DEFAULT]\r\nSRV2", out invalid));
            Assert.False(functions.L2220_ValidateQueue("SRV1\\[DEFAULT]\r\nSRV3", out invalid));
            // The first line that fails is reported with "\\*" appended.
            Assert.Equal("SRV3\\*", invalid);
            // A server with its separator but no queue is not taken as valid.
            Assert.False(functions.L2220_ValidateQueue("SRV1\\", out invalid));
        });
    }

    [Fact]
    public void WithoutTheSchedulerDatabaseActionsReturnFalseWithTheCause()
    {
        var functions = new Functions();
        int key;
        string modified, error;
        Assert.False(functions.L2420_RenameCalendarDefinition(1, "MONTH_END", out modified, out error));
        // The ADO.NET message for a missing connection string is expected to reach the caller
        // through the error out parameter.
        Assert.Equal("The ConnectionString property has not been initialized.", error);
        Assert.False(functions.L2100_SaveAlertDefinition("", "webadmin", out key, out modified, out error));
        Assert.False(functions.L2380_SaveCalendarDefinition("", "webadmin", out key, out modified, out error));
        // Empty definition XML fails at parsing, before any database work.
        Assert.Equal("Root element is missing.", error);
    }

    [Fact]
    public void AuditLogReachesTheAuditLibraryAndFailsWithoutSqlServer()
    {
        var audit = new AUDIT_LOG();
        // The parse returns false because no SQL Server is reachable; the next assertion checks
        // the connection string that the audit library builds.
        Assert.False(audit.L600_ParseJsonStringToAudit("{\"machine\":\"WEB-01\",\"user\":\"webadmin\",\"logoff_seconds\":{\"old_value\":600,\"new_value\":900}}", "url_access"));
        Assert.Equal("server=127.0.0.1;database=AJS_AUDIT;User Id=sa;Password=Console-2026;",
            LANRIMEX.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetConnectionString());
    }
}
