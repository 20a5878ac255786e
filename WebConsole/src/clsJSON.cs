/*
 * Plain data holders made of get/set properties over stored fields; nothing here validates or
 * computes. AJS_JOBS, Engine and WEB_CONSOLE create empty lists in their constructors, so their
 * list properties are non-null until a setter replaces them. Macro has no constructor, so its
 * queue_engine array stays null until it is assigned.
 */
using System;
using System.Collections.Generic;
using System.Web;

public class AJS_JOBS
{
    private List<Job> objJobs;
    private string szName;
    private string szQuceuEngine;

    public AJS_JOBS()
    {
        objJobs = new List<Job>();        
    }

    public string name
    {
        get { return szName; }
        set { szName = value; }
    }

    public string queue_engine
    {
        get { return szQuceuEngine; }
        set { szQuceuEngine = value; }
    }
    public List<Job> Jobs
    {
        get
        {
            return objJobs;
        }
        set
        {
            objJobs = value;
        }
    }
}

public class Engine
{
    /// <summary>
    /// These fields are public and also back the PcKey, Name and Queues properties, so a value can
    /// be read or changed through either.
    /// </summary>
    public List<Queue> objQueues;
    public string iPcKey;
    public string szName;

    public Engine()
    {
        objQueues = new List<Queue>();        
    }

    public string PcKey
    {
        get
        {
            return iPcKey;
        }
        set
        {
            iPcKey = value;
        }
    }

    public string Name
    {
        get
        {
            return szName;
        }
        set
        {
            szName = value;
        }
    }

    public List<Queue> Queues
    {
        get
        {
            return objQueues;
        }
        set
        {
            objQueues = value;
        }
    }
}

public class WEB_CONSOLE
{
    private string szSchedulingEngine;
    private List<WEB_CONSOLE_STATUS> objStatus;

    public WEB_CONSOLE()
    {        
        objStatus = new List<WEB_CONSOLE_STATUS>();
    }

    public string Scheduling_Engine
    {
        get { return szSchedulingEngine; }
        set { szSchedulingEngine = value; }
    }

    public List<WEB_CONSOLE_STATUS> Status
    {
        get { return objStatus; }
        set { objStatus = value; }
    }

}

public class Macro
{
    private string szName;
    /// <summary>
    /// No constructor sets this array, so the queue_engine property returns null until it is
    /// assigned.
    /// </summary>
    private string[] szQueueEngine;


    public String name
    {
        get { return szName; }
        set { szName = value; }
    }

    public String[] queue_engine
    {
        get { return szQueueEngine; }
        set { szQueueEngine = value; }
    }
}
