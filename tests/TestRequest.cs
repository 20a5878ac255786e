using System;
using System.Configuration;
using System.IO;
using System.Web;
using System.Web.Hosting;
using System.Web.SessionState;
using System.Xml.Linq;

/// <summary>
/// Gives the web classes the request and session that their Logger reads, as ASP.NET does, and the
/// settings of the site's Web.config. The test folder stands as the site's root.
/// </summary>
class TestRequest : SimpleWorkerRequest
{
    static readonly string root = AppDomain.CurrentDomain.BaseDirectory;

    TestRequest() : base("/", root, "Service.aspx", "", new StringWriter())
    {
    }

    public override string MapPath(string virtualPath)
    {
        return Path.Combine(root, virtualPath.TrimStart('/'));
    }

    public static void Start()
    {
        AppDomain.CurrentDomain.SetData(".appPath", root);
        AppDomain.CurrentDomain.SetData(".appVPath", "/");
        var context = new HttpContext(new TestRequest());
        SessionStateUtility.AddHttpSessionStateToContext(context, new HttpSessionStateContainer("test", new SessionStateItemCollection(),
            new HttpStaticObjectsCollection(), 20, true, HttpCookieMode.UseCookies, SessionStateMode.InProc, false));
        HttpContext.Current = context;
        foreach (XElement setting in XDocument.Load(Path.Combine(root, "Web.config")).Descendants("appSettings").Elements("add"))
            ConfigurationManager.AppSettings[(string)setting.Attribute("key")] = (string)setting.Attribute("value");
    }
}
