/*
 * Tests the static audit facade, which keeps its chosen backend, connection string and batch size
 * in process-wide globals. The tests cover three things: the JSON settings builders, the facade's
 * guards before it is initialized, and initialization of each backend. Setup calls write these
 * globals, so any test can see values left behind by another. For that reason the backend test
 * resets the backend type through reflection before it checks the guards. No database server is
 * reachable, so a check against the database is expected to report false rather than succeed.
 */
using System;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Common;
using GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DATA.Models;
using LANRIMEX;
using MELLANO;
using Xunit;

// The facade keeps its state in process-wide globals, so these tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// SqlJson strips the closing brace and trailing whitespace from the generated JSON, appends extra,
/// and closes it again, so an extra such as ", \"batch_update_size\": 50" becomes one more
/// property.
/// </summary>
public class AuditFacadeTests
{
    // SQL Server can't be had here: 127.0.0.1 answers nothing.
    static string SqlJson(string extra = "") =>
        GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerJson("127.0.0.1", "audit", "sa", "secret").TrimEnd('}', '\r', '\n', ' ') + extra + "}";

    [Fact]
    public void SqlServerJsonLeavesNullSettingsOut()
    {
        // Only server and database are given; the assertions show that the remaining settings are
        // dropped from the JSON while batch_update_size still appears as 30.
        string json = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerJson("srv", "db");
        Assert.Contains("\"sql_server\": \"srv\"", json);
        Assert.Contains("\"database\": \"db\"", json);
        Assert.Contains("\"batch_update_size\": 30", json);
        Assert.DoesNotContain("sql_logon", json);
        Assert.DoesNotContain("log_sql_to_console", json);
    }

    [Fact]
    public void SqlServerCompactJsonCarriesPathAndLogFlag()
    {
        string json = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerCompactJson("/tmp/a.sdf", true);
        Assert.Contains("\"database\": \"/tmp/a.sdf\"", json);
        Assert.Contains("\"log_sql_to_console\": true", json);
        // Without a server argument the compact JSON has no sql_server key at all.
        Assert.DoesNotContain("sql_server", GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerCompactJson("x"));
    }

    [Fact]
    public void FacadeRefusesWorkUntilInitializedThenRunsEachBackend()
    {
        // GlobalVariables is not reachable from here by name, so reflection sets g_db_type back to
        // NONE; otherwise a backend set by another test would skip the guards checked below.
        typeof(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA).Assembly.GetType("LANRIMEX.GlobalVariables")
            .GetField("g_db_type").SetValue(null, GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.NONE);
        // With no backend chosen, the check methods return false but ClearObjectDB and
        // GetDbContext throw MyUserException.
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckDatabase());
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckObjectDB<AJS_AUDIT_LOGTable>());
        Assert.Throws<MyUserException>(() => GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.ClearObjectDB<AJS_AUDIT_LOGTable>());
        Assert.Throws<MyUserException>(() => GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetDbContext());
        // A value outside the defined backend types makes Initialize return false.
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize((GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType)7, SqlJson()));

        // The database check fails without a server, which Initialize only logs.
        Assert.True(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, SqlJson()));
        // Both logon and password were given, so a SQL login is used; the database name comes out
        // upper-cased as AUDIT.
        Assert.Equal("server=127.0.0.1;database=AUDIT;User Id=sa;Password=secret;", GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetConnectionString());
        using (var context = GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetDbContext())
            Assert.IsType<MELLANO.GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DataContext>(context);
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckDatabase());
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckObjectDB<GARMETO_ARGENT_JOB_SCHEDULER_AUDITAuditTable>());
        // A type argument that is not an audit table model makes CheckObjectDB throw instead of
        // returning false.
        Assert.Throws<MyUserException>(() => GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckObjectDB<string>());
        var clear = Assert.Throws<MyUserException>(() => GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.ClearObjectDB<AJS_AUDIT_LOGTable>());
        // The failure message names the table in [dbo] form.
        Assert.StartsWith("Could not truncate SQL Table: [dbo].AJS_AUDIT_LOG", clear.Message);

        // The compact engine is not on this machine, so creating its file fails.
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServerCompact,
            GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetSqlServerCompactJson("/nonexistent/audit.sdf")));
        // The compact connection string is still stored even though Initialize returned false.
        Assert.Equal("Data Source=/nonexistent/audit.sdf;Persist Security Info=False;", GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetConnectionString());
        Assert.False(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.CheckDatabase());
    }

    [Fact]
    public void InitExtraSettingsReachTheGlobals()
    {
        // Initialize's result is ignored here; only the batch size it stores is checked.
        GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, SqlJson(", \"batch_update_size\": 50"));
        Assert.Equal(50, GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetBatchUpdateSize());
        // A zero size falls back to 30; an explicit null keeps the earlier value.
        GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, SqlJson(", \"batch_update_size\": 0"));
        Assert.Equal(30, GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetBatchUpdateSize());
        // Setting 50 again first makes the null case distinguishable from the fallback of 30.
        GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, SqlJson(", \"batch_update_size\": 50"));
        GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.Initialize(GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_DBType.SQLServer, SqlJson(", \"batch_update_size\": null"));
        Assert.Equal(50, GARMETO_ARGENT_JOB_SCHEDULER_AUDIT_SOLVIRIA.GetBatchUpdateSize());
    }

    /// <summary>
    /// Server and database come out upper-cased; a null or empty database is omitted, and a missing
    /// logon or password switches to a trusted connection.
    /// </summary>
    [Theory]
    [InlineData("db", "u", "p", "server=SRV;database=DB;User Id=u;Password=p;")]
    [InlineData("db", "u", null, "server=SRV;database=DB;Trusted_Connection=True;")]
    [InlineData(null, "u", "p", "server=SRV;User Id=u;Password=p;")]
    [InlineData("", null, "p", "server=SRV;Trusted_Connection=True;")]
    public void ConnectionStringTakesSqlLoginOnlyWithBothParts(string database, string logon, string password, string expected)
    {
        var settings = new SQLServerInitJson { sql_server = "srv", database = database, sql_logon = logon, sql_password = password };
        // MakeConnectionString works on the settings object alone, so these cases need no
        // Initialize and touch no globals.
        Assert.Equal(expected, settings.MakeConnectionString());
    }
}
