using System.Linq;
using System.Data.SqlServerCe;
using SOLBENO;

namespace CYSABEX
{
    public class SQLServerCompactInitJson : SOLVIRIA_InitExtra
    {
        #region Public properties

        /// <summary>
        /// Path of the compact database file; MakeConnectionString places it as the Data Source.
        /// </summary>
        public string database { get; set; }

        #endregion

        #region Public methods

        /// <summary>
        /// Creates the connection string from the settngs in the class
        /// </summary>
        /// <returns></returns>
        public string MakeConnectionString()
        {
            // The database setting is inserted as the Data Source with no quoting, so an empty or
            // null value yields an empty data source.
            return string.Format(
                "Data Source={0};Persist Security Info=False;",
                database);
        }

        #endregion
    }
}
