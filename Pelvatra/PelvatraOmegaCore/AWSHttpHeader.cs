using System;
using System.Net.Http;
using Newtonsoft.Json;
using PelvatraCommon;

namespace PelvatraOmegaCore
{
    public static class AWSHttpHeader
    {
        /// <summary>
        /// Value of the OmegaUser header that tells the Mother Generator's web API who calls:
        /// DOMAIN\user of this process, encrypted.
        /// </summary>
        public static string GetOmegaUser()
        {
            return Utilities.EncryptOrDecryptPassword("OmegaUser", Environment.UserDomainName + "\\" + Environment.UserName, true);
        }
    }

    /// <summary>
    /// Body of a web API error.
    /// </summary>
    public class SimpleHttpResponse
    {
        public string Message { get; set; }
    }

    public static class HttpResponseExtensions
    {
        /// <summary>
        /// The JSON body of a successful response as T; MyUserException for any other status.
        /// </summary>
        public static T ParseHttpResponse<T>(this HttpResponseMessage response)
        {
            string body = response.Content.ReadAsStringAsync().Result;
            if (!response.IsSuccessStatusCode)
                throw new MyUserException("Request failed: {0} {1}", (int)response.StatusCode, body);

            return JsonConvert.DeserializeObject<T>(body);
        }
    }
}
