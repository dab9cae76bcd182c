/*
 * Wraps a server reply. The constructor parses the JSON body into a top-level key-to-object map
 * and reads a boolean success flag from it. Any parse or lookup failure is caught and recorded as
 * Failed with a fixed message, so construction never throws. Later calls read values by key, and
 * GetDictionary converts nested Json.NET JObject values into string maps. BuildDisplayText turns
 * the message entry into one block of text for a dialog.
 */
using System;
using System.Collections.Generic;
using App.Text;
using Controls;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace Acoustics.Charting
{
    class JsonResponse
    {
        public const string SuccessKey = "success";
        public const string MessageKey = "message";
        public const string ProductKey = "product_key";
        public const string PinKey = "pin";
        public const string ActivationKey = "activation_key";
        public const string PropertyKey = "property";
        public const string TokenKey = "token";
        public const string FirstNameKey = "first_name";
        public const string LastNameKey = "last_name";
        public const string EmailKey = "email";
        public const string CountryKey = "country";
        public const string DataKey = "data";
        public const string UsernameKey = "username";
        public const string HashKey = "hash";
        public const string UserHashKey = "user_hash";
        public const string UsageKey = "usage";
        public const string GroupNameKey = "group_name";
        public const string GroupIdKey = "group_id";
        public const string ModeKey = "mode";
        public const string EntryDateKey = "entry_date";
        public const string CanShareKey = "can_share";
        public const string ExitKey = "exit";
        public const string GroupsKey = "groups";
        public const string DeadlineKey = "deadline";
        public const string ResultsKey = "results";
        public const string AggregateScoreKey = "aggregate_score";
        public const string UsersKey = "users";
        public const string SharedByKey = "shared_by";
        public const string AdminKey = "admin";
        public const string CodeKey = "code";
        public const string DataTokenKey = "data_token";
        public const string TasksKey = "tasks";
        public const string TaskCodeKey = "task_code";
        public const string NameKey = "name";
        public const string ParticipantsKey = "participants";
        public const string ParticipantKey = "participant";
        public const string ResultCodesKey = "result_codes";
        public const string ApprovedKey = "approved";
        public const string ApproveKey = "approve";
        public const string TitleKey = "title";
        public const string SettingsKey = "settings";
        public const string IdKey = "id";
        public const string MinInputKey = "min_input";
        public const string MaxInputKey = "max_input";
        public const string StepInputKey = "step_input";
        public const string BlockedKey = "blocked";
        public const string PinUserKey = "pin_user";
        public const string TransactionIdKey = "transaction_id";
        public const string UrlKey = "url";
        public const string BuyerEmailKey = "buyer_email";
        public const string ShowResultKey = "show_result";
        public const string ShowCorrectionKey = "show_correction";

        /// <summary>
        /// Stays false unless the constructor reads a true flag from the reply.
        /// </summary>
        private bool success;
        private string message = StringTable.GetString0();
        private bool failed;
        /// <summary>
        /// The constructor replaces this with the parsed map. If the parse itself throws, the empty
        /// map stays, so HasKey and GetValue then find nothing.
        /// </summary>
        private Dictionary<string, object> values = new Dictionary<string, object>();
        private object detail;

        public bool Success
        {
            get { return this.success; }
            set { this.success = value; }
        }

        public string Message
        {
            get { return this.message; }
            set { this.message = value; }
        }

        public bool Failed
        {
            get { return this.failed; }
            set { this.failed = value; }
        }

        public Dictionary<string, object> Values
        {
            get { return this.values; }
        }

        public object Detail
        {
            get { return this.detail; }
            set { this.detail = value; }
        }

        /// <summary>
        /// Malformed JSON, a body without the success key and a flag that Convert.ToBoolean rejects
        /// (for example the string "1") all reach the catch. There Success stays false and Failed
        /// becomes true. When only the key lookup fails, Values still holds the parsed map.
        /// </summary>
        public JsonResponse(string json)
        {
            try
            {
                this.values = JsonConvert.DeserializeObject<Dictionary<string, object>>(json);
                // Json.NET gives JSON true and false as bool and whole numbers as long;
                // Convert.ToBoolean maps a long of 0 to false and any other value to true.
                this.Success = Convert.ToBoolean(this.values[StringTable.GetString407()]);
            }
            catch
            {
                this.Message = StringTable.GetString408();
                this.Failed = true;
            }
        }

        /// <summary>
        /// Returns null both for an absent key and for a key whose JSON value is null, so callers
        /// cannot tell the two apart.
        /// </summary>
        public object GetValue(string key)
        {
            if (this.values.ContainsKey(key)) return this.values[key];
            return null;
        }

        /// <summary>
        /// Works only for keys whose value is a JSON object, which Json.NET stores as JObject when
        /// the target type is object. An absent key throws KeyNotFoundException, and an array or
        /// scalar value throws InvalidCastException.
        /// </summary>
        public Dictionary<string, string> GetDictionary(string key)
        {
            return ((JObject)this.values[key]).ToObject<Dictionary<string, string>>();
        }

        public bool HasKey(string key)
        {
            return this.values.ContainsKey(key);
        }

        /// <summary>
        /// A failed parse returns the stored error message, and an absent message key returns the
        /// StringTable default. A plain string value is returned as it is. Any other value is
        /// treated as an object of strings, and each of its values is title-cased after a
        /// substitution and appended in property order.
        /// </summary>
        public string BuildDisplayText()
        {
            if (this.Failed) return this.Message;

            if (!this.HasKey(StringTable.GetString275())) return StringTable.GetString0();

            // A JSON string arrives as System.String, so this check separates a single message
            // from an object that holds several.
            if (typeof(string) == this.values[StringTable.GetString275()].GetType())
                return this.values[StringTable.GetString275()].ToString();

            Dictionary<string, string> entries = ((JObject)this.values[StringTable.GetString275()]).ToObject<Dictionary<string, string>>();
            string text = StringTable.GetString0();
            foreach (string entry in entries.Values)
            {
                // Every entry, including the last, is followed by the separator; an object with
                // two entries gives two segments that each end in it.
                text += TextUtils.ToTitleCase(entry.Replace(StringTable.GetString288(), StringTable.GetString45())) + StringTable.GetString409();
            }
            return text;
        }
    }
}
