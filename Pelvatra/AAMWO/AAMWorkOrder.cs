/*
 * Reads and writes work order files, each holding the requesting machine, user, vendor, request
 * time and a list of WOBase commands. WriteWO saves the order as XML or JSON into a ".tmp" file
 * and then moves it onto the target name. ReadWO calls ReadWOHelper up to three times, 100 ms
 * apart. When asked, it then deletes the file if reading succeeded, or renames it with a ".BAD"
 * suffix if reading failed. ReadWOHelper uses XML for MIXED_REQ and any type without its own case,
 * and uses a typed JSON wrapper for each event request type. WOResponse is a command item carrying
 * a critical flag and a multi-line comment.
 */
using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.IO;
using Argent.AamCommon;
using Argent.AamCommon.Commands;
using Newtonsoft.Json;

namespace AAMWO
{
    //The work order is an XML or JSON file that holds requests to be processed
    //Such work order is read by the server
    [XmlRoot("AAM_WORKORDERS")]
    public class AAMWorkOrder
    {
        //a work order file contains simple elements and an array of commands
        [XmlElement("REQ_SERVER")]
        public string RequestServer { get; set; }
        [XmlElement("REQ_USER")]
        public string RequestUser { get; set; }

        [XmlElement("VENDOR")]
        public string Vendor { get; set; }

        [XmlElement("REQ_UTC")]
        public DateTime ReqTimeUtc { get; set; }

        [XmlArray("WORKORDERS")]
        public List<WOBase> Collection = new List<WOBase>();

        public AAMWorkOrder()
        {
            // XmlSerializer runs this constructor before assigning elements, so any element
            // missing from a file keeps the local machine, user and current UTC time.
            ReqTimeUtc = DateTime.UtcNow;
            RequestServer = System.Environment.MachineName;
            RequestUser = System.Environment.UserName;
        }

        public enum AAMWorkOrderType
        {
            /// <summary>
            /// MIXED_REQ has no case in ReadWOHelper, so it is read through the default XML branch.
            /// </summary>
            MIXED_REQ = 0,
            FIRE_EVENT_REQ = 1,
            RESOLVE_EVENT_REQ = 2,
            RESET_EVENT_OCCUR_REQ = 3,
            ANSWER_EVENT_REQ = 4
        }

        //static method to read a work order
        public static bool ReadWO(string wo, bool bRemoveWO, AAMWorkOrderType eType, out string Vendor, out string RequestUser,
            out string RequestServer,
            out List<WOBase> reqList, out string err)
        {
            // Checked in the finally block to choose between deleting and renaming; it is set only
            // just before a successful return.
            bool bOk = false;
            
            try
            {
                // Attempts run for i = 0, 1 and 2, and each failure is followed by a 100 ms sleep,
                // so a file that never parses costs about 300 ms.
                int i = 0;
                do
                {
                    // Every call overwrites all the out values, so after three failures the caller
                    // gets the err text from the last attempt.
                    if (ReadWOHelper(wo, eType, out Vendor, out RequestUser, out RequestServer, out reqList, out err))
                    {
                        bOk = true;
                        return true;
                    }
                    //sleep 100ms and try again
                    System.Threading.Thread.Sleep(100);
                    i++;
                }
                while (i < 3);

                return false;
            }
            finally
            {
                if (bRemoveWO)
                {
                    // Failures to delete or move are swallowed so that cleanup never changes the
                    // result; a file that cannot be moved keeps its original name.
                    try
                    {
                        if (bOk)
                        {
                            System.IO.File.Delete(wo);
                        }
                        else
                        {   //Request is bad just rename it
                            // File.Move will not overwrite an existing file, so an older ".BAD"
                            // copy is removed first; for example, a failing order.xml becomes
                            // order.xml.BAD.
                            if (System.IO.File.Exists(wo + ".BAD"))
                            {
                                System.IO.File.Delete(wo + ".BAD");
                            }
                            System.IO.File.Move(wo, wo + ".BAD");
                        }
                    }
                    catch
                    {
                    }
                }
            }
        }

        public static bool ReadWOHelper(string wo, AAMWorkOrderType eType, out string Vendor, out string RequestUser,
            out string RequestServer,
           out List<WOBase> reqList, out string err)
        {
            // Every out value is reset first, so a failed read returns empty strings and a null
            // reqList.
            bool bOk = false;
            Vendor = string.Empty;
            RequestUser = string.Empty;
            RequestServer = string.Empty;
            reqList = null;
            err = string.Empty;
            try
            {
                // Case order does not matter in a C# switch; the default branch is taken only for
                // values that have no case of their own.
                switch (eType)
                {
                    default:
                        {
                            // FileMode.Open throws if the file is absent or locked; the catch
                            // below turns that into err, which lets ReadWO retry.
                            using (FileStream fs = new FileStream(wo, FileMode.Open))
                            {
                                XmlSerializer x = new XmlSerializer(typeof(AAMWorkOrder));
                                AAMWorkOrder o = (AAMWorkOrder)x.Deserialize(fs);
                                reqList = o.Collection;
                                Vendor = o.Vendor;
                                RequestUser = o.RequestUser;
                                RequestServer = o.RequestServer;
                                break;
                            }
                        }
                    case AAMWorkOrderType.FIRE_EVENT_REQ:
                        {
                            JsonFireEventReqWorkOrder o = JsonConvert.DeserializeObject<JsonFireEventReqWorkOrder>(File.ReadAllText(wo));
                            // Each JSON branch copies its typed items one by one into a fresh
                            // List<WOBase>, because the typed list cannot be assigned directly.
                            reqList = new List<WOBase>();
                            foreach (FireEventReq e in o.Collection)
                            {
                                reqList.Add(e);//covariance does not work for List<XX> --> List<YY>
                            }
                            Vendor = o.Vendor;
                            RequestUser = o.RequestUser;
                            RequestServer = o.RequestServer;
                            break;
                        }
                    case AAMWorkOrderType.RESOLVE_EVENT_REQ:
                        {
                            JsonResolveEventReqWorkOrder o = JsonConvert.DeserializeObject<JsonResolveEventReqWorkOrder>(File.ReadAllText(wo));
                            reqList = new List<WOBase>();
                            foreach (ResolveEventReq e in o.Collection)
                            {
                                reqList.Add(e);//covariance does not work for List<XX> --> List<YY>
                            }
                            Vendor = o.Vendor;
                            RequestUser = o.RequestUser;
                            RequestServer = o.RequestServer;
                            break;
                        }
                    case AAMWorkOrderType.RESET_EVENT_OCCUR_REQ:
                        {
                            JsonResetEventOccurReqWorkOrder o = JsonConvert.DeserializeObject<JsonResetEventOccurReqWorkOrder>(File.ReadAllText(wo));
                            reqList = new List<WOBase>();
                            foreach (ResetEventOccurReq e in o.Collection)
                            {
                                reqList.Add(e);//covariance does not work for List<XX> --> List<YY>
                            }
                            Vendor = o.Vendor;
                            RequestUser = o.RequestUser;
                            RequestServer = o.RequestServer;
                            break;
                        }
                    case AAMWorkOrderType.ANSWER_EVENT_REQ:
                        {
                            JsonAnswerEventReqWorkOrder o = JsonConvert.DeserializeObject<JsonAnswerEventReqWorkOrder>(File.ReadAllText(wo));
                            reqList = new List<WOBase>();
                            foreach (AnswerEventReq e in o.Collection)
                            {
                                reqList.Add(e);//covariance does not work for List<XX> --> List<YY>
                            }
                            Vendor = o.Vendor;
                            RequestUser = o.RequestUser;
                            RequestServer = o.RequestServer;
                            break;
                        }
                }
                // Reached only when the chosen branch finished without throwing.
                bOk = true;
            }
            catch (Exception ex)
            {
                // ToString keeps the exception type, message and stack trace for the caller.
                err = ex.ToString();
            }
            return bOk;
        }

        //method to write a work order
        public bool WriteWO(string wo, bool bXml, out string err)
        {
            err = string.Empty;
            try
            {
                if (bXml)
                {
                    // Writing to a temporary name means the final name appears only after the
                    // whole content has been written.
                    using (FileStream fs = new FileStream(wo + ".tmp", FileMode.Create))
                    {
                        XmlSerializer x = new XmlSerializer(typeof(AAMWorkOrder));
                        x.Serialize(fs, this);
                        fs.Close();
                    }
                }
                else
                {
                    // TypeNameHandling.Auto adds a $type entry wherever an object's runtime type
                    // differs from its declared type, so each derived command in Collection
                    // records its concrete class.
                    File.WriteAllText(wo + ".tmp", JsonConvert.SerializeObject(this, Newtonsoft.Json.Formatting.Indented, new JsonSerializerSettings()
                    {
                        TypeNameHandling = Newtonsoft.Json.TypeNameHandling.Auto
                    })
                    );
                }
                // File.Move does not replace an existing file, so the old order is deleted first;
                // for a moment between these steps, no file exists at wo.
                if (File.Exists(wo))
                {
                    File.Delete(wo);
                }
                File.Move(wo + ".tmp", wo);
                return true;
            }
            catch (Exception e)
            {
                err = e.ToString();
                return false;
            }
        }
    }

    //A helper class to read an XML response
    public class WOResponse : WOBase
    {
        [XmlElement("CRITICAL")]
        public bool bCritical { get; set; }

        [XmlElement("COMMENT")]
        public string Comment { get; set; }

        //Convenient method to return the Comment separated by line feed characters
        //Most browsers do not recognize '\n' in an Http response
        public string[] GetCommentLines()
        {
            // Splits on '\n' and trims each piece, so "a\r\nb " becomes "a" and "b"; Comment must
            // be non-null, or Split throws.
            return Array.ConvertAll<string, string>(Comment.Split('\n'), p => { return p.Trim(); });
        }
    }
}
