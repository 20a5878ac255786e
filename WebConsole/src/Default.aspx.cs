/*
 * On each page load, fills two page spans: one with the configured URL setting plus Service.aspx,
 * and one with the text the WebAGSReg object returns for the USER_NAME setting.
 */
using System;
using System.Configuration;
using System.Web;
using System.Web.Security;
using System.Web.UI;
using System.Web.UI.WebControls;
using System.Web.UI.WebControls.WebParts;
using System.Web.UI.HtmlControls;
using VALNEVO_WEB_AGS_REGLib;

public partial class _Default : System.Web.UI.Page 
{
    protected void Page_Load(object sender, EventArgs e)
    {
        WebAGSReg _WebAGSReg = new WebAGSRegClass();
        string sBaseURL = string.Empty;
        string sUserName = string.Empty;
        sBaseURL = System.Configuration.ConfigurationManager.AppSettings["URL"];
        sUserName = _WebAGSReg.GetDecodedSQLPswd(System.Configuration.ConfigurationManager.AppSettings["USER_NAME"]).ToString();

        // No separator is added here, so the URL setting must end with its own trailing slash.
        spanUrl.InnerText = sBaseURL + "Service.aspx";
        spanUserName.InnerText = sUserName;
        _WebAGSReg = null;
    }
}
