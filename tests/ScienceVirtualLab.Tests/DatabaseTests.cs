/*
 * Checks the user and experiment caches against a freshly prepared database. UserCache.Initialize
 * runs again between steps, so later lookups must come from saved rows. Ids stay distinct, an
 * unknown email gives null and an unknown id is absent. An update is stored with its Edited flag
 * set to 1 and leaves other users untouched. ExperimentCache is built from result rows, where
 * duplicate rows for one user and experiment are harmless.
 */
using TELNOTIA;

namespace ScienceVirtualLab.Tests
{
    public class DatabaseTests
    {
        [Fact]
        public void RegisteredUserIsFoundAfterRestartAndEditedProfileIsSaved()
        {
            FreshDatabase("test");
            UserCache.Initialize();
            User ada = UserCache.GetInstance().AddUser("Ada", "Lovelace", "ada@lab.example.org", "UK");
            User bob = UserCache.GetInstance().AddUser("Bob", "Stone", "bob@lab.example.org", "Ghana");
            Assert.NotEqual(ada.Id, bob.Id);

            UserCache.Initialize(); // a restart: the cache is read again through a new context
            User found = UserCache.GetInstance().GetByEmail("ada@lab.example.org");
            Assert.Equal(ada.Id, found.Id);
            Assert.Equal("Lovelace", found.LastName);
            // A new user starts unverified, with Verified 0.
            Assert.Equal(0, found.Verified);
            Assert.Null(UserCache.GetInstance().GetByEmail("eve@lab.example.org"));
            Assert.False(UserCache.GetInstance().ContainsId(99));

            found.Country = "France";
            UserCache.GetInstance().UpdateUser(found);
            UserCache.Initialize();
            User edited = UserCache.GetInstance().GetById(ada.Id);
            Assert.Equal("France", edited.Country);
            Assert.Equal(1, edited.Edited);
            Assert.Equal("Ghana", UserCache.GetInstance().GetByEmail("bob@lab.example.org").Country);
        }

        [Fact]
        public void ExperimentCacheListsTheExperimentsEachUserHasResultsFor()
        {
            FreshDatabase("test");
            using (AppDbContext db = new AppDbContext())
            {
                // User 1 has two rows for one experiment; HasExperiment still simply answers yes.
                db.ExperimentResultTable.Add(new ExperimentResultTable { UserId = 1, ExperimentId = "Simple pendulum_1" });
                db.ExperimentResultTable.Add(new ExperimentResultTable { UserId = 1, ExperimentId = "Simple pendulum_1" });
                db.ExperimentResultTable.Add(new ExperimentResultTable { UserId = 2, ExperimentId = "Thin lens_1" });
                db.SaveChanges();
            }

            ExperimentCache cache = new ExperimentCache();
            Assert.True(cache.HasExperiment(1, "Simple pendulum_1"));
            Assert.False(cache.HasExperiment(1, "Thin lens_1"));
            Assert.True(cache.HasExperiment(2, "Thin lens_1"));
            Assert.False(cache.HasExperiment(3, "Thin lens_1"));

            // A run finished in this session is marked without reading the table again.
            cache.AddExperiment(3, "Thin lens_1");
            Assert.True(cache.HasExperiment(3, "Thin lens_1"));
        }
    }
}
