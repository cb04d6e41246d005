using Newtonsoft.Json;

namespace PelvatraOmegaCommon
{
    /// <summary>
    /// A user event sent to the Mother Generator to be recorded there.
    /// </summary>
    public class LogUserEventReq
    {
        public string product { get; set; }
        public string user { get; set; }
        public string workstation { get; set; }
        public int severity { get; set; }
        public string source { get; set; }
        public string entity { get; set; }
        public string message { get; set; }

        /// <summary>
        /// The request as JSON, the body the web API expects.
        /// </summary>
        public override string ToString()
        {
            return JsonConvert.SerializeObject(this);
        }
    }
}
