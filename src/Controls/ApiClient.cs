using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Net;
using System.Text;
using Acoustics.Charting;
using App.Text;

namespace Controls
{
    // The licence server's calls (paths joined to AppConfig.LicenseServerUrl). The reply reaches the callback on
    // the thread that made the call; a server that cannot be reached gives a failed ApiResponse.
    internal class ApiClient {

        public const string PinUrl = "/v1/licenses/pin";
        public const string CheckUrl = "/v1/licenses/check";
        public const string PurchaseUrl = "/v1/licenses/purchase";

        // short key bought at a sales point, with the seller's label
        public void PostCredentials(string code, string label, Action<ApiResponse> callback) {
            Dictionary<string, string> payload = CreatePayload();
            payload[JsonResponse.PinKey] = code;
            payload[JsonResponse.PinUserKey] = label;
            Post(PinUrl, payload, callback);
        }

        // periodic check of a purchase until its key is paid
        public void PostValue(string key, Action<ApiResponse> callback) {
            Dictionary<string, string> payload = CreatePayload();
            payload[JsonResponse.ActivationKey] = key;
            Post(CheckUrl, payload, callback);
        }

        // online purchase with the buyer's e-mail and account name (the purchase tab checks the first as an e-mail)
        public void PostWithDetails(string email, string account, string property, string usage, Action<ApiResponse> callback) {
            Dictionary<string, string> payload = CreatePayload();
            payload[JsonResponse.TokenKey] = account;
            payload[JsonResponse.BuyerEmailKey] = email;
            payload[JsonResponse.PropertyKey] = property;
            payload[JsonResponse.UsageKey] = usage;
            Post(PurchaseUrl, payload, callback);
        }

        /// <summary>
        /// Every request carries the machine id.
        /// </summary>
        private static Dictionary<string, string> CreatePayload() {
            return new Dictionary<string, string>() {
                [StringTable.GetString262()] = AppConfig.MachineId,
            };
        }

        private void Post(string url, Dictionary<string, string> payload, Action<ApiResponse> callback) {
            NameValueCollection values = new NameValueCollection();
            // UploadValues sends these as form-encoded fields.
            foreach (KeyValuePair<string, string> entry in payload)
                values.Add(entry.Key, entry.Value);

            WebClient client = new WebClient();
            client.UploadValuesCompleted += (sender, e) => {
                // One WebClient per call, disposed in its own completion handler.
                client.Dispose();
                // Result is read only when Error is null. A failure passes null text to
                // ApiResponse.
                callback(new ApiResponse(e.Error == null ? Encoding.UTF8.GetString(e.Result) : null));
            };
            // The paths start with "/", so they are joined to the base by plain concatenation.
            client.UploadValuesAsync(new Uri(AppConfig.LicenseServerUrl + url), StringTable.GetString268(), values);
        }
    }
}
