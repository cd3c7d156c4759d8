/*
 * Wraps HTTP GET and POST calls to App.ApiUrl in an ApiResult, so callers check Status instead of
 * catching exceptions. Each call creates its own HttpClient with a five-second timeout and adds a
 * bearer Authorization header when a JWT is given. Only a 200 response fills Body and, unless T is
 * string, JsonObject, which Newtonsoft.Json deserializes from the body. Every exception is logged
 * and swallowed, and the caller gets the partly filled result.
 */
using System;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace FenreVo
{
    /// <summary>
    /// Outcome of one call. Body and JsonObject stay null for any status other than 200.
    /// </summary>
    public class ApiResult<T>
    {
        public T JsonObject;
        public string Body;
        /// <summary>
        /// Stays -1 when no response arrived, for example after a timeout or a network exception,
        /// because Status is set only once the request returns.
        /// </summary>
        public int Status = -1;
    }

    public class Api
    {
        /// <summary>
        /// Seconds, applied to each newly created client.
        /// </summary>
        private static int Timeout = 5;

        public static async Task<ApiResult<T>> Get<T>(string Url)
        {
            return await Get<T>(Url, null);
        }

        public static async Task<ApiResult<T>> Get<T>(string Url, string Jwt)
        {
            Logger.Log("GET " + Url);

            var result = new ApiResult<T>();

            try
            {
                using (var client = new HttpClient())
                {
                    client.Timeout = TimeSpan.FromSeconds(Timeout);

                    if (Jwt != null)
                    {
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Jwt);
                    }

                    // Url is relative: "launcher" becomes App.ApiUrl + "/launcher".
                    var data = await client.GetAsync(App.ApiUrl + "/" + Url);

                    result.Status = (int)data.StatusCode;

                    if (data.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string json = await data.Content.ReadAsStringAsync();

                        result.Body = json;

                        // For T = string the raw text in Body is the result, and JsonObject keeps
                        // its default value.
                        if (typeof(T) != typeof(string))
                        {
                            result.JsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
                        }
                    }

                    // GET logs the status and the body, while POST below logs only the status.
                    Logger.Log(result.Status + " " + result.Body);
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }

            return result;
        }

        public static async Task<ApiResult<T>> Post<T>(string Url, object Body)
        {
            return await Post<T>(Url, Body, null);
        }

        public static async Task<ApiResult<T>> Post<T>(string Url, object Body, string Jwt)
        {
            Logger.Log("POST " + Url);

            var result = new ApiResult<T>();

            try
            {
                using (var client = new HttpClient())
                {
                    // Body is serialized inside the try block, so a serialization failure also
                    // ends with Status -1.
                    string jsonBody = Newtonsoft.Json.JsonConvert.SerializeObject(Body);

                    client.Timeout = TimeSpan.FromSeconds(Timeout);
                    
                    if (Jwt != null)
                    {
                        client.DefaultRequestHeaders.Add("Authorization", "Bearer " + Jwt);
                    }

                    var content = new StringContent(jsonBody, Encoding.UTF8, "application/json");
                    var data = await client.PostAsync(App.ApiUrl + "/" + Url, content);

                    result.Status = (int)data.StatusCode;

                    if (data.StatusCode == System.Net.HttpStatusCode.OK)
                    {
                        string json = await data.Content.ReadAsStringAsync();

                        result.Body = json;

                        if (typeof(T) != typeof(string))
                        {
                            result.JsonObject = Newtonsoft.Json.JsonConvert.DeserializeObject<T>(json);
                        }
                    }
                    Logger.Log(result.Status.ToString());
                }
            }
            catch (Exception ex)
            {
                Logger.Log(ex.Message);
            }

            return result;
        }
    }
}
