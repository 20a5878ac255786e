using System;
using System.Linq;
using System.Web;
using System.Data.Odbc;
using System.Data;
using System.Data.OleDb;

/// <summary>
/// This class handles the database operations such as Retrieving data from the database
/// And Inserting/Updating data into the database.
/// </summary>
public class DBOperation
{
    /// <summary>
    /// The connection string is chosen once in a constructor. Each query then opens its own
    /// connection with this string.
    /// </summary>
    string szConnectionString;
    Logger objLog = new Logger();

    /// <summary>
    /// This constructor initializes the connection string required for the database operations of Scheduling Engine 
    /// by reading the ODBC connection string from the registry.
    /// </summary>
    /// <param name="OUT_szError">Returns the Error Message from the Pelvatra Information Server, in case if any exception is raised.</param>
    public DBOperation(out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "DBOperation");
        OUT_szError = string.Empty;
        try
        {
            RegistryReading objReg = new RegistryReading();
            szConnectionString = objReg.C4010_GetConnectionString();
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in DBOperation");
            OUT_szError = ex.Message;
            throw ex;
        }
    }

    /// <summary>
    /// This constructor initializes the connection string required for the database operations of Getting Job Statuses 
    /// by reading the ODBC connection string from the registry.
    /// </summary>
    /// <param name="IN_bIsArchiveDatabase">Boolean value.True if  Archive database is used else false</param>
    /// <param name="OUT_szError">Returns the Error Message from the Pelvatra Information Server, in case if any exception is raised.</param>
    public DBOperation(bool IN_bIsArchiveDatabase, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "DBOperation");
        OUT_szError = string.Empty;
        try
        {
            RegistryReading objReg = new RegistryReading();
            // True selects the archive jobs connection string. False selects the runtime database.
            if (IN_bIsArchiveDatabase)
            {
                szConnectionString = objReg.C4040_GetArchiveJobsConnectionString();
            }
            else
            {// Runtime database
                szConnectionString = objReg.C4010_GetConnectionString();
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in DBOperation");
            OUT_szError = ex.Message;
            throw ex;
        }
    }

    /// <summary>
    /// This method performs the database operations of connecting to the database through the odbc connection created for the Pelvatra Schema.
    /// Retrieving data using a database query for engines available in the pelvatra database by executing an odbc command and odbc data adapter,
    /// and filling up the dataset with the retrieved values.
    /// </summary>
    /// <param name="IN_szQuery">Takes the database query to retrieve the engines in the scheduler engines screen.</param>
    /// <param name="OUT_szError">Returns the Error Message from the Pelvatra Information Server, in case if any exception is raised.</param>
    /// <returns>Returns the dataset filled with the available engines retrieved from the database based on the following query.</returns>
    public DataSet C1010_GetData(string IN_szQuery, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C1020_GetData");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQuery", IN_szQuery);
        bool bError;
        DataSet objDataSet = new DataSet();
        OUT_szError = string.Empty;
        bError = false;
        try
        {
            objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Checking database connection");
            // A failed open is recorded in OUT_szError without throwing, and an empty DataSet is
            // returned. Callers must check OUT_szError, because an empty result does not by itself
            // mean that no rows matched.
            using (OdbcConnection objConnection = new OdbcConnection(szConnectionString))
            {
                try
                {
                    objConnection.Open();
                }
                catch (OdbcException OdbcEx)
                {
                    objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, OdbcEx, "Error in ODBC connection");
                    OUT_szError = OdbcEx.Message;
                    bError = true;
                }
                catch (Exception ex)
                {
                    objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in opening connection");
                    OUT_szError = ex.Message;
                    bError = true;
                }
                if (!bError)
                {
                    objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully connected to database through ODBC connection");
                    if (objConnection.State == System.Data.ConnectionState.Open)
                    {
                        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Executing the query");
                        using (OdbcCommand objCommand = new OdbcCommand(IN_szQuery, objConnection))
                        {
                            // QUERY_TIMEOUT must be in appSettings and must hold an integer. If
                            // the key is missing, int.Parse(null) throws ArgumentNullException,
                            // which the outer catch logs and rethrows.
                            objCommand.CommandTimeout = int.Parse(System.Configuration.ConfigurationManager.AppSettings["QUERY_TIMEOUT"]);
                            using (OdbcDataAdapter objAdpt = new OdbcDataAdapter(objCommand))
                            {
                                objAdpt.Fill(objDataSet);
                                objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_DEBUG, "Successfully executed the query");
                            }
                        }
                    }
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C1020_GetData");
            OUT_szError = ex.Message;
            throw ex;
        }
        return objDataSet;
    }

    /// <summary>
    /// This method performs the database operations of retrieveing the single value from a database query.
    /// Retrieving value using a database query for jobs available in the pelvatra database by executing an odbc command 
    /// </summary>
    /// <param name="IN_szQuery">Takes the database query to retrieve the job name in the jobs screen.</param>
    /// <param name="OUT_szError">Returns the Error Message from the Pelvatra Information Server, in case if any exception is raised.</param>
    /// <returns>Returns the value retrieved from the database based on the following query.</returns>
    public object C1030_GetValue(string IN_szQuery, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C1030_GetValue");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQuery", IN_szQuery);
        object objValue = null;
        OUT_szError = string.Empty;
        try
        {
            using (OdbcConnection objConnection = new OdbcConnection(szConnectionString))
            {
                using (OdbcCommand objCommand = new OdbcCommand(IN_szQuery, objConnection))
                {
                    try
                    {
                        objConnection.Open();
                    }
                    catch (OdbcException OdbcEx)
                    {
                        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, OdbcEx, "Error in ODBC connection");
                        OUT_szError = OdbcEx.Message;
                        throw;
                    }
                    catch (Exception ex)
                    {
                        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in opening connection");
                        OUT_szError = ex.Message;
                        throw;
                    }
                    // ExecuteScalar returns the first column of the first row. It gives null when
                    // there are no rows, and DBNull.Value when that cell is NULL.
                    objValue = objCommand.ExecuteScalar();
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C1030_GetValue");
            OUT_szError = ex.Message;
            throw ex;
        }
        return objValue;
    }

    /// <summary>
    /// This method performs the database operations of updating the table alog_extended_properties with values.
    /// Updates the values for the table alog_extended_properites for the values to be inserted into the database
    /// using odbc connection and executing the values with odbc command to insert the values into the table alog_extended_properties
    /// Retruns true if data is inserted successfully else false.
    /// </summary>
    /// <param name="IN_szQuery">Takes the database query to insert the values set in the jobs screen.</param>
    /// <param name="OUT_szError">Returns the Error Message from the Pelvatra Information Server, in case if any exception is raised.</param>
    /// <returns>Returns true if the query was executed.</returns>
    public bool C1020_UpdateData(string IN_szQuery, out string OUT_szError)
    {
        objLog.C2040_LogWrite(Logger.LogLevel.LOG_LEVEL_INTERNALS, "C1030_UpdateData");
        objLog.C2030_LogParam(Logger.LogLevel.LOG_LEVEL_DEBUG, "IN_szQuery", IN_szQuery);
        bool bStatus = false;
        OUT_szError = string.Empty;
        try
        {
            using (OdbcConnection objConnection = new OdbcConnection(szConnectionString))
            {
                using (OdbcCommand objCommand = new OdbcCommand(IN_szQuery, objConnection))
                {
                    try
                    {
                        objConnection.Open();
                    }
                    catch (OdbcException OdbcEx)
                    {
                        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, OdbcEx, "Error in ODBC connection");
                        OUT_szError = OdbcEx.Message;
                        throw;
                    }
                    catch (Exception ex)
                    {
                        objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in opening connection");
                        OUT_szError = ex.Message;
                        throw;
                    }

                    // The count of affected rows is discarded, so a query that matches zero rows
                    // still reports true.
                    objCommand.ExecuteNonQuery();
                    bStatus = true;
                }
            }
        }
        catch (Exception ex)
        {
            objLog.C2050_LogMSError(Logger.LogLevel.LOG_LEVEL_LOW, ex, "Error in C1030_UpdateData");
            OUT_szError = ex.Message;
            throw ex;
        }
        return bStatus;
    }

    /// <summary>
    /// This class does not implement IDisposable, so using blocks will not call this method. It
    /// only drops the logger reference, because connections are already closed per call.
    /// </summary>
    public void Dispose()
    {
        objLog = null;
        GC.SuppressFinalize(this);
    }
}
