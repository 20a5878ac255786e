/*
 * Holds one status entry as three strings, id, title and value, each behind a plain get/set
 * property with no checks.
 */
using System.Web;

public class WEB_CONSOLE_STATUS
{
    private string szId;
    private string szTitle;
    private string szValue;

    public string id
    {
        get { return szId; }
        set { szId = value; }
    }
    public string title
    {
        get { return szTitle; }
        set { szTitle = value; }
    }
    public string value
    {
        get { return szValue; }
        set { szValue = value; }
    }
}
