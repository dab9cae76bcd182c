using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;

namespace Acoustics.Charting {
    // Sends a payload to the lab service (path joined to AppConfig.LabServiceUrl) without blocking the caller;
    // the reply or the error reaches the page on the thread that made the call (the UI thread).
    internal static class LabServiceRequest {

        /// <summary>
        /// A null payload throws before any request is sent.
        /// </summary>
        public static void Send(string url, Dictionary<string, string> payload, string method, IPage page, object state)
        {
            NameValueCollection values = new NameValueCollection();
            foreach (KeyValuePair<string, string> entry in payload)
                values.Add(entry.Key, entry.Value);

            WebClient client = new WebClient();
            // The client is disposed before page is checked, so it is released even when no page
            // waits for the reply. HTTP failures arrive as e.Error.
            client.UploadValuesCompleted += (sender, e) => {
                client.Dispose();
                if (page == null)
                    return;
                if (e.Error != null) {
                    page.HandleError(e.Error.Message, state);
                    return;
                }
                page.HandleResponse(Encoding.UTF8.GetString(e.Result), state);
            };
            // url is appended directly to the base with no separator added.
            client.UploadValuesAsync(new Uri(AppConfig.LabServiceUrl + url), method, values);
        }
    }
}
