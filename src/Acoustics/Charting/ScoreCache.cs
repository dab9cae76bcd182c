/*
 * Keeps each user's best score per apparatus in memory and passes every submitted score on to
 * ResultRepository. GetInstance builds the shared instance lazily, loading all ApparatusQuizResult
 * rows once. ResetInstance drops it, so the next GetInstance reloads from the database.
 */
using System.Collections.Generic;

namespace Acoustics.Charting
{
    class ScoreCache
    {
        private static ScoreCache instance;
        private Dictionary<int, Dictionary<string, int>> scores;
        public ScoreCache()
        {
            scores = new Dictionary<int, Dictionary<string, int>>();
            AppDbContext db = new AppDbContext();
            // When several rows share a user and apparatus, the one enumerated last is kept here,
            // not the highest.
            foreach (TELNOTIA.ApparatusQuizResult cr in db.ApparatusQuizResult)
            {
                if (!scores.ContainsKey(cr.UserId))
                {
                    scores[cr.UserId] = new Dictionary<string, int>();
                }
                scores[cr.UserId][cr.ApparatusId] = cr.Score;
            }
        }
        public int GetScore(int userId, string apparatusId)
        {
            // An unknown user or apparatus yields 0, which looks the same as a stored score of 0.
            if (!scores.ContainsKey(userId)) return 0;
            if (!scores[userId].ContainsKey(apparatusId)) return 0;
            return scores[userId][apparatusId];
        }
        public void SetScore(int userId, string apparatusId, int score)
        {
            if (!scores.ContainsKey(userId))
            {
                scores[userId] = new Dictionary<string, int>();
                scores[userId][apparatusId] = score;
            }
            else if(!scores[userId].ContainsKey(apparatusId))
            {
                scores[userId][apparatusId] = score;
            }
            else
            {
                // For example, with 80 cached, submitting 60 leaves 80 in memory, but 60 is still
                // passed to ResultRepository below.
                int best = scores[userId][apparatusId];
                if (score > best)
                {
                    scores[userId][apparatusId] = score;
                }
            }
            ResultRepository.RecordApparatusScore(userId, apparatusId, score);
        }
        public static void ResetInstance()
        {
            instance = null;
        }
        public static ScoreCache GetInstance()
        {
            if (instance == null)
                instance = new ScoreCache();
            return instance;
        }
    }
}
