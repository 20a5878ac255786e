using System;
using System.Linq;
using System.IO;
using System.Data.SqlClient;
using System.Configuration;

/// <summary>
/// Class used for Log management
/// </summary>
public class Logger
{
    /// <summary>
    /// Log level of the instance.
    /// </summary>
    public enum LogLevel
    {
        LOG_LEVEL_OFF       =   1,      //< Used to turn off logging completely.
        LOG_LEVEL_LOW       =   2,      //< Used to enable low-level logging.
        LOG_LEVEL_MEDIUM    =   3,      //< Used to enable medium-level logging.
        LOG_LEVEL_HIGH      =   4,      //< Used to enable high-level logging.
        LOG_LEVEL_INTERNALS =   5,      //< Used to enable internal logging.
        LOG_LEVEL_DEBUG     = 999       //< Used to enable debug (LOG_LEVEL_HIGH) plus more debug-level information.
    };

    public bool     IsDebugEnabled      =   true; //< Boolean flag indicating whether debug (LOG_LEVEL_DEBUG) is enabled(or false)
    public bool     IsErrorEnabled      =   true; //< Boolean flag indicating whether error (LOG_LEVEL_ERROR) is enabled(or false)
    public bool     IsFatalEnabled      =   true; //< Boolean flag indicating whether fatal (LOG_LEVEL_FATAL) is enabled(or false)
    public bool     IsInfoEnabled       =   true; //< Boolean flag indicating whether info (LOG_LEVEL_INFO) is enabled(or false)
    public bool     IsWarningEnabled    =   true; //< Boolean flag indicating whether warning (LOG_LEVEL_WARN) is enabled(or false)
    public int      LogLevelConfig      =   0;
    public long     LogMaxFileSizeInBytes = (long)0;        // less than or equal to Zero means no limit
    public string   LogHeader           =   string.Empty;
    //<Log file details>
    public string UserHostName          =   string.Empty;
    public string UserIPAddress         =   string.Empty;
    public string LogDateFormat         =   string.Empty;
    public string LogRenameDateFormat   =   string.Empty;
    public string LogErrorDateFormat = string.Empty;
    public string LogFolderPath     =   string.Empty;
    public string LogFile           =   string.Empty;
    /// <summary>
    /// Default constructor
    /// </summary>
    public Logger()
    {
        // The constructor must run inside an ASP.NET request with session state.
        // HttpContext.Current, Request and Session are all dereferenced.
        UserHostName = System.Web.HttpContext.Current.Request.UserHostAddress.ToString();
        UserIPAddress = System.Web.HttpContext.Current.Request.UserHostAddress;
        // int.Parse throws if the LOG_LEVEL app setting is absent or not a whole number.
        LogLevelConfig  = int.Parse(ConfigurationManager.AppSettings[@"LOG_LEVEL"]);
        LogHeader        = "Pelvatra WorldView API 7.0A-R19 Log File\r\n\r\n" +
                         "Copyright (c) " + System.DateTime.Now.Year + " ValneVo Intellectual Property Holdings Limited \r\n\r\n" +
                         "For support, please access Pelvatra Instant Help on help.Pelvatra.example\r\n\r\n" +
                         "********************************************************************************\r\n\r\n";
        LogDateFormat   =   @"dd MMM yyyy HH:mm:ss.fff";                // Used at the start of any log line
        LogRenameDateFormat =   @"dd_MMM_yyyy_HH_mm_ss";                // Used while creating archived log file
        LogErrorDateFormat = @"ddMMyyyyHHmmss";                        // Error text file for critical error

        // 5 * 1024 * 1024 = 5242880 bytes.
        LogMaxFileSizeInBytes   =   1024 * 1024 * 5;                 // 5MB Bytes 5242880

        LogFolderPath       =   @"LOGS";
        // Anchored to the application base directory, so the location does not depend on the
        // process working directory.
        LogFolderPath       =   Path.Combine(AppDomain.CurrentDomain.BaseDirectory, LogFolderPath);
        LogFile = "LOG_CYVONEX.TXT";

        // Requests carrying RequestFrom in session get their own log file, for example
        // LOG_CYVONEX_<RequestFrom>.TXT.
        if (null != System.Web.HttpContext.Current.Session["RequestFrom"])
        {
            C2000_ChangeLogFileName(System.Web.HttpContext.Current.Session["RequestFrom"].ToString());
        }
    }

    ~Logger()
    {
        
    }

    /// <summary>
    /// Used to Change the Log File Name
    /// </summary>
    /// <param name="IN_szName"></param>
    public void C2000_ChangeLogFileName(string IN_szName)
    {
        if (!string.IsNullOrEmpty(LogFile) && !string.IsNullOrEmpty(IN_szName))
        {
            // Assumes a three-character extension after a dot. "LOG_CYVONEX.TXT" with "WEB-01"
            // becomes "LOG_CYVONEX_WEB-01.TXT" and then "LOG_CYVONEX_WEB_01.TXT". Each call
            // appends another suffix, and the hyphen replace covers the whole name.
            LogFile = LogFile.Substring (0, (LogFile.Length - 4)) + "_" + IN_szName+ "." + LogFile.Substring (LogFile.Length - 3);
            //Hyphen is not allowed in Filename
            LogFile = LogFile.Replace('-', '_');
        }
    }
    /// <summary>
    /// Write the log in a log box format
    /// </summary>
    /// <param name="IN_objLogLevel"></param>
    /// <param name="IN_szMessage"></param>
    public void C2020_LogBox(LogLevel IN_objLogLevel, string IN_szMessage)
    {
        //Check if value of log level passed is valid
        //Check if value of log level passed is equal to or above the value in the configuration(log level enabled)
        //Write only if message and patch are non-null and not spaces
        if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_DEBUG || (int)IN_objLogLevel < (int)LogLevel.LOG_LEVEL_OFF)
              throw new System.ArgumentOutOfRangeException("level");
        // A higher number means more detail, and a message is kept only if its level is at or
        // below LOG_LEVEL. With LOG_LEVEL 3, LOW and MEDIUM pass and HIGH does not. DEBUG (999)
        // needs LOG_LEVEL of 999 or more.
        if ((int)IN_objLogLevel > (int)LogLevelConfig)
            return;

        if (!string.IsNullOrEmpty(IN_szMessage))
        {
            int     iLength     =   IN_szMessage.Length;
            // Centres the text in 77 columns. A 20-character message gives iLeft = 57 / 2 = 28, so
            // 27 spaces on each side. Messages of 75 or more characters get no padding.
            int     iLeft       =   (77 - iLength);
            iLeft   =   Math.Max(1, iLeft / 2);
            IN_szMessage = "*" + C3060_Repeat(' ', (iLeft - 1)) + IN_szMessage + C3060_Repeat(' ', (iLeft - 1)) + "*";
            // LOG_LEVEL_OFF passes the filter whenever LOG_LEVEL is 1 or more, and this check is
            // what keeps it from writing.
            if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_OFF)
            {
                C2060_WriteBlankLine(1, LogLevel.LOG_LEVEL_DEBUG);
                C2090_WriteLog(LogFile, C3060_Repeat('*', 77), "", "");
                C2090_WriteLog(LogFile, "*" + IN_szMessage, "", "");
                C2090_WriteLog(LogFile, C3060_Repeat('*', 77), "", "");
                C2060_WriteBlankLine(1, LogLevel.LOG_LEVEL_DEBUG);
            }
        }
    }
    /// <summary>
    /// Writes the log in a log-short format
    /// </summary>
    /// <param name="IN_objLogLevel"></param>
    /// <param name="IN_szKey"></param>
    /// <param name="IN_szValue"></param>
    public void C2030_LogParam(LogLevel IN_objLogLevel, string IN_szKey, string IN_szValue)
    {
        if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_DEBUG || (int)IN_objLogLevel < (int)LogLevel.LOG_LEVEL_OFF)
              throw new System.ArgumentOutOfRangeException("level");
        if ((int)IN_objLogLevel > (int)LogLevelConfig)
            return;
        
        //Write only if message and patch are non-null and not spaces
        if (!string.IsNullOrEmpty(IN_szKey))
        {
            int     iLength     =   IN_szKey.Length;
            // Pads keys to a 40-column dot leader. A 10-character key gets 30 dots, and keys of 40
            // or more characters get none.
            int     iLeft       =   Math.Max(0, 40 - iLength);
            string szKey = C3060_Repeat(' ', 4) + IN_szKey + ' ' + C3060_Repeat('.', iLeft) + ' ' + IN_szValue;
            // Params are written only at MEDIUM or above, even when LOG_LEVEL lets LOW through.
            if ((int)IN_objLogLevel >= (int)LogLevel.LOG_LEVEL_MEDIUM)
                 C2090_WriteLog(LogFile, szKey, "", "");
        }
    }
    /// <summary>
    /// Writes the log in a log-line format.
    /// </summary>
    /// <param name="IN_objLogLevel"></param>
    /// <param name="IN_szMessage"></param>
    public void C2040_LogWrite(LogLevel IN_objLogLevel, string IN_szMessage)
    {
        //Check if value of log level passed is equal to or above the value in the configuration(log level enabled)
        //Write only if message and patch are non-null and not spaces
        if ((int)IN_objLogLevel > (int)LogLevelConfig)
            return;
        // An empty message returns before the level range check, so no exception is thrown for it.
        if (!string.IsNullOrEmpty(IN_szMessage))
        {
            //Check if value of log level passed is valid
            if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_DEBUG || (int)IN_objLogLevel < (int)LogLevel.LOG_LEVEL_OFF)
                throw new System.ArgumentOutOfRangeException("level");
            if ((int)IN_objLogLevel >= (int)LogLevel.LOG_LEVEL_LOW)
            {
                C2090_WriteLog(LogFile, IN_szMessage, "", "");
            }
        }
    }
    /// <summary>
    /// Writes the log as a Critical error
    /// </summary>
    /// <param name="IN_objLogLevel"></param>
    /// <param name="IN_objException"></param>
    /// <param name="IN_szMessage"></param>
    public void C2050_LogMSError(LogLevel IN_objLogLevel, Exception IN_objException, string IN_szMessage)
    {
        if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_DEBUG || (int)IN_objLogLevel < (int)LogLevel.LOG_LEVEL_OFF)
              throw new System.ArgumentOutOfRangeException("level");
        if ((int)IN_objLogLevel > (int)LogLevelConfig)
            return;

        if (!string.IsNullOrEmpty(IN_szMessage))
        {
            string      szCritical  =   "*** ERROR *** CRITICAL ERROR !!! CRITICAL ERROR !!! CRITICAL ERROR !!! CRITICAL ERROR !!!";
            IN_szMessage = "*** ERROR *** " + IN_szMessage;

            if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_OFF)
            {
                // Repeat several times to make it stand out
                for (int i = 0; i < 10; i++)
                {
                    // Ten identical banner lines come before the message.
                    C2090_WriteLog(LogFile, szCritical, "", "");
                }
                C2090_WriteLog(LogFile, IN_szMessage, "", "");
                // IN_objException must be non-null whenever a message is given.
                C2090_WriteLog(LogFile, IN_objException.Message, "", "");
                // Source and stack trace are written only for DEBUG calls, which also need
                // LOG_LEVEL of at least 999.
                if (IN_objLogLevel == LogLevel.LOG_LEVEL_DEBUG)
                {
                    C2090_WriteLog(LogFile, IN_objException.Source, "", "");
                    C2090_WriteLog(LogFile, IN_objException.StackTrace, "", "");
                }
            }
        }
    }
    /// <summary>
    /// Write The log
    /// </summary>
    /// <param name="IN_iCount"></param>
    /// <param name="IN_objLogLevel"></param>
    public void C2060_WriteBlankLine(int IN_iCount, LogLevel IN_objLogLevel)
    {
        if ((int)IN_objLogLevel > (int)LogLevel.LOG_LEVEL_DEBUG || (int)IN_objLogLevel < (int)LogLevel.LOG_LEVEL_OFF)
              throw new System.ArgumentOutOfRangeException("level");
        // Not filtered by LOG_LEVEL. A count of 1 writes " " plus CRLF, and WriteLine adds
        // another, so two line breaks result.
        C2090_WriteLog(LogFile, " " + C3080_NewLine(IN_iCount), string.Empty, string.Empty);
    }

    private void C2080_Write(string IN_szMessage, string IN_szModule, string IN_szMethod)
    {
        if (!string.IsNullOrEmpty(IN_szMessage))
        {
            C2090_WriteLog(LogFile, IN_szMessage, IN_szModule, IN_szMethod);
        }
    }

    ///*********************************************************************
    ///This method can be used to add necessary contents to a log file
    ///*********************************************************************
    /// <summary>
    /// Used to write into specific file
    /// </summary>
    /// <param name="IN_szFile"></param>
    /// <param name="IN_szMessage"></param>
    /// <param name="IN_szModule"></param>
    /// <param name="IN_szMethod"></param>
    private void C2090_WriteLog(string IN_szFile, string IN_szMessage, string IN_szModule, string IN_szMethod)
    {
        string szFilepath = string.Empty;
        string szNewFilepath = string.Empty;
        try
        {
            //Ignore null or empty string
            if (!string.IsNullOrEmpty(IN_szMessage))
            {
                //Create logs folder if it does not exist
                if (!C3050_IsValidPath(LogFolderPath))
                {
                    Directory.CreateDirectory(LogFolderPath);
                }

                //Create filepath
                szFilepath = LogFolderPath + "/" + IN_szFile;

                //Create log file if it does not exist
                if (!File.Exists(szFilepath))
                {
                    C3000_CreateLogFile(szFilepath);
                }
                else
                {
                    //If current file has already exceeded the file size limit(LogMaxFileSizeInBytes), then a
                    //new log file is created for appending the current log line.
                    if (C3010_HasFileSizeExceedLimit(szFilepath))
                    {
                        // The archive name is chosen first, then the file is moved, then a fresh
                        // file is recreated with the header. This means appends after a rollover
                        // always land in a file that starts with the header.
                        szNewFilepath = C3020_GetNewFileName(IN_szFile); // Get new name for archived file
                        File.Move(szFilepath, szNewFilepath); //move old file
                        C3000_CreateLogFile(szFilepath); // create fresh log file
                    }
                }

                //Append the log line into existing(or new) log file
                using (StreamWriter sw = File.AppendText(szFilepath))
                {
                    //Write message with timestamp
                    sw.WriteLine(string.Format("{0} {1} {2} ", DateTime.Now.ToString(LogDateFormat), UserIPAddress, IN_szMessage));
                }
            }
        }
        catch (Exception ex)
        {
            //Incase of Exception while logging, log it to another file instead
            string szFilepathError = LogFolderPath + "/LOG_ERROR_" + DateTime.Now.ToString(LogRenameDateFormat) + ".TXT";
            // LogFolderPath is already absolute, so Path.Combine returns it unchanged.
            try
            {
                using (StreamWriter sw = File.CreateText(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, szFilepathError)))
                {
                    sw.WriteLine(ex.ToString());
                    sw.WriteLine("Actual Log: " + IN_szMessage);
                }
            }
            catch (Exception)
            {
                // Logging must never break the caller; the entry is dropped.
            }
        }
    }
    /// <summary>
    ///This method can be used to create a new log file
    /// </summary>
    /// <param name="IN_szFilepath"></param>
    /// <returns></returns>
    private bool C3000_CreateLogFile(string IN_szFilepath)
    {
        // Overwrites any existing file. The header is written once, followed by WriteLine's
        // newline.
        using (StreamWriter sw = File.CreateText(IN_szFilepath))
        {
            sw.WriteLine(LogHeader);
        }

        return true;
    }
    /// <summary>
    ///This method is called to determine whether the current log file has already
    ///exceeded the specified(or configured) file size.
    /// </summary>
    /// <param name="IN_szFilepath"></param>
    /// <returns></returns>
    private bool C3010_HasFileSizeExceedLimit(string IN_szFilepath)
    {
        if (LogMaxFileSizeInBytes > (long)0)
        {
            FileInfo finfo = new FileInfo(IN_szFilepath);
            if (finfo.Length > LogMaxFileSizeInBytes)
            {
                return true;
            }
        }

        return false;
    }
    /// <summary>
    /// This method is called to get the new name for the old log file which exceeded the size
    /// </summary>
    /// <param name="IN_szfilename"></param>
    /// <returns></returns>
    private string C3020_GetNewFileName(string IN_szfilename)
    {
        return C3040_GetNewFileName(IN_szfilename, 0);
    }

    private string C3040_GetNewFileName(string IN_szFilename, int IN_iFileCount)
    {
        string szFilename = string.Empty;
        int iSplitIndex = 1;
        // The file name must contain a dot. Otherwise LastIndexOf gives -1 and Substring throws.
        iSplitIndex     =   IN_szFilename.LastIndexOf(".");
        szFilename      =   IN_szFilename.Substring(0, iSplitIndex);
        if (IN_iFileCount <= 0)
        {
            // Yields LOGS/LOG_CYVONEX_<dd_MMM_yyyy_HH_mm_ss>.TXT. Two rollovers in the same second
            // collide, which is handled below.
            szFilename = string.Format("{0}/{1}_{2}{3}", LogFolderPath, szFilename, DateTime.Now.ToString(LogRenameDateFormat), IN_szFilename.Substring(iSplitIndex));
        }
        else
        {
            // A collision adds "__1", "__2" and so on before the extension. The method recurses
            // until a name is free.
            szFilename = string.Format("{0}/{1}_{2}__{3}{4}", LogFolderPath, szFilename, DateTime.Now.ToString(LogRenameDateFormat), IN_iFileCount, IN_szFilename.Substring(iSplitIndex));
        }

        if (File.Exists(szFilename))
        {
            IN_iFileCount++;
            szFilename = C3040_GetNewFileName(IN_szFilename, IN_iFileCount);
        }

        return szFilename;
    }

    private bool C3050_IsValidPath(string IN_szFolderpath)
    {
        bool bIsValid = false;
        if (!string.IsNullOrEmpty(IN_szFolderpath))
        {
            if (Directory.Exists(IN_szFolderpath))
            {
                bIsValid = true;
            }
        }

        return bIsValid;
    }

    private string C3060_Repeat(char IN_cValue, int IN_iCount)
    {
        return new string(IN_cValue, IN_iCount);
    }

    private string C3070_Tabs(int IN_iCount)
    {
        return new string('\t', IN_iCount);
    }

    private string C3080_NewLine(int IN_iCount)
    {
        string  szStr       =   string.Empty;
        // A count of zero or less returns an empty string.
        for (int iCount = 1; iCount <= IN_iCount; iCount++)
        {
            szStr   =   szStr + "\r\n";
        }
        return szStr;
    }
}
