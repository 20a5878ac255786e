/*
 * Pairs a name with a Job list; unlike QUEUE_ENGINE_JOBS, the list is private and reached only
 * through Jobs.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class SCHEDULING_ENGINES_JOBS
    {
        List<Job> objJobs;
		/// <summary>
		/// Empty rather than null until set.
		/// </summary>
		string szName = string.Empty;
        public SCHEDULING_ENGINES_JOBS()
        {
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
