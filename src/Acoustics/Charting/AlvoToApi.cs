/*
 * Builds string-keyed payloads for account, group, task, payment, feedback and activation
 * requests, and hands each one to LabServiceRequest.Send. Every Send call gets a request name from
 * StringTable, the same StringTable value as its third argument, and the caller's page and state.
 * Most methods start from CreateAuthPayload, which puts the user's hash and the machine id into a
 * fresh dictionary, and then add their own fields as strings. Nested data is flattened by
 * serializing it to JSON and storing the text under one key. The profile registration and update
 * methods first send a separate device registration request with no page or state.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using App.Text;

namespace Acoustics.Charting {
    internal class AlvoToApi {

        public const string RegisterUrl = "http://api.labservice.example/v1/registration";
        public const string VerifyRegistrationUrl = "http://api.labservice.example/v1/registration/verify";
        public const string DevicesUrl = "http://api.labservice.example/v1/devices";
        public const string UpdateAppUserUrl = "http://api.labservice.example/v1/app-users/update";
        public const string GroupsUrl = "http://api.labservice.example/v1/groups";

        public const string JoinGroupUrl = "http://api.labservice.example/v1/groups/join";
        public const string ExitGroupUrl = "http://api.labservice.example/v1/groups/exit";
        public const string EditGroupUrl = "http://api.labservice.example/v1/groups/edit";
        public const string FetchGroupUrl = "http://api.labservice.example/v1/groups/fetch";

        public const string GroupTaskResultsUrl = "http://api.labservice.example/v1/groups/tasks/results";
        public const string GroupTasksUrl = "http://api.labservice.example/v1/groups/tasks";
        public const string EditTaskUrl = "http://api.labservice.example/v1/groups/tasks/edit";
        public const string BlockGroupUrl = "http://api.labservice.example/v1/groups/block";
        public const string ApproveUrl = "http://api.labservice.example/v1/groups/approve";
        public const string ContributorUrl = "http://api.labservice.example/v1/groups/contributor";


        public const string ActivateUrl = "http://api.labservice.example/v1/activate";
        public const string InitPaymentUrl = "http://api.labservice.example/v1/payments/initialize";
        public const string VerifyPaymentUrl = "http://api.labservice.example/v1/payments/verify";
        public const string FeedbacksUrl = "http://api.labservice.example/v1/feedbacks";

        // App Users
        private static Dictionary<string, string> CreateAuthPayload(TELNOTIA.User user) 
        {
            // A new dictionary is returned on each call, so callers can add keys without affecting
            // other requests. Because the indexer form is used, a later assignment with one of
            // these keys replaces the value instead of throwing.
            return new Dictionary<string, string>() {
                [StringTable.GetString371()] = user.Hash,
                [StringTable.GetString262()] = AppConfig.MachineId,
            };
        }

        // Devices
        public static void RegisterDevice(IPage page = null, object state = null) 
        {
            // The payload describes the machine rather than a user: the machine id, the license
            // mode from AppConfig, a fixed StringTable value, and the JSON of SystemInfo's user
            // fields.
            var payload = new Dictionary<string, string>();
            payload[StringTable.GetString262()] = AppConfig.MachineId;
            payload[StringTable.GetString310()] = AppConfig.LicenseMode;
            payload[StringTable.GetString372()] = StringTable.GetString373();
            // GetUserFields returns a one-entry dictionary holding the OS user name, so this field
            // carries a small JSON object as text.
            payload[StringTable.GetString321()] = Newtonsoft.Json.JsonConvert.SerializeObject(Controls.SystemInfo.GetInstance().GetUserFields());
            // Page and state are passed through unchanged, so the caller's page receives the
            // response. When the profile methods call this, both are null and the outcome of the
            // device request is not reported to any page.
            LabServiceRequest.Send(StringTable.GetString374(), payload, StringTable.GetString268(), page, state);
        }

        public static void RegisterUserProfile(TELNOTIA.User user,
                               IPage page = null,
                               object state = null) {
            // The device request is sent before this payload is built. Unlike the methods further
            // down, this payload carries no user hash, only the profile fields and the machine id.
            RegisterDevice(null, null);
            var payload = new Dictionary<string, string>();
            payload[StringTable.GetString251()] = user.FirstName;
            payload[StringTable.GetString252()] = user.LastName;
            payload[StringTable.GetString256()] = user.Email;
            payload[StringTable.GetString250()] = user.Country;
            payload[StringTable.GetString262()] = AppConfig.MachineId;
            LabServiceRequest.Send(StringTable.GetString375(), payload, StringTable.GetString268(), page, state);
        }

        public static void RegisterUserWithCode(TELNOTIA.User user,
                               string code,
                               IPage page = null,
                               object state = null) {
            // Follows the same sequence as RegisterUserProfile and sends the same profile fields,
            // adding the caller's code under its own key and using a different request name.
            RegisterDevice(null, null);
            var payload = new Dictionary<string, string>();
            payload[StringTable.GetString376()] = code;
            payload[StringTable.GetString256()] = user.Email;
            payload[StringTable.GetString262()] = AppConfig.MachineId;
            payload[StringTable.GetString251()] = user.FirstName;
            payload[StringTable.GetString252()] = user.LastName;
            payload[StringTable.GetString250()] = user.Country;
            LabServiceRequest.Send(StringTable.GetString377(), payload, StringTable.GetString268(), page, state);
        }

        public static void UpdateUserProfile(TELNOTIA.User user,
                               IPage page = null,
                               object state = null) {
            // Keeps the device registration call but starts from the auth payload, so the hash and
            // machine id travel with the new profile values. The email, name and country use the
            // same keys as the registration methods.
            RegisterDevice(null, null);
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString256()] = user.Email;
            payload[StringTable.GetString251()] = user.FirstName;
            payload[StringTable.GetString252()] = user.LastName;
            payload[StringTable.GetString250()] = user.Country;
            LabServiceRequest.Send(StringTable.GetString378(), payload, StringTable.GetString268(), page, state);
        }

        public static void JoinGroupWithKey(TELNOTIA.User user, 
                                      string key, 
                                      string name, 
                                      IPage page = null,
                                      object state = null) {
            // No group code is sent here; the key and display name are the only group fields.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString379()] = key;
            payload[StringTable.GetString232()] = name;
            LabServiceRequest.Send(StringTable.GetString380(), payload, StringTable.GetString268(), page, state);
        }

        public static void UpdateUserReference(TELNOTIA.User user,
                                      string groupCode, 
                                      IPage page = null, 
                                      object state = null) {
            // Only the group code is added. Every group-scoped method below uses this same
            // group-code key.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString230()] = groupCode;
            LabServiceRequest.Send(StringTable.GetString381(), payload, StringTable.GetString268(), page, state);
        }

        public static void SubmitGroupEntry(TELNOTIA.User user,
                                      string groupCode, 
                                      string key,
                                      string name,
                                      IPage page = null,
                                      object state = null) {
            // Combines the group-code field of UpdateUserReference with the key and name fields of
            // JoinGroupWithKey, under the same keys.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString230()] = groupCode;
            payload[StringTable.GetString379()] = key;
            payload[StringTable.GetString232()] = name;
            LabServiceRequest.Send(StringTable.GetString382(), payload, StringTable.GetString268(), page, state);
        }

        public static void UpdateGroupEntry(TELNOTIA.User user, 
                                       string member, 
                                       string groupCode,
                                       IPage page = null,
                                       object state = null) {
            // The member argument names the user the request acts on, while user supplies the
            // credentials. SetGroupScore, ApproveContributor and SetGroupLimit use the same member
            // key.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString235()] = member;
            payload[StringTable.GetString230()] = groupCode;
            LabServiceRequest.Send(StringTable.GetString383(), payload, StringTable.GetString268(), page, state);
        }

        public static void SubmitDeviceInfo(TELNOTIA.User user,
                                      string groupCode,
                                      IPage page = null,
                                      object state = null) {
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString230()] = groupCode;
            // Reads the static lastResponse of SyncRequestHandler at call time, so the value sent
            // is whatever that handler stored most recently; nothing here waits for it or
            // refreshes it.
            payload[StringTable.GetString384()] = App.Controls.SyncRequestHandler.lastResponse;
            // The task codes from ResultRepository travel as one JSON string field, because the
            // payload holds only string values.
            payload[StringTable.GetString385()] = Newtonsoft.Json.JsonConvert.SerializeObject(ResultRepository.GetGroupTaskCodes());
            LabServiceRequest.Send(StringTable.GetString386(), payload, StringTable.GetString268(), page, state);
        }


        public static void SubmitPaymentRecord(TELNOTIA.User user,
                               ExperimentDefinition definition,
                               string description,
                               string groupCode,
                               long time,
                               bool firstOption,
                               bool secondOption,
                               IPage page = null,
                               object state = null) 
        {
            var payload = CreateAuthPayload(user);
            // The details dictionary holds object values, so the two options serialize as JSON
            // booleans (true or false) while the table numbers are turned into text first. The
            // whole dictionary then becomes one JSON string in the payload under the data key.
            var details = new Dictionary<string, object>();
            payload[StringTable.GetString230()] = groupCode;
            // The time is sent as its decimal text, so 1500 becomes "1500". Its unit is whatever
            // the caller passes.
            payload[StringTable.GetString243()] = time.ToString();
            payload[StringTable.GetString22()] = description;
            details[StringTable.GetString130()] = definition.Title;
            // Each of these four detail fields calls definition.LoadExperiment() again before
            // reading the graph, or the table's minimum, maximum or step value.
            details[StringTable.GetString387()] = definition.LoadExperiment().GetGraph().ToJson();
            details[StringTable.GetString388()] = definition.LoadExperiment().GetTable().GetMinValue().ToString();
            details[StringTable.GetString389()] = definition.LoadExperiment().GetTable().GetMaxValue().ToString();
            details[StringTable.GetString390()] = definition.LoadExperiment().GetTable().GetStepValue().ToString();
            details[StringTable.GetString391()] = firstOption;
            details[StringTable.GetString392()] = secondOption;
            payload[StringTable.GetString244()] = Newtonsoft.Json.JsonConvert.SerializeObject(details);
            LabServiceRequest.Send(StringTable.GetString393(), payload, StringTable.GetString268(), page, state);
        }

        public static void SubmitFeedback(TELNOTIA.User user,
                               string groupCode,
                               string taskCode,
                               ExperimentReport report,
                               IPage page = null,
                               object state = null) {
            // Uses the same request name and keys as SubmitTaskResultRecord. Here the score and
            // data come from a live ExperimentReport, with the data produced by report.ToJson().
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString230()] = groupCode;
            payload[StringTable.GetString394()] = taskCode;
            payload[StringTable.GetString246()] = report.Score.ToString();
            payload[StringTable.GetString244()] = report.ToJson();
            LabServiceRequest.Send(StringTable.GetString395(), payload, StringTable.GetString268(), page, state);
        }

        public static void SubmitTaskResultRecord(TELNOTIA.User user,
                               string groupCode,
                               TELNOTIA.GroupTaskResultTable result,
                               IPage page = null,
                               object state = null) {
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString230()] = groupCode;
            payload[StringTable.GetString394()] = result.TaskCode;
            payload[StringTable.GetString246()] = result.AggregateScore.ToString();
            // The stored Data text is passed exactly as held in the result row, with no
            // serialization in this method.
            payload[StringTable.GetString244()] = result.Data;
            LabServiceRequest.Send(StringTable.GetString395(), payload, StringTable.GetString268(), page, state);
        }

        public static void CreateGroupTask(TELNOTIA.User user,
                               TELNOTIA.GroupTaskTable task,
                               IPage page = null, 
                               object state = null) {
            // No group code is added. The task is described by its code, title, deadline and data,
            // and the deadline is converted with its own ToString.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString394()] = task.Code;
            payload[StringTable.GetString22()] = task.Title;
            payload[StringTable.GetString243()] = task.Deadline.ToString();
            payload[StringTable.GetString244()] = task.Data;
            LabServiceRequest.Send(StringTable.GetString396(), payload, StringTable.GetString268(), page, state);
        }

        public static void SetGroupScore(TELNOTIA.User user,
                               string groupCode,
                               string member,
                               int score,
                               IPage page = null, 
                               object state = null) {
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString235()] = member;
            payload[StringTable.GetString230()] = groupCode;
            // The score is sent as decimal text. SetGroupLimit sends its limit the same way under
            // a different key.
            payload[StringTable.GetString239()] = score.ToString();
            LabServiceRequest.Send(StringTable.GetString397(), payload, StringTable.GetString268(), page, state);
        }

        public static void ApproveContributor(TELNOTIA.User user,
                               string groupCode,
                               string member,
                               IPage page = null,
                               object state = null) {
            // Sends the same two fields as UpdateGroupEntry and differs only in the request name
            // passed to Send.
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString235()] = member;
            payload[StringTable.GetString230()] = groupCode;
            LabServiceRequest.Send(StringTable.GetString398(), payload, StringTable.GetString268(), page, state);
        }

        public static void SetGroupLimit(TELNOTIA.User user,
                               string groupCode,
                               string member,
                               int limit,
                               IPage page = null, 
                               object state = null) {
            var payload = CreateAuthPayload(user);
            payload[StringTable.GetString235()] = member;
            payload[StringTable.GetString230()] = groupCode;
            payload[StringTable.GetString236()] = limit.ToString();
            LabServiceRequest.Send(StringTable.GetString399(), payload, StringTable.GetString268(), page, state);
        }

        public static void ActivateUser(TELNOTIA.User user,
                               string code,
                               IPage page = null,
                               object state = null) {
            var payload = CreateAuthPayload(user);
            // The email goes under a key that differs from the email key used by the profile
            // methods, next to the activation code.
            payload[StringTable.GetString400()] = user.Email;
            payload[StringTable.GetString253()] = code;
            LabServiceRequest.Send(StringTable.GetString401(), payload, StringTable.GetString268(), page, state);
        }

        public static void ActivateUserCountry(TELNOTIA.User user,
                               string name,
                               string code,
                               IPage page = null,
                               object state = null) {
            var payload = CreateAuthPayload(user);
            // Sends the user's stored country together with the name and code given by the caller,
            // each under its own key.
            payload[StringTable.GetString250()] = user.Country;
            payload[StringTable.GetString148()] = name;
            payload[StringTable.GetString402()] = code;
            LabServiceRequest.Send(StringTable.GetString403(), payload, StringTable.GetString268(), page, state);
        }

        public static void BlockUser(TELNOTIA.User user,
                               string target,
                               IPage page = null,
                               object state = null) {
            var payload = CreateAuthPayload(user);
            // The target names the user to block. The caller's own hash and machine id come from
            // the auth payload.
            payload[StringTable.GetString404()] = target;
            LabServiceRequest.Send(StringTable.GetString405(), payload, StringTable.GetString268(), page, state);
        }

        public static void NotifyUser(TELNOTIA.User user,
                               string message,
                               IPage page = null,
                               object state = null) {
            var payload = CreateAuthPayload(user);
            // The name sent is whatever FullName() builds from the user, under the same key that
            // ActivateUserCountry uses for its name argument.
            payload[StringTable.GetString148()] = user.FullName();
            payload[StringTable.GetString256()] = user.Email;
            payload[StringTable.GetString275()] = message;
            LabServiceRequest.Send(StringTable.GetString406(), payload, StringTable.GetString268(), page, state);
        }
    }
}
