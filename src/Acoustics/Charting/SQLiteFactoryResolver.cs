using System.Data.Common;
using System.Data.SQLite;
using System.Data.Entity.Infrastructure;

namespace Acoustics.Charting
{
    /**
     * Finds the provider factory of a connection for EF6: the netstandard build of
     * System.Data.SQLite does not expose it on SQLiteConnection
     * */
    class SQLiteFactoryResolver : IDbProviderFactoryResolver
    {
        /// <summary>
        /// SQLite connections get the SQLite factory directly. Any other connection goes to the
        /// registered provider lookup.
        /// </summary>
        public DbProviderFactory ResolveProviderFactory(DbConnection connection)
        {
            if (connection is SQLiteConnection) return SQLiteFactory.Instance;
            return DbProviderFactories.GetFactory(connection);
        }
    }
}
