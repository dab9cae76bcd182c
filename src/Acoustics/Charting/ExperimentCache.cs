/*
 * Keeps, per user id, the distinct experiment ids found in the ExperimentResultTable rows of the
 * database context, and can extend that map in memory. GetInstance builds the object on its first
 * call and returns the same object afterwards. HasExperiment and AddExperiment then work only on
 * the in-memory map.
 */
using System.Collections.Generic;

namespace Acoustics.Charting
{
internal class ExperimentCache
{
    private static ExperimentCache instance;
    private Dictionary<int, List<string>> userExperiments;

    /**
     * Loads the experiments completed by each user
     * */
    public ExperimentCache()
    {
        userExperiments = new Dictionary<int, List<string>>();
        AppDbContext databaseHandler = new AppDbContext();
        // Each row adds its experiment id to its user's list, and the list is created the first
        // time that user appears. The Contains check keeps ids unique per user, so two rows for
        // user 7 and experiment "A" leave one entry.
        foreach (var expResultTable in databaseHandler.ExperimentResultTable)
        {
            if (!userExperiments.ContainsKey(expResultTable.UserId))
            {
                userExperiments[expResultTable.UserId] = new List<string>();
            }

            if (!userExperiments[expResultTable.UserId].Contains(expResultTable.ExperimentId))
            {
                userExperiments[expResultTable.UserId].Add(expResultTable.ExperimentId);
            }
        }

        // The context is disposed only after the loop, because the rows are read while the loop
        // iterates.
        databaseHandler.Dispose();
    }

    /**
     * Returns the shared instance
     * */
    public static ExperimentCache GetInstance()
    {
        if (instance == null)
        {
            instance = new ExperimentCache();
        }

        return instance;
    }

    /// <summary>
    /// Follows the same rule as the load loop: it creates the user's list if needed and ignores a
    /// duplicate id.
    /// </summary>
    public void AddExperiment(int userId, string experimentId)
    {
        if (!userExperiments.ContainsKey(userId))
        {
            userExperiments[userId] = new List<string>();
        }

        if (!userExperiments[userId].Contains(experimentId))
        {
            userExperiments[userId].Add(experimentId);
        }
    }

    /// <summary>
    /// An unknown user returns false here, because the dictionary indexer would throw for a missing
    /// key.
    /// </summary>
    public bool HasExperiment(int userId, string experimentId)
    {
        if (!userExperiments.ContainsKey(userId))
        {
            return false;
        }

        return userExperiments[userId].Contains(experimentId);
    }
}
}
