/*
 * Sends signed JSON POST requests to the service. Both methods sign E and SN with
 * _PlatinumCommInfo["EncApiSecretKey"]: E is the caller's entropy in GetToken and a fresh random
 * token in SendMessage. The signature goes in an hmac header beside an optional ApiKey header.
 * Both block until the response arrives and throw WebException on a non-success status. GetToken
 * returns the reply parsed into a string map, while SendMessage returns the raw JSON text.
 */
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Platinum_DirectApi_Sample.Helper
{
    public class RequestHelper
    {
        private const string WebSvcPath = "api/v2/direct/GetToken";

        #region Get Entropy
        /// <summary>
        /// _PlatinumCommInfo must hold EncApiSecretKey, DirectApiKey and WebSvcBaseUrl, or the
        /// indexer throws KeyNotFoundException. geoId is sent in the body but not signed; with
        /// entropy "abc" and serial "42", the signed text is "E=abc|SN=42".
        /// </summary>
        public static Dictionary<string, string> GetToken(string entropy, string serialNumber, string geoId, Dictionary<string, string> _PlatinumCommInfo)
        {
            string result = string.Empty;
            string hmac = HmacGenerator.GenerateHmac(_PlatinumCommInfo["EncApiSecretKey"], new Dictionary<string, string> { { "E", entropy }, { "SN", serialNumber } });
            var getEntropyRequest = new Dictionary<string, string>();
            getEntropyRequest.Add("E", entropy);
            getEntropyRequest.Add("SN", serialNumber);
            getEntropyRequest.Add("geoId", geoId);


            using (var httpMessageHandler = new HttpClientHandler())
            {
                // Goes through the system proxy with the current user's default credentials;
                // SendMessage sets no proxy.
                IWebProxy proxy = WebRequest.GetSystemWebProxy();
                proxy.Credentials = CredentialCache.DefaultCredentials;
                httpMessageHandler.Proxy = proxy;

                using (var httpClient = new HttpClient(httpMessageHandler))
                {
                    if (!string.IsNullOrEmpty(_PlatinumCommInfo["DirectApiKey"]))
                    {
                        httpClient.DefaultRequestHeaders.Add("ApiKey", _PlatinumCommInfo["DirectApiKey"]);
                    }

                    if (!string.IsNullOrEmpty(hmac))
                    {
                        httpClient.DefaultRequestHeaders.Add("hmac", hmac);

                    }

                    // The relative WebSvcPath is resolved against this base, so a base URL without
                    // a trailing slash loses its last segment.
                    httpClient.BaseAddress = new Uri(_PlatinumCommInfo["WebSvcBaseUrl"]);
                    // 1000 seconds, about 16.7 minutes.
                    httpClient.Timeout = new TimeSpan(0, 0, 1000);
                    httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));


                    var response = httpClient.PostAsJsonAsync(WebSvcPath, getEntropyRequest).Result;

                    if (response.IsSuccessStatusCode)
                    {
                        result = response.Content.ReadAsStringAsync().Result;
                    }
                    else
                    {
                        throw new WebException(response.ReasonPhrase, WebExceptionStatus.ReceiveFailure);
                    }
                }
            }
            // A reply with nested objects or arrays fails to deserialize into Dictionary<string,
            // string>, and a JSON null reply gives null.
            return JsonConvert.DeserializeObject<Dictionary<string, string>>(result);
        }
        #endregion

        #region API requests action

        /// <summary>
        /// Adds E and SN to the caller's requestDetails in place. If either key is already present,
        /// for example when the same dictionary is sent twice, Dictionary.Add throws
        /// ArgumentException. requestAction is resolved relative to DirectApiUrl.
        /// </summary>
        public static string SendMessage(string serialNumber, string DirectApiUrl, Dictionary<string, string> requestDetails, string requestAction, Dictionary<string, string> _PlatinumCommInfo)
        {
            HttpResponseMessage responseMsg;
            string json_result = string.Empty;
            using (var httpClient = new HttpClient())
            {
                string apiKey = _PlatinumCommInfo["DirectApiKey"];
                if (!string.IsNullOrEmpty(apiKey))
                {
                    httpClient.DefaultRequestHeaders.Add("ApiKey", apiKey);
                }
                // Each call draws a new random token, so each request carries a different
                // signature.
                string token = HmacGenerator.MakeRandomString();
                string hmac = HmacGenerator.GenerateHmac(_PlatinumCommInfo["EncApiSecretKey"], new Dictionary<string, string> { { "E", token }, { "SN", serialNumber } });
                if (!string.IsNullOrEmpty(hmac))
                {
                    httpClient.DefaultRequestHeaders.Add("hmac", hmac);

                }
                requestDetails.Add("E", token);
                requestDetails.Add("SN", serialNumber);

                httpClient.BaseAddress = new Uri(DirectApiUrl);
                httpClient.Timeout = new TimeSpan(0, 0, 100);
                httpClient.DefaultRequestHeaders.Accept.Add(new MediaTypeWithQualityHeaderValue("application/json"));

                responseMsg = httpClient.PostAsJsonAsync(requestAction, requestDetails).Result;

                if (responseMsg.IsSuccessStatusCode)
                {
                    json_result = responseMsg.Content.ReadAsStringAsync().Result;
                }
                else
                {
                    throw new WebException(responseMsg.ReasonPhrase, WebExceptionStatus.ReceiveFailure);
                }
                return json_result;
            }


        }
        #endregion
    }
}
