// Stand-in for UnityEngine.WWW and WWWForm (Unity engine): a real HTTP request to the address (GET, or POST of the form's fields); a coroutine waits until it has its answer.
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Threading.Tasks;

namespace UnityEngine
{
    public class WWW : CustomYieldInstruction
    {
        static readonly HttpClient client = new HttpClient { Timeout = TimeSpan.FromSeconds(30) };
        readonly Task<(string text, string error)> answer;

        public WWW(string url) => answer = Send(HttpMethod.Get, url, null);
        public WWW(string url, WWWForm form) => answer = Send(HttpMethod.Post, url, new FormUrlEncodedContent(form.fields));

        static async Task<(string text, string error)> Send(HttpMethod method, string url, HttpContent content)
        {
            try
            {
                using var request = new HttpRequestMessage(method, url) { Content = content };
                using HttpResponseMessage response = await client.SendAsync(request).ConfigureAwait(false);
                string body = await response.Content.ReadAsStringAsync().ConfigureAwait(false);
                string error = response.IsSuccessStatusCode ? null : (int)response.StatusCode + " " + response.ReasonPhrase;
                return (body, error);
            }
            catch (Exception exception) when (exception is HttpRequestException || exception is TaskCanceledException
                || exception is InvalidOperationException || exception is UriFormatException)
            {
                return ("", exception.Message);
            }
        }

        // The request runs while the frames go on; the frame loop here outruns real time, so a look
        // at the answer waits for it (up to the timeout), as if it came within one frame.
        public string text => answer.Result.text;
        public string error => answer.Result.error;

        public override bool keepWaiting
        {
            get
            {
                answer.Wait();
                return false;
            }
        }
    }

    public class WWWForm
    {
        internal readonly List<KeyValuePair<string, string>> fields = new List<KeyValuePair<string, string>>();

        public void AddField(string fieldName, string value) => fields.Add(new KeyValuePair<string, string>(fieldName, value ?? ""));
    }
}
