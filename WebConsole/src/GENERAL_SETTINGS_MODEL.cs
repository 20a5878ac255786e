/*
 * Carries one general-settings change for a machine and user. Each setting is a small object
 * holding an old_value and a new_value, so before and after travel together. Auto refresh and
 * paging are flags, refresh rate and the two paging counts are integers, and theme is a string.
 * Every member is a plain get/set property with no checks or defaults beyond the language's own.
 */
using System.Web;

/// <summary>
/// The setting objects are null until assigned, so readers must check each one before reading its
/// old_value or new_value.
/// </summary>
public class GENERAL_SETTINGS_MODEL
{
    private string szmachine;
    private string szuser;
    private AUTO_REFRESH objAUTO_REFRESH;
    private REFRESH_RATE objREFRESH_RATE;
    private PAGING objPAGING;
    private PAGING_COUNT objPAGING_COUNT;
    private PAGING_MAX_COUNT objPAGING_MAX_COUNT;
    private THEME objTHEME;


    public string machine
    {
        get { return szmachine; }
        set { szmachine = value; }
    }
    public string user
    {
        get { return szuser; }
        set { szuser = value; }
    }
    public AUTO_REFRESH auto_refresh
    {
        get { return objAUTO_REFRESH; }
        set { objAUTO_REFRESH = value; }
    }
    /// <summary>
    /// Callers reach the refresh-rate pair through the name refersh_rate, spelled exactly as
    /// written.
    /// </summary>
    public REFRESH_RATE refersh_rate
    {
        get { return objREFRESH_RATE; }
        set { objREFRESH_RATE = value; }
    }
    public PAGING paging
    {
        get { return objPAGING; }
        set { objPAGING = value; }
    }
    public PAGING_COUNT paging_count
    {
        get { return objPAGING_COUNT; }
        set { objPAGING_COUNT = value; }
    }
    public PAGING_MAX_COUNT paging_max_count
    {
        get { return objPAGING_MAX_COUNT; }
        set { objPAGING_MAX_COUNT = value; }
    }
    public THEME theme
    {
        get { return objTHEME; }
        set { objTHEME = value; }
    }
}

/// <summary>
/// Both flags start false until set.
/// </summary>
public class AUTO_REFRESH
{
    private bool szold_value;
    private bool szvnew_value;
    public bool old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public bool new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}

/// <summary>
/// Both values start at 0, so an unset pair cannot be told apart from an explicit zero.
/// </summary>
public class REFRESH_RATE
{
    private int szold_value;
    private int szvnew_value;
    public int old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public int new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}

public class PAGING
{
    private bool szold_value;
    private bool szvnew_value;
    public bool old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public bool new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}

/// <summary>
/// Same shape as REFRESH_RATE: two ints, with no range check between them or against
/// PAGING_MAX_COUNT.
/// </summary>
public class PAGING_COUNT
{
    private int szold_value;
    private int szvnew_value;
    public int old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public int new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}

public class PAGING_MAX_COUNT
{
    private int szold_value;
    private int szvnew_value;
    public int old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public int new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}

/// <summary>
/// Theme values are free strings; both start null.
/// </summary>
public class THEME
{
    private string szold_value;
    private string szvnew_value;
    public string old_value
    {
        get { return szold_value; }
        set { szold_value = value; }
    }
    public string new_value
    {
        get { return szvnew_value; }
        set { szvnew_value = value; }
    }
}
