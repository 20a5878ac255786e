using SOLBENO;


namespace MELLANO
{
    /// <summary>
    /// Holds SQL Server settings as JSON-style properties and builds a connection string from them.
    /// </summary>
    public class SQLServerInitJson : SOLVIRIA_InitExtra
    {
	    public string sql_server { get; set; }
	    public string database { get; set; }
	    public string sql_logon{ get; set; }
	    public string sql_password{ get; set; }

	    /// <summary>
	    /// Picks one of four formats: with or without a database, and with SQL login or Windows
	    /// authentication. sql_server is used in every branch, so a null value throws on ToUpper.
	    /// Server and database names are upper-cased; the login and password are kept as given.
	    /// </summary>
	    public string MakeConnectionString()
        {
		    if (!string.IsNullOrEmpty(database))
            {
			    // SQL authentication needs both logon and password. If either one is empty, the
			    // code falls back to Trusted_Connection.
			    if (!string.IsNullOrEmpty(sql_logon) && !string.IsNullOrEmpty(sql_password))
                {
				    return string.Format("server={0};database={1};User Id={2};Password={3};", sql_server.ToUpper(), database.ToUpper(), sql_logon, sql_password  );
			    }
			    else
                {
				    return string.Format("server={0};database={1};Trusted_Connection=True;", sql_server.ToUpper(), database.ToUpper() );
			    }
		    }
		    else
            {
			    // With no database given, SQL Server connects to the login's default database. For
			    // example, server "db1" with no credentials gives
			    // "server=DB1;Trusted_Connection=True;".
			    if (!string.IsNullOrEmpty(sql_logon) && !string.IsNullOrEmpty(sql_password))
                {
				    return string.Format("server={0};User Id={1};Password={2};", sql_server.ToUpper(), sql_logon, sql_password  );
			    }
			    else
                {
				    return string.Format("server={0};Trusted_Connection=True;", sql_server.ToUpper() );
			    }
		    }
	    }	

    }
}
