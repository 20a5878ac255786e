using System;
using System.Collections.Generic;
using System.Web;
using System.Xml.Serialization;
using System.Xml;

/// <summary>
/// Represents the Job Filter object serializable/deserializable to the job_filters.xml file
/// </summary>
[XmlRoot("JobFilter")]
public class JobFilter
{
    /// <summary>
    /// ViewMask is an array, so repeated ViewMask elements bind here. The other masks take a single
    /// element each.
    /// </summary>
    ViewMask[] _ViewMask;
    JobMask _JobMask;
    QueueEngineMask _QueueEngineMask;
    JobStatusMask _JobStatusMask;
    DateMask _DateMask;

    /// <summary>
    /// XmlSerializer needs a public parameterless constructor, so this must stay.
    /// </summary>
    public JobFilter()
    {

    }

    /// <summary>
    /// Get or Set the View Masks of the Job Filter
    /// </summary>
    [XmlElement("ViewMask", Type = typeof(ViewMask))]
    public ViewMask[] ViewMasks
    {
        set { _ViewMask = value; }
        get { return _ViewMask; }
    }

    /// <summary>
    /// Get or Set the Job Masks of the Job Filter
    /// </summary>
    [XmlElement("JobMask", Type = typeof(JobMask))]
    public JobMask JobMasks
    {
        set { _JobMask = value; }
        get { return _JobMask; }
    }

    /// <summary>
    /// Get or Set the Queue Engine Masks of the Job Filter
    /// </summary>
    [XmlElement("QueueEngineMask", Type = typeof(QueueEngineMask))]
    public QueueEngineMask QueueEngineMasks
    {
        set { _QueueEngineMask = value; }
        get { return _QueueEngineMask; }
    }

    /// <summary>
    /// Get or Set the Job Status Masks of the Job Filter
    /// </summary>
    [XmlElement("JobStatusMask", Type = typeof(JobStatusMask))]
    public JobStatusMask JobStatusMasks
    {
        set { _JobStatusMask = value; }
        get { return _JobStatusMask; }
    }

    /// <summary>
    /// Get or Set the Date Masks of the Job Filter
    /// </summary>
    [XmlElement("DateMask", Type = typeof(DateMask))]
    public DateMask DateMasks
    {
        set { _DateMask = value; }
        get { return _DateMask; }
    }

    /// <summary>
    /// Passing an XML String to deserialize it to an instance of JobFilter
    /// </summary>
    /// <param name="xmlString">
    /// string representing the xml string which will be deserialized to an instance of JobFilter
    /// </param>
    /// <returns>
    /// Returns an instance of JobFilter
    /// </returns>
    public static JobFilter FromXmlString(string xmlString)
    {
        System.IO.StringReader TextReader = null;
        System.Xml.Serialization.XmlSerializer Ser = null;

        JobFilter Filter = null;
        try
        {
            // A null xmlString makes the StringReader constructor throw ArgumentNullException.
            TextReader = new System.IO.StringReader(xmlString);
            Ser = new System.Xml.Serialization.XmlSerializer(typeof(JobFilter));
            Filter = (JobFilter)Ser.Deserialize(TextReader);
        }
        finally
        {
            // Setting the locals to null does not dispose the StringReader.
            if (TextReader != null)
                TextReader = null;
            if (Ser != null)
                Ser = null;
        }
        return Filter;
    }
}

/// <summary>
/// Represents the View Mask used by the Job Filter object, serializable to the XML Format.
/// </summary>
[Serializable()]
public class ViewMask
{
    string _View;

    /// <summary>
    /// Get or Set the View of the View Mask
    /// </summary>
    [XmlAttribute("View")]
    public string View
    {
        set { _View = value; }
        get { return _View; }
    }
}

/// <summary>
/// Represents the Job Mask used by the Job Filter object, serializable to the XML Format.
/// </summary>
[Serializable()]
public class JobMask
{
    string _JobName;
    string _JobClass;

    /// <summary>
    /// Get or Set the Job Name of the Job Mask
    /// </summary>
    [XmlAttribute("JobName")]
    public string JobName
    {
        set { _JobName = value; }
        get { return _JobName; }
    }

    /// <summary>
    /// Get or Set the Job Class of the Job Mask
    /// </summary>
    [XmlAttribute("JobClass")]
    public string JobClass
    {
        set { _JobClass = value; }
        get { return _JobClass; }
    }
}

/// <summary>
/// Represents the Queue Engine Mask used by the Job Filter object, serializable to the XML Format.
/// </summary>
[Serializable()]
public class QueueEngineMask
{
    /// <summary>
    /// When no SchedulingEngine child elements are present, this array stays null rather than
    /// empty.
    /// </summary>
    SchedulingEngine[] _SchedulingEngine;
    string _ServerStatus;

    /// <summary>
    /// Get or Set the multiple Scheduling Engines of the Queue Engine Mask
    /// </summary>
    [XmlElement("SchedulingEngine", Type = typeof(SchedulingEngine))]
    public SchedulingEngine[] SchedulingEngines
    {
        set { _SchedulingEngine = value; }
        get { return _SchedulingEngine; }
    }

    /// <summary>
    /// Get or Set the server status of the Queue Engine Mask
    /// </summary>
    [XmlAttribute("ServerStatus")]
    public string ServerStatus
    {
        set { _ServerStatus = value; }
        get { return _ServerStatus; }
    }
}
   

/// <summary>
/// Represents the Job Status Mask used by the Job Filter object, serializable to the XML Format.
/// </summary>
[Serializable()]
public class JobStatusMask
{
    Status[] _Status;
    public JobStatusMask()
    {

    }
    /// <summary>
    /// Get or Set the multiple Job Masks of the Job status mask
    /// </summary>
    [XmlElement("Status", Type = typeof(Status))]
    public Status[] StatusList
    {
        set { _Status = value; }
        get { return _Status; }
    }
}

/// <summary>
/// Represents the Status used by the Job Status Mask, serializable to the XML Format.
/// </summary>
[Serializable()]
public class Status
{
    /// <summary>
    /// All attributes are read as strings, so values such as selected are not checked as booleans
    /// or numbers here.
    /// </summary>
    string _id;
    string _status_id;
    string _selected;

    /// <summary>
    /// Get or Set the id of the Status 
    /// </summary>
    [XmlAttribute("id")]
    public string id
    {
        set { _id = value; }
        get { return _id; }
    }

    /// <summary>
    /// Get or Set the status id of the Status
    /// </summary>
    [XmlAttribute("status_id")]
    public string status_id
    {
        set { _status_id = value; }
        get { return _status_id; }
    }

    /// <summary>
    /// Get or Set whether the status is selected or not
    /// </summary>
    [XmlAttribute("selected")]
    public string selected
    {
        set { _selected = value; }
        get { return _selected; }
    }
}

/// <summary>
/// Represents the Date Mask used by the Job Filter object, serializable to the XML Format.
/// </summary>
[Serializable()]
public class DateMask
{
    /// <summary>
    /// Every flag and time is kept as raw attribute text, and a missing attribute gives null.
    /// </summary>
    string _ShowTodaysJobOnly;
    string _ShowNextJobInstance;
    string _ShowLastJobInstance;
    string _ShowAllJobs;
    string _StartTime;
    string _EndTime;

    /// <summary>
    /// Get or Set show todays job only
    /// </summary>
    [XmlAttribute("ShowTodaysJobOnly")]
    public string ShowTodaysJobOnly
    {
        set { _ShowTodaysJobOnly = value; }
        get { return _ShowTodaysJobOnly; }
    }

    /// <summary>
    /// Get or Set show next job instance
    /// </summary>
    [XmlAttribute("ShowNextJobInstance")]
    public string ShowNextJobInstance
    {
        set { _ShowNextJobInstance = value; }
        get { return _ShowNextJobInstance; }
    }

    /// <summary>
    /// Get or Set show last job instance
    /// </summary>
    [XmlAttribute("ShowLastJobInstance")]
    public string ShowLastJobInstance
    {
        set { _ShowLastJobInstance = value; }
        get { return _ShowLastJobInstance; }
    }

    /// <summary>
    /// Get or Set show all job
    /// </summary>
    [XmlAttribute("ShowAllJobs")]
    public string ShowAllJobs
    {
        set { _ShowAllJobs = value; }
        get { return _ShowAllJobs; }
    }

    /// <summary>
    /// Get or Set Start time
    /// </summary>
    [XmlAttribute("StartTime")]
    public string StartTime
    {
        set { _StartTime = value; }
        get { return _StartTime; }
    }

    /// <summary>
    /// Get or Set End time
    /// </summary>
    [XmlAttribute("EndTime")]
    public string EndTime
    {
        set { _EndTime = value; }
        get { return _EndTime; }
    }
}
