namespace Acoustics.Charting {
    // The page a lab service call answers to: the reply text on success, the error text on failure.
    internal interface IPage {

        /// <summary>
        /// json is the UTF-8 decoded reply body; state comes back exactly as given to Send.
        /// </summary>
        void HandleResponse(string json, object state);

        void HandleError(string error, object state);
    }
}
