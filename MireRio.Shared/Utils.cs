/*
 * Sends an HTTP HEAD request to the given URL and returns whether it answered with a success
 * status, plus a message that explains a failure.
 */
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace MireRio.Shared
{
    public partial class Utils
    {        
        public static async Task<Tuple<bool,string>> IsHostOnline(string hostname)
        {
            bool online = false;
            // On success this prefix is returned unchanged, so callers should read the message
            // only when the flag is false.
            string message = "Invalid status code: ";

            try
            {
                using (var client = new HttpClient())
                {
                    client.DefaultRequestHeaders.UserAgent.Add(new ProductInfoHeaderValue("TFScraperCheck", "1.0"));

                    var httpResponse = await client.SendAsync(new HttpRequestMessage(HttpMethod.Head, hostname));
                    if (httpResponse.IsSuccessStatusCode)
                    {
                        online = true;
                    }
                    else
                    {
                        message += httpResponse.StatusCode.ToString();
                    }
                }
            }
            catch (System.Exception ex)
            {
                // Network errors or a malformed URL land here, replacing the message while online
                // stays false.
                message = ex.Message;
            }

            return new Tuple<bool, string>(online, message);
        }
    }
}
