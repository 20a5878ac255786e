/*
 * Holds one column's name, type text and integer width as mutable public fields.
 */
namespace SOLBENO
{
    public class ColumnInfo
    {
        public string name;
        public string type;
        public int width;
    }
}
