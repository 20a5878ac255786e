/*
 * Plain holder of three strings naming a queue, its queue engine and its scheduling engine, each
 * passed through unchecked by a lower-case property.
 */
using System.Collections.Generic;
using System.Web;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

public class Queue
    {
        /// <summary>
        /// These start null, as no default is assigned.
        /// </summary>
        string szName;
        string szQueueEngine;
        string szSchedulingEngine;
        public string name
        {
            get { return szName; }
            set { szName = value; }
        }

        public string queue_engine
        {
            get { return szQueueEngine; }
            set { szQueueEngine = value; }
        }

        public string scheduling_engine
        {
            get { return szSchedulingEngine; }
            set { szSchedulingEngine = value; }
        }
    }
