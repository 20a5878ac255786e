/*
 * Sends form posts to the site's Service.aspx as a client would, so the site must already be
 * running on port 8080. Answers come back as fields joined by "|||". Logging in takes two
 * requests: the first fetches a public key and a time value, and the second sends RSA-encrypted
 * credentials with the machine name and that time value. The numeric key it returns is then sent
 * with the same machine name on every keyed action.
 */
using System;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Xunit;

/// <summary>
/// Requests as a client sends them to the site that site.sh starts on 127.0.0.1:8080.
/// </summary>
public class SiteTests
{
    const string Site = "http://127.0.0.1:8080/";
    const string Machine = "WEB-01";

    /// <summary>
    /// Fields alternate name, value; an odd count throws when the last name has no value.
    /// </summary>
    static string Post(params string[] fields)
    {
        var form = new NameValueCollection();
        for (int i = 0; i < fields.Length; i += 2)
            form.Add(fields[i], fields[i + 1]);
        using (var client = new WebClient())
            return Encoding.UTF8.GetString(client.UploadValues(Site + "Service.aspx", form)).Trim();
    }

    static string[] Split(string answer) => answer.Split(new[] { "|||" }, StringSplitOptions.None);

    static string LogIn(string password)
    {
        // The first field is the public key for RsaClient, the second the time value echoed back
        // in the login.
        string[] publicKey = Split(Post("action", "GET_PUBLIC_KEY"));
        return Post("action", "GET_KEY_VALUE", "user_name", RsaClient.Encrypt(publicKey[0], "webadmin"),
            "password", RsaClient.Encrypt(publicKey[0], password), "machine_name", Machine, "unique_time", publicKey[1]);
    }

    [Fact]
    public void DefaultPageShowsTheServiceAddressAndUser()
    {
        string page = new WebClient().DownloadString(Site + "Default.aspx");
        Assert.Contains("<span id=\"spanUrl\">http://127.0.0.1:8080/Service.aspx</span>", page);
        Assert.Contains("<span id=\"spanUserName\">webadmin</span>", page);
    }

    [Fact]
    public void ServiceWithoutActionSaysSo()
    {
        Assert.Equal("NO ACTION SPECIFIED", Post());
    }

    [Fact]
    public void LoginGivesAKeyForTheMachine()
    {
        string[] answer = Split(LogIn("Console-2026"));
        // A good login answers with a numeric key followed by a non-empty second field.
        Assert.Matches("^[0-9]+$", answer[0]);
        Assert.NotEmpty(answer[1]);
        Assert.StartsWith("Invalid User|||", LogIn("wrong"));
    }

    [Fact]
    public void KeyedActionsRunOnlyWithTheKey()
    {
        string key = Split(LogIn("Console-2026"))[0];
        string queues = Post("action", "QUEUES", "key", key, "machine_name", Machine, "qe_name", "QE1");
        Assert.DoesNotContain("Key Validation Failed", queues);
        Assert.DoesNotContain("Error:", queues);
        // GET_QUEUES for QE1 answers with an empty JSON array.
        Assert.Equal("[]", Post("action", "GET_QUEUES", "key", key, "machine_name", Machine, "qe_name", "QE1"));
        // An empty key, or a key presented with another machine name, is refused with the same
        // message.
        Assert.Equal("Key Validation Failed", Post("action", "QUEUES", "key", "", "machine_name", Machine));
        Assert.Equal("Key Validation Failed", Post("action", "QUEUES", "key", "174170164110119132984", "machine_name", "WEB-02"));
    }

    [Fact]
    public void AuditLogReachesTheAuditLibrary()
    {
        string key = Split(LogIn("Console-2026"))[0];
        // The site passes the audit library's boolean result back as text, and here that result is
        // False.
        Assert.Equal("False", Post("action", "AUDIT_LOG", "key", key, "machine_name", Machine, "SETTINGS", "URL_ACCESS",
            "JSON", "{\"machine\":\"WEB-01\",\"user\":\"webadmin\",\"logoff_seconds\":{\"old_value\":600,\"new_value\":900}}"));
    }
}
