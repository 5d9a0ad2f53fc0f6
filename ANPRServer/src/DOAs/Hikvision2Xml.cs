/*
 * Maps an EventNotificationAlert XML document for XmlSerializer, with the plate details in a
 * nested ANPR element; every value, including date and confidence, stays a string.
 */
using System.Xml.Serialization;

namespace ANPRServer.DOAs
{
    [XmlRoot("ANPR")]
    public class Hikvision2ANPRXml
    {
        /// <summary>
        /// Element names come from these property names as written, including their lower-case
        /// start.
        /// </summary>
        public string licensePlate { get; set; }
        public string confidenceLevel { get; set; }
        public string direction { get; set; }
        public string country { get; set; }
    }

    [XmlRoot("EventNotificationAlert")]
    public class Hikvision2Xml
    {
        public string eventDescription { get; set; }
        public string channelName { get; set; }
        public string dateTime { get; set; }
        public Hikvision2ANPRXml ANPR { get; set; }
    }
}
