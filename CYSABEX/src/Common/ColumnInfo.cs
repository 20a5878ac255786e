/*
 * Holds one column's name, type and width as public fields.
 */
using log4net;

namespace CYSABEX.Common
{
    public class ColumnInfo
    {
        public string name;
        public string type;
        public int width;
    }
}
