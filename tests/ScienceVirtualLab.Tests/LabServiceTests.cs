using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading;
using System.Windows.Forms;
using Acoustics.Charting;
using App.Controls;
using App.Text;
using Controls;
using TELNOTIA;
using Xunit;

namespace ScienceVirtualLab.Tests
{
    public class LabServiceTests
    {
        // A stub server from stubs/ (found above the tests' folder), started on a free port of 127.0.0.1.
        private sealed class Stub : IDisposable
        {
            public readonly List<string> Output = new List<string>();
            public readonly string Url;
            private readonly Process process;

            public Stub(string script)
            {
                string root = AppDomain.CurrentDomain.BaseDirectory;
                while (!File.Exists(Path.Combine(root, "stubs", script)))
                    root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar));
                process = Process.Start(new ProcessStartInfo("python3", "\"" + Path.Combine(root, "stubs", script) + "\" 0")
                {
                    UseShellExecute = false, RedirectStandardOutput = true, RedirectStandardError = true
                });
                process.OutputDataReceived += (s, e) => { lock (Output) Output.Add(e.Data ?? ""); };
                process.BeginOutputReadLine();
                process.BeginErrorReadLine();
                Assert.True(SpinWait.SpinUntil(() => Line("listening") != null, 10000));
                Url = Regex.Match(Line("listening"), @"http://\S+").Value;
            }

            public string Line(string text)
            {
                lock (Output) return Output.LastOrDefault(line => line.Contains(text));
            }

            public void Dispose()
            {
                process.Kill();
                process.WaitForExit();
            }
        }

        private sealed class Page : IPage
        {
            public string Reply, Error;
            public object State;
            public int Thread;

            public void HandleResponse(string json, object state) { Reply = json; State = state; Thread = System.Threading.Thread.CurrentThread.ManagedThreadId; }
            public void HandleError(string error, object state) { Error = error; State = state; Thread = System.Threading.Thread.CurrentThread.ManagedThreadId; }
        }

        // Makes the call as the window does (a WinForms synchronization context on this thread), pumping messages until answered.
        private static void OnUiThread(Action call, Func<bool> answered)
        {
            SynchronizationContext old = SynchronizationContext.Current;
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                call();
                DateTime end = DateTime.Now.AddSeconds(20);
                while (!answered() && DateTime.Now < end) { Application.DoEvents(); Thread.Sleep(10); }
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
        }

        private static Page Call(Action<IPage> call)
        {
            Page page = new Page();
            OnUiThread(() => call(page), () => page.Thread != 0);
            return page;
        }

        private static readonly User Ada = new User { FirstName = "Ada", LastName = "Lovelace", Email = "ada@lab.example.org", Country = "UK", Hash = "" };

        [Fact]
        public void SupportMessageReplyReachesThePageOnTheCallingThread()
        {
            using (Stub service = new Stub("labservice.py"))
            {
                AppConfig.LabServiceUrl = service.Url;
                Page page = Call(p => AlvoToApi.NotifyUser(Ada, "The pendulum lab does not open.", p, "support"));
                Assert.Null(page.Error);
                Assert.True(new JsonResponse(page.Reply).Success);
                Assert.Equal("support", page.State);
                Assert.Equal(Thread.CurrentThread.ManagedThreadId, page.Thread);
            }
        }

        [Fact]
        public void StoppedServiceGivesTheFailureCallback()
        {
            Stub service = new Stub("labservice.py");
            AppConfig.LabServiceUrl = service.Url;
            service.Dispose();
            Page page = Call(p => AlvoToApi.NotifyUser(Ada, "Hello", p, "support"));
            Assert.Null(page.Reply);
            Assert.NotNull(page.Error);
            Assert.Equal("support", page.State);
        }

        [Fact]
        public void SyncMergesTheUsersGroupIntoTheLocalTables()
        {
            string folder = AppDomain.CurrentDomain.BaseDirectory;
            File.Copy(Path.Combine(folder, "plab", "svldb.db"), Path.Combine(folder, "svldb.labservice.db"), true);
            AppDbContext.dataSource = Path.Combine(folder, "svldb.labservice.db");
            using (Stub service = new Stub("labservice.py"))
            {
                AppConfig.LabServiceUrl = service.Url;
                // account set-up straight on the service; the code it "e-mails" is printed on its output
                Post(service.Url + "/v1/registration", "first_name", "Ada", "last_name", "Lovelace", "email", Ada.Email, "country", "UK");
                Assert.True(SpinWait.SpinUntil(() => service.Line("Verification code") != null, 10000));
                string code = Regex.Match(service.Line("Verification code"), @"\d{6}$").Value;
                Dictionary<string, string> account = new JsonResponse(Post(service.Url + "/v1/registration/verify",
                    "code", code, "first_name", "Ada", "last_name", "Lovelace", "email", Ada.Email, "country", "UK")).GetDictionary("data");
                User ada = new User { FirstName = "Ada", LastName = "Lovelace", Email = Ada.Email, Username = account["username"], Hash = account["hash"] };

                Assert.True(new JsonResponse(Call(p => AlvoToApi.JoinGroupWithKey(ada, "Physics 1", "private", p, null)).Reply).Success);
                Page synced = Call(p => new SyncRequestHandler(ada, p, "sync", ""));
                Assert.True(new JsonResponse(synced.Reply).Success);
                Assert.Equal("sync", synced.State);
                Call(p => new SyncRequestHandler(ada, p, "sync", ""));   // a second fetch updates the rows, adds none

                using (AppDbContext db = new AppDbContext())
                {
                    StudyGroupTable group = db.StudyGroupTable.Single();
                    Assert.Equal(new[] { "Physics 1", "private", ada.Username }, new[] { group.Name, group.Mode, group.Admin });
                    ParticipantTable member = db.ParticipantTable.Single();
                    Assert.True(member.IsInGroup() && member.CanShareTask() && member.GroupId == group.GroupId);
                    Assert.Equal("Lovelace", db.ParticipantDetailTable.Single(d => d.Username == ada.Username).LastName);
                }
            }
        }

        [Fact]
        public void LicenceServerRefusesEveryCallAndGivesNoKey()
        {
            using (Stub server = new Stub("licenceserver.py"))
            {
                AppConfig.LicenseServerUrl = server.Url;
                ApiClient client = new ApiClient();
                List<Action<Action<ApiResponse>>> calls = new List<Action<Action<ApiResponse>>> {
                    cb => client.PostCredentials("ABCDEFGHJK", "Sales point", cb),
                    cb => client.PostWithDetails("secret12", Ada.Email, "", "", cb),
                    cb => client.PostValue("K7QX2M9PLR4T", cb),
                };
                foreach (Action<Action<ApiResponse>> call in calls)
                {
                    ApiResponse response = null;
                    OnUiThread(() => call(r => response = r), () => response != null);
                    Assert.False(response.IsSuccess());
                    Assert.NotEqual(StringTable.GetString408(), response.GetMessage());   // the server's refusal, not a lost connection
                    Assert.Equal("", response.GetValue(StringTable.GetString315(), "").ToString());
                }
            }
        }

        private static string Post(string url, params string[] fields)
        {
            NameValueCollection values = new NameValueCollection();
            for (int i = 0; i < fields.Length; i += 2)
                values.Add(fields[i], fields[i + 1]);
            using (WebClient client = new WebClient())
                return Encoding.UTF8.GetString(client.UploadValues(url, values));
        }
    }
}
