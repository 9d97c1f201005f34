// Stand-in for the maker's shared library CommonService: HTTP posts.
using System;
using System.Net.Http;
using System.Text;

namespace CommonService.Thirdpart.Manage
{
    public class NetUtils
    {
        private static readonly HttpClient client = new HttpClient();

        /// <summary>
        /// POSTs json as application/json in UTF-8. True with the reply body in rep on a 2xx reply,
        /// false with the error or status text in rep otherwise.
        /// </summary>
        public static bool PostTrans_Json(string url, string json, ref string rep)
        {
            try
            {
                using HttpResponseMessage response = client.PostAsync(url, new StringContent(json, Encoding.UTF8, "application/json")).GetAwaiter().GetResult();
                if (!response.IsSuccessStatusCode)
                {
                    rep = (int)response.StatusCode + " " + response.ReasonPhrase;
                    return false;
                }
                rep = response.Content.ReadAsStringAsync().GetAwaiter().GetResult();
                return true;
            }
            catch (Exception e)
            {
                rep = e.Message;
                return false;
            }
        }
    }
}
