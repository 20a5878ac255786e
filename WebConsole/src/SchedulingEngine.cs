/*
 * Holds a name and a list of strings that XmlSerializer reads and writes as one element with a
 * name attribute.
 */
using System;
using System.Xml.Serialization;

[Serializable]
public class SchedulingEngine
{
    private string[] _QueueEngine;
    private string _Name;
    /// <summary>
    /// XmlSerializer needs this public parameterless constructor to create the object.
    /// </summary>
    public SchedulingEngine()
    { }
    [XmlAttribute("name")]
    public string Name
    {
        get { return _Name; }
        set { _Name = value; }
    }
    /// <summary>
    /// Each array entry becomes its own QueueEngine element, with no wrapping element around them.
    /// </summary>
    [XmlElement("QueueEngine")]
    public string[] QueueEngine
    {
        get { return _QueueEngine; }
        set { _QueueEngine = value; }
    }
}
