/*
 * Pairs a name with a Job list, reachable through both the public field and Jobs.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class QUEUE_ENGINE_JOBS
{
    public List<Job> objJobs;
    string szName;
    public QUEUE_ENGINE_JOBS()
    {
        // Starts empty, so Jobs is non-null until reassigned.
        objJobs = new List<Job>();
    }
    public string name
    {
        get { return szName; }
        set { szName = value; }
    }

    public List<Job> Jobs
    {
        get { return objJobs; }
        set { objJobs = value; }
    }
}
