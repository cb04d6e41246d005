using System.Xml.Serialization;
using Argent.AamCommon.Commands;

namespace Argent.AamCommon
{
    /// <summary>
    /// One request of an Alert Mechanism work order. The XML form names each request by its type,
    /// so every request type is listed here.
    /// </summary>
    [XmlInclude(typeof(FireEventReq))]
    [XmlInclude(typeof(ResolveEventReq))]
    [XmlInclude(typeof(ResetEventOccurReq))]
    [XmlInclude(typeof(AnswerEventReq))]
    public abstract class WOBase
    {
    }
}
