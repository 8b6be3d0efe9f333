// Stand-in for UnityWebRequest, sending the request for real with HttpClient.
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace UnityEngine.Networking
{
    public class DownloadHandler
    {
        public string text;
    }

    public class UnityWebRequest
    {
        static HttpClient client = new HttpClient();
        string url, body, contentType;
        public long responseCode;
        public DownloadHandler downloadHandler = new DownloadHandler();

        public static UnityWebRequest Post(string uri, string postData, string contentType) =>
            new UnityWebRequest { url = uri, body = postData, contentType = contentType };

        public AsyncOperation SendWebRequest() => new AsyncOperation { task = Task.Run(async () =>
        {
            // In this stub a failed connection is swallowed, leaving responseCode 0 and text null;
            // Unity reports it through error and result.
            try
            {
                HttpResponseMessage r = await client.PostAsync(url, new StringContent(body, Encoding.UTF8, contentType));
                downloadHandler.text = await r.Content.ReadAsStringAsync();
                responseCode = (long)r.StatusCode;
            }
            catch (HttpRequestException) { }
        }) };
    }
}
