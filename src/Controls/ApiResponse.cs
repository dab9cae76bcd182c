using Acoustics.Charting;

namespace Controls
{
    // A licence server reply: the JSON keys of JsonResponse (success, message and the values).
    internal class ApiResponse {

        private JsonResponse response;

        public ApiResponse(string json) {
            response = new JsonResponse(json);
        }

        public bool IsSuccess() {
            return response.Success;
        }

        /// <summary>
        /// Returns defaultValue whenever the reply yields null for key, so a null value and an
        /// absent one look alike.
        /// </summary>
        public object GetValue(string key, object defaultValue) {
            object value = response.GetValue(key);
            return value ?? defaultValue;
        }

        public string GetMessage() {
            return response.BuildDisplayText();
        }
    }
}
