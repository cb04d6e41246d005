/*
 * Request types for alert work orders and the JSON wrappers that carry them. Each request derives
 * from WOBase and names its XML elements in upper case, so its XML form depends on those element
 * names, not on the property names. Fire and reset-occurrence requests name an event and a
 * machine, while resolve and answer requests point at an event by its Guid. Each wrapper holds the
 * vendor, the requesting user and server, and a list of one request type.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace Argent.AamCommon.Commands
{
    /// <summary>
    /// Fires the alert of an event on a machine.
    /// </summary>
    public class FireEventReq : WOBase
    {
        /// <summary>
        /// Renaming an element here changes the XML, and XML written with the old name would no
        /// longer bind to this property.
        /// </summary>
        [XmlElement("EVENT")]
        public string Event { get; set; }
        [XmlElement("MACHINE")]
        public string Machine { get; set; }
        [XmlElement("MESSAGE")]
        public string Message { get; set; }
    }

    /// <summary>
    /// Points at one event by its Guid and carries a comment, written as EVENT_UUID and COMMENT.
    /// </summary>
    public class ResolveEventReq : WOBase
    {
        [XmlElement("EVENT_UUID")]
        public Guid EventUuid { get; set; }
        [XmlElement("COMMENT")]
        public string Comment { get; set; }
    }

    /// <summary>
    /// Sets the occurrence count of an event on a machine back to zero.
    /// </summary>
    public class ResetEventOccurReq : WOBase
    {
        [XmlElement("EVENT")]
        public string Event { get; set; }
        [XmlElement("MACHINE")]
        public string Machine { get; set; }
    }

    /// <summary>
    /// Carries an answer text for one event found by its Guid.
    /// </summary>
    public class AnswerEventReq : WOBase
    {
        [XmlElement("EVENT_UUID")]
        public Guid EventUuid { get; set; }
        [XmlElement("ANSWER")]
        public string Answer { get; set; }
    }

    /// <summary>
    /// The JSON form of a work order that holds fire requests only.
    /// </summary>
    public class JsonFireEventReqWorkOrder
    {
        public string Vendor { get; set; }
        public string RequestUser { get; set; }
        public string RequestServer { get; set; }
        public List<FireEventReq> Collection { get; set; }
    }

    public class JsonResolveEventReqWorkOrder
    {
        public string Vendor { get; set; }
        public string RequestUser { get; set; }
        public string RequestServer { get; set; }
        public List<ResolveEventReq> Collection { get; set; }
    }

    public class JsonResetEventOccurReqWorkOrder
    {
        public string Vendor { get; set; }
        public string RequestUser { get; set; }
        public string RequestServer { get; set; }
        public List<ResetEventOccurReq> Collection { get; set; }
    }

    public class JsonAnswerEventReqWorkOrder
    {
        public string Vendor { get; set; }
        public string RequestUser { get; set; }
        public string RequestServer { get; set; }
        public List<AnswerEventReq> Collection { get; set; }
    }
}
