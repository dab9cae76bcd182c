/*
 * Runs account calls against a stub web service. Each call is made under a Windows Forms
 * synchronization context, and messages are pumped until its page callback records an answer. One
 * test points the configured URL at a stub that has already stopped and expects the failure
 * callback. The other creates an account on a live stub, joins a group and syncs twice, then reads
 * the fresh local database to check that the group, the membership and the member's details each
 * appear exactly once.
 */
using TELNOTIA;

namespace ScienceVirtualLab.Tests
{
    public class LabServiceTests
    {
        // Makes the call as the window does (a WinForms synchronization context on this thread), pumping messages until answered.
        private static Reply Call(Action<IPage> call)
        {
            // The Reply is the page that the callback fills; its Thread becomes non-zero once an
            // answer has been delivered, which is what the pump waits for.
            Reply page = new Reply();
            SynchronizationContext old = SynchronizationContext.Current;
            // With this context set, the reply can be delivered on this thread, so it only arrives
            // while messages are pumped. The finally block puts the previous context back so later
            // tests run without it.
            SynchronizationContext.SetSynchronizationContext(new WindowsFormsSynchronizationContext());
            try
            {
                call(page);
                Pump(() => page.Thread != 0);
            }
            finally { SynchronizationContext.SetSynchronizationContext(old); }
            return page;
        }

        private static readonly User Ada = new User { FirstName = "Ada", LastName = "Lovelace", Email = "ada@lab.example.org", Country = "UK", Hash = "" };

        [Fact]
        public void StoppedServiceGivesTheFailureCallback()
        {
            Stub service = new Stub("labservice.py");
            AppConfig.LabServiceUrl = service.Url;
            // Disposing the stub before the call leaves the URL pointing at a service that no
            // longer answers.
            service.Dispose();
            Reply page = Call(p => AlvoToApi.NotifyUser(Ada, "Hello", p, "support"));
            Assert.Null(page.Json);
            Assert.NotNull(page.Error);
            // The last argument passed to the call comes back as the reply's State, on the failure
            // path too.
            Assert.Equal("support", page.State);
        }

        [Fact]
        public void SyncMergesTheUsersGroupIntoTheLocalTables()
        {
            FreshDatabase("labservice");
            using (Stub service = new Stub("labservice.py"))
            {
                AppConfig.LabServiceUrl = service.Url;
                // The stub creates the account and returns the username and hash that the later
                // calls use as the user's credentials.
                Dictionary<string, string> account = service.Account("Ada", "Lovelace", Ada.Email, "UK");
                User ada = new User { FirstName = "Ada", LastName = "Lovelace", Email = Ada.Email, Username = account["username"], Hash = account["hash"] };

                Assert.True(new JsonResponse(Call(p => AlvoToApi.JoinGroupWithKey(ada, "Physics 1", "private", p, null)).Json).Success);
                Reply synced = Call(p => new SyncRequestHandler(ada, p, "sync", ""));
                Assert.True(new JsonResponse(synced.Json).Success);
                Assert.Equal("sync", synced.State);
                // The Single() reads below are what test this repeat: a duplicated group, member
                // or detail row would make them throw.
                Call(p => new SyncRequestHandler(ada, p, "sync", ""));   // a second fetch updates the rows, adds none

                using (AppDbContext db = new AppDbContext())
                {
                    StudyGroupTable group = db.StudyGroupTable.Single();
                    Assert.Equal(new[] { "Physics 1", "private", ada.Username }, new[] { group.Name, group.Mode, group.Admin });
                    ParticipantTable member = db.ParticipantTable.Single();
                    // The member row must count as in the group, be allowed to share tasks and
                    // carry the group's id.
                    Assert.True(member.IsInGroup() && member.CanShareTask() && member.GroupId == group.GroupId);
                    Assert.Equal("Lovelace", db.ParticipantDetailTable.Single(d => d.Username == ada.Username).LastName);
                }
            }
        }
    }
}
