public partial class _Default {
    
    /// <summary>
    /// spanUrl control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUrl;
    
    /// <summary>
    /// spanUserName control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlGenericControl spanUserName;
    
    /// <summary>
    /// form1 control.
    /// </summary>
    protected global::System.Web.UI.HtmlControls.HtmlForm form1;
}
