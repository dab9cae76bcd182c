/*
 * Sets up the Entity Framework 6 model and the SQLite wiring that the caches read and write
 * through. AppDbContext opens its own SQLite version 3 connection to the path in dataSource and
 * exposes one DbSet per entity. DatabaseConfiguration registers the SQLite factories and provider
 * services that EF6 needs to run SQL on that connection. Callers create a short-lived context,
 * query or save, then dispose it.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using TELNOTIA;
using System.Data.SQLite;
using System.Data.SQLite.EF6;
using System.Data.Entity;
using System.Data.Entity.ModelConfiguration.Conventions;
using System.Data.Entity.Core.Common;

namespace Acoustics.Charting
{
    /// <summary>
    /// EF6 fills each public DbSet property with a set when the context is constructed, so the
    /// backing fields are set before any caller reads them.
    /// </summary>
    class AppDbContext : DbContext
    {
        private DbSet<Preference> preference;
        private DbSet<User> user;
        private DbSet<ExperimentResultTable> experimentResultTable;
        private DbSet<ResultDetail> resultDetail;
        private DbSet<ApparatusQuizResult> apparatusQuizResult;
        private DbSet<GroupTaskTable> groupTaskTable;
        private DbSet<GroupTaskResultTable> groupTaskResultTable;
        private DbSet<ParticipantTable> participantTable;
        private DbSet<ParticipantDetailTable> participantDetailTable;
        private DbSet<StudyGroupTable> studyGroupTable;

        /// <summary>
        /// Both values come from the application string table once, when the class is first used.
        /// Every new context reads dataSource for its connection string, so a later change only
        /// affects contexts created after it.
        /// </summary>
        static public string dataSource = App.Text.StringTable.GetString0();
        static public string defaultKey = App.Text.StringTable.GetString0();
        /// <summary>
        /// Each context gets a fresh connection, and contextOwnsConnection true means disposing the
        /// context also disposes that connection.
        /// </summary>
        public AppDbContext() : base(new SQLiteConnection()
        {
            ConnectionString = new SQLiteConnectionStringBuilder() { DataSource = dataSource, Version = 3 }.ConnectionString
        }, contextOwnsConnection: true)
        {
        }
        protected override void OnModelCreating(DbModelBuilder modelBuilder)
        {
            // Without this, EF6 would map User to a table named Users. Removing the convention
            // keeps each table name equal to its class name, such as User or ApparatusQuizResult.
            modelBuilder.Conventions.Remove<PluralizingTableNameConvention>();
            base.OnModelCreating(modelBuilder);
        }
        public System.Data.Entity.DbSet<Preference> Preference
        {
            get
            {
                return preference;
            }

            set
            {
                preference = value;
            }
        }
        public System.Data.Entity.DbSet<User> User
        {
            get
            {
                return user;
            }

            set
            {
                user = value;
            }
        }

        public System.Data.Entity.DbSet<ExperimentResultTable> ExperimentResultTable
        {
            get
            {
                return experimentResultTable;
            }

            set
            {
                experimentResultTable = value;
            }
        }

        public System.Data.Entity.DbSet<ResultDetail> ResultDetail
        {
            get
            {
                return resultDetail;
            }

            set
            {
                resultDetail = value;
            }
        }

        public System.Data.Entity.DbSet<ApparatusQuizResult> ApparatusQuizResult
        {
            get
            {
                return apparatusQuizResult;
            }

            set
            {
                apparatusQuizResult = value;
            }
        }

        public System.Data.Entity.DbSet<GroupTaskTable> GroupTaskTable
        {
            get
            {
                return groupTaskTable;
            }

            set
            {
                groupTaskTable = value;
            }
        }

        public System.Data.Entity.DbSet<GroupTaskResultTable> GroupTaskResultTable
        {
            get
            {
                return groupTaskResultTable;
            }

            set
            {
                groupTaskResultTable = value;
            }
        }
        public System.Data.Entity.DbSet<ParticipantTable> ParticipantTable
        {
            get
            {
                return participantTable;
            }

            set
            {
                participantTable = value;
            }
        }
        public System.Data.Entity.DbSet<ParticipantDetailTable> ParticipantDetailTable
        {
            get
            {
                return participantDetailTable;
            }

            set
            {
                participantDetailTable = value;
            }
        }

        public System.Data.Entity.DbSet<StudyGroupTable> StudyGroupTable
        {
            get
            {
                return studyGroupTable;
            }

            set
            {
                studyGroupTable = value;
            }
        }
    }
    /// <summary>
    /// EF6 finds a DbConfiguration subclass in the context's assembly on its own, so this
    /// constructor runs before the first context is used.
    /// </summary>
    class DatabaseConfiguration : DbConfiguration
    {
        public DatabaseConfiguration()
        {
            // The ADO.NET factory and the EF6 factory are registered under separate invariant
            // names. Provider services, which build the SQL, go under the ADO.NET name, and the
            // resolver maps a SQLite connection back to its factory.
            SetProviderFactory(App.Text.StringTable.GetProviderInvariantName(), SQLiteFactory.Instance);
            SetProviderFactory(App.Text.StringTable.GetEf6ProviderInvariantName(), SQLiteProviderFactory.Instance);
            SetProviderServices(App.Text.StringTable.GetProviderInvariantName(), (DbProviderServices)SQLiteProviderFactory.Instance.GetService(typeof(DbProviderServices)));
            SetProviderFactoryResolver(new SQLiteFactoryResolver());
        }
    }
}
