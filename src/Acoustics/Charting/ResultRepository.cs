/*
 * Stores and reads experiment results, apparatus quiz scores, preferences and group data. Each
 * call opens its own short-lived AppDbContext, so no context or tracked entity is shared between
 * methods. Saving an experiment writes a header row first and then a detail row linked to the
 * header's Id, in two separate saves. Preferences and apparatus scores work as upserts: a row
 * matched by its key is updated, otherwise a new row is added. Read methods call ToList inside the
 * using block, so the rows are loaded before the context is disposed.
 */
using System.Collections.Generic;
using System.Data.Entity;
using System.Data.SQLite;
using System.Linq;
using System.Threading.Tasks;
using TELNOTIA;
using App.Text;
using Controls;
using Newtonsoft.Json;
using System;

namespace Acoustics.Charting
{
    internal class ResultRepository
    {
        /// <summary>
        /// The header is saved first because detail.ResultId is read from header.Id after that
        /// SaveChanges. The two rows are written by separate contexts and separate saves, so the
        /// header is committed before the detail is written.
        /// </summary>
        public static void SaveExperimentResult(ExperimentReport er, int UserId, String ExperimentId, String Category)
        {
            ExperimentResultTable header = new ExperimentResultTable();

            header.UserId = UserId;
            header.ExperimentId = ExperimentId;
            header.Category = Category;

            header.AggregateScore = er.Score;

            header.TotalTime = er.TotalTime;
            header.ElapsedTime = er.TotalPageTime;

            header.ReadingsWeight = er.ReadingsWeight;
            header.GraphWeight = er.GraphWeight;
            header.QuestionWeight = er.QuestionWeight;

            // A non-negative TotalTime marks the run as timed: a TotalTime of 0 gives IsTimed 1,
            // and -1 gives 0.
            header.IsTimed = (er.TotalTime >= 0 ? 1 : 0);

            header.ReadingsScore = er.ReadingsScore;
            header.GraphPointScore = er.PointScore;
            header.GraphLineScore = er.LineScore;
            header.GraphSlopeScore = er.SlopeScore;
            header.GraphInterceptScore = er.InterceptScore;
            header.GraphTurningPointScore = er.TurningPointScore;
            header.GraphAxisScore = er.AxisScore;
            header.QuestionScore = er.QuestionScore;

            // TimePerPage is stored as JSON text through Json.NET, while the detail fields below
            // use ToJson.
            header.TimePerPageData = JsonConvert.SerializeObject(er.TimePerPage);
            // The timestamp is computed once and shared by the header and the detail, so both rows
            // carry the same entry time. It starts from local DateTime.Now, converted to file time
            // and then to Unix seconds.
            long timeStamp = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
            header.EntryTimeStamp = timeStamp;

            using (var context = new AppDbContext())
            {
                context.ExperimentResultTable.Add(header);
                context.SaveChanges();
            }

            ResultDetail detail = new ResultDetail();
            detail.ResultId = header.Id;
            detail.UserReadingsData = er.UserReadings.ToJson();
            detail.CorrectReadingsData = er.CorrectReadings.ToJson();
            detail.GraphData = er.Graph.ToJson();
            detail.QuestionData = er.Question.ToJson();
            detail.EntryTimeStamp = timeStamp;
            using (var context = new AppDbContext())
            {
                context.ResultDetail.Add(detail);
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the Value of the first row whose Name matches, or defaultValue when no row
        /// matches. The filter checks the base exception for an SQLite error code of NotADb,
        /// Corrupt or Error. On such an error the database file is deleted and a restart is
        /// requested, and the method then returns StringTable.GetString0(). Any other exception
        /// propagates to the caller.
        /// </summary>
        public static string GetPreferenceValue(string name, string defaultValue = "")
        {
            try
            {
                using (var context = new AppDbContext())
                {
                    var data = context.Preference.Where(x => x.Name.Equals(name)).ToList();
                    return data.Count == 0 ? defaultValue : data[0].Value;
                }
            }
            catch (Exception e) when (e.GetBaseException() is SQLiteException sqlError && (sqlError.ResultCode == SQLiteErrorCode.NotADb || sqlError.ResultCode == SQLiteErrorCode.Corrupt || sqlError.ResultCode == SQLiteErrorCode.Error))
            {
                // The file at AppDbContext.dataSource is removed so that the restarted application
                // no longer opens it.
                if (System.IO.File.Exists(AppDbContext.dataSource))
                {
                    System.IO.File.Delete(AppDbContext.dataSource);
                }
                System.Windows.Forms.Application.Restart();
            }
            return StringTable.GetString0();
        }

        /// <summary>
        /// If several rows share the name, only the first is updated and the rest are left as they
        /// are. Updates to queried rows and new rows are both persisted by the single SaveChanges.
        /// </summary>
        public static void SetPreference(string name, string value)
        {
            using (var context = new AppDbContext())
            {
                var data = context.Preference.Where(x => x.Name.Equals(name)).ToList();
                if (data.Count > 0)
                {
                    data[0].Value = value;
                }
                else
                {
                    Preference p = new Preference();
                    p.Name = name;
                    p.Value = value;
                    context.Preference.Add(p);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns the first stored score for this user and apparatus, or 0 when none is stored, so
        /// a stored 0 looks the same as no attempt.
        /// </summary>
        public static int GetApparatusScore(int designated, String appId)
        {
            using (var context = new AppDbContext())
            {
                var data = context.ApparatusQuizResult.Where(x => x.UserId.Equals(designated) && x.ApparatusId.Equals(appId)).ToList();
                if (data.Count > 0)
                {
                    return data[0].Score;
                }
                return 0;
            }
        }

        /// <summary>
        /// Keeps the best score. With a stored score of 7, a new score of 5 leaves both 7 and its
        /// Date unchanged. A new score of 9 replaces the score and refreshes the Date. A pair with
        /// no stored row is inserted whatever its score.
        /// </summary>
        public static void RecordApparatusScore(int designated, String appId, int score)
        {
            using (var context = new AppDbContext())
            {
                var data = context.ApparatusQuizResult.Where(x => x.UserId.Equals(designated) && x.ApparatusId.Equals(appId)).ToList();
                if (data.Count > 0)
                {
                    int oldScore = data[0].Score;
                    if (score > oldScore)
                    {
                        data[0].Score = score;
                        data[0].Date = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                    }
                }
                else
                {
                    ApparatusQuizResult ar = new ApparatusQuizResult();
                    ar.UserId = designated;
                    ar.ApparatusId = appId;
                    ar.Score = score;
                    ar.Date = TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
                    context.ApparatusQuizResult.Add(ar);
                }
                context.SaveChanges();
            }
        }

        /// <summary>
        /// Returns every attempt by the user for the experiment, in the order the query returns
        /// them.
        /// </summary>
        public static List<ExperimentResultTable> GetExperimentResults(int UserId, String ExperimentId)
        {
            using (var context = new AppDbContext())
            {
                return context.ExperimentResultTable.Where(x => x.UserId.Equals(UserId) && x.ExperimentId.Equals(ExperimentId)).ToList();
            }
        }

        /// <summary>
        /// Returns null when no row has this Id.
        /// </summary>
        public static ExperimentResultTable GetExperimentResult(int resultId)
        {
            using (var context = new AppDbContext())
            {
                var data = context.ExperimentResultTable.Where(x => x.Id.Equals(resultId)).ToList();
                if (data.Count == 0)
                {
                    return null;
                }
                return data[0];
            }
        }

        /// <summary>
        /// Looks up the detail by ResultId, which holds the header's Id and not the detail's own
        /// key. Returns null when no detail row matches.
        /// </summary>
        public static ResultDetail GetResultDetail(int resultId)
        {
            using (var context = new AppDbContext())
            {
                var data = context.ResultDetail.Where(x => x.ResultId.Equals(resultId)).ToList();
                if (data.Count == 0)
                {
                    return null;
                }
                return data[0];
            }
        }

        /// <summary>
        /// The results are keyed by ApparatusId. If several rows share an ApparatusId, the later
        /// row in the query result overwrites the earlier one.
        /// </summary>
        public static Dictionary<String, ApparatusQuizResult> GetApparatusResultsByUser(int UserId)
        {
            using (var context = new AppDbContext())
            {
                Dictionary<String, ApparatusQuizResult> results = new Dictionary<String, ApparatusQuizResult>();

                var data = context.ApparatusQuizResult.Where(x => x.UserId.Equals(UserId)).ToList();
                foreach (var e in data)
                {
                    results[e.ApparatusId] = e;
                }

                return results;
            }
        }

        /// <summary>
        /// Returns each experiment's highest-scoring attempt. For example, attempts scoring 60 and
        /// 85 for the same ExperimentId give the 85 row. List.Sort is not stable, so among attempts
        /// with equal scores the one kept is not fixed.
        /// </summary>
        public static Dictionary<string, ExperimentResultTable> GetExperimentResultsByUser(int designated)
        {
            using (var context = new AppDbContext())
            {
                Dictionary<string, ExperimentResultTable> results = new Dictionary<string, ExperimentResultTable>();
                var allData = context.ExperimentResultTable.Where(x => x.UserId.Equals(designated)).ToList();
                // Comparing b with a, rather than a with b, sorts from highest to lowest, so the
                // first row seen for each experiment is its best.
                allData.Sort((a, b) => b.AggregateScore.CompareTo(a.AggregateScore));
                foreach (ExperimentResultTable et in allData)
                {
                    if (!results.ContainsKey(et.ExperimentId))
                    {
                        results[et.ExperimentId] = et;
                    }
                }
                return results;
            }
        }

        public static List<string> GetGroupTaskCodes()
        {
            using (var context = new AppDbContext())
            {
                // Returns the code of every group task row, duplicates included, with no filtering
                // by user.
                return context.GroupTaskResultTable.Select(c => c.Code).ToList();
            }
        }

        /// <summary>
        /// Maps GroupId to group Name for each group where the user has a participant row that is
        /// not blocked, is approved and allows sharing. The whole group table is loaded and then
        /// filtered in memory.
        /// </summary>
        public static Dictionary<string, string> GetGroupNamesByUsername(string Username)
        {
            using (var context = new AppDbContext())
            {
                Dictionary<string, string> result = new Dictionary<string, string>();
                List<StudyGroupTable> sg = context.StudyGroupTable.ToList();
                List<ParticipantTable> allParticipant = context.ParticipantTable.Where(e => e.Username.Equals(Username)
                    && e.Blocked == 0 && e.Approved == 1 && e.CanShare == 1).ToList();
                // Contains on a List scans it for every group, so the loop costs the number of
                // groups times the number of memberships.
                List<string> userParticipatedGroups = allParticipant.Select(e => e.GroupId).ToList();
                foreach (StudyGroupTable group in sg)
                {
                    if (userParticipatedGroups.Contains(group.GroupId))
                    {
                        result[group.GroupId] = group.Name;
                    }
                }
                return result;
            }
        }

        /// <summary>
        /// Runs the blocking query on the thread pool through Task.Run, so the awaiting caller is
        /// not held up. Results come back with the highest AggregateScore first, and the context is
        /// disposed inside the task after ToList.
        /// </summary>
        public async static Task<List<GroupTaskResultTable>> LoadGroupTaskResultsAsync(string TaskCode)
        {
            return await Task.Run(() =>
            {
                using (var context = new AppDbContext())
                {
                    return context.GroupTaskResultTable.Where(c => c.TaskCode.Equals(TaskCode)).OrderByDescending(c => c.AggregateScore).ToList();
                }
            });
        }
    }
}
