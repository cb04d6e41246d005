/*
 * Looks up this computer's location once from a JSON web service and stores city, region, country
 * and coordinates in the shared setup globals. It runs as a thread procedure, so it blocks on the
 * HTTP call and reports problems only to the log. Callers learn the outcome from
 * GlobalVariables.g_GeoLocationDetermined.
 */
using System;
using System.Net.Http;
using System.Reflection;
using log4net;
using Newtonsoft.Json.Linq;
using PelvatraCommon;

namespace PelvatraSetupCommon
{
    public static class IP2Location
    {
        private static readonly ILog log = LogManager.GetLogger(MethodBase.GetCurrentMethod().DeclaringType);

        /// <summary>
        /// Thread procedure: asks the location service named by /ip2l: where this computer is and
        /// fills the g_Computer_* values. Without a service, or when it does not answer, the
        /// location stays undetermined.
        /// </summary>
        public static void DetermineLocationProc()
        {
            // With no service URL nothing is asked, and the location stays undetermined.
            if (string.IsNullOrEmpty(GlobalVariables.g_IP2LocationUrl))
                return;

            try
            {
                // The 30-second timeout limits how long the thread can block; a timeout or HTTP
                // error surfaces through Result and is caught below.
                using (HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) })
                {
                    JObject location = JObject.Parse(client.GetStringAsync(GlobalVariables.g_IP2LocationUrl).Result);
                    string city = (string)location["city_name"];
                    // A missing city or "-" means the service could not place the address, so no
                    // value is changed.
                    if (string.IsNullOrEmpty(city) || city == "-")
                        return;

                    GlobalVariables.g_Computer_City = city;
                    GlobalVariables.g_Computer_Region = (string)location["region_name"];
                    GlobalVariables.g_Computer_Country = (string)location["country_name"];
                    GlobalVariables.g_Computer_Latitude = (double)location["latitude"];
                    GlobalVariables.g_Computer_Longitude = (double)location["longitude"];
                    GlobalVariables.g_GeoLocationDetermined = true;
                    log.InfoFormat("Computer location: {0}, {1}, {2}", city, GlobalVariables.g_Computer_Region, GlobalVariables.g_Computer_Country);
                }
            }
            catch (Exception ex)
            {
                log.WarnFormat("Could not determine computer location: {0}", ex.ExceptionSimpleToString());
            }
        }
    }
}
