/*
 * Reads a JSON reply and, when it reports success, loads five lists from it (groups, participants,
 * user details, tasks and results) into the matching tables of one AppDbContext. Unmatched items
 * are added and matched rows are updated, then everything is saved at once and the reply's data
 * token is kept. The constructor starts the request through AlvoToApi.SubmitDeviceInfo, handing
 * this object over as the IPage and keeping the page it was given. HandleResponse and HandleError
 * pass the raw json or error on to that page, if there is one; a failed reply is passed on too.
 */
using System;
using System.Collections.Generic;
using System.Data.Entity;
using System.Linq;
using Acoustics.Charting;
using App.Text;
using Newtonsoft.Json.Linq;
using TELNOTIA;

namespace App.Controls
{
    /// <summary>
    /// Fetches the user's study groups from the lab service (groups, members, member details, tasks and the results
    /// not yet held here) and merges them into the local tables; the reply then goes on to the page, if any.
    /// </summary>
    class SyncRequestHandler : IPage
    {
        // the service's data token of the last fetch, sent back with the next one
        public static string lastResponse = StringTable.GetString0();

        private IPage page;

        /// <summary>
        /// page may be null, in which case HandleResponse and HandleError forward nothing.
        /// </summary>
        public SyncRequestHandler(TELNOTIA.User user, IPage page, object state, string groupCode)
        {
            this.page = page;
            AlvoToApi.SubmitDeviceInfo(user, groupCode, this, state);
        }

        public void HandleResponse(string json, object state)
        {
            JsonResponse response = new JsonResponse(json);
            // On a failed reply nothing is written and lastResponse keeps its old value, but the
            // page is still told below.
            if (response.Success)
            {
                using (AppDbContext context = new AppDbContext())
                {
                    // Each list item becomes a new entity; Same picks the stored row that matches
                    // it, and Update copies the new values onto that row. Every key read here must
                    // be present in each item, or the dictionary lookup throws before anything is
                    // saved.
                    Merge(context.StudyGroupTable, ReadItems(response, JsonResponse.GroupsKey).Select(item => new StudyGroupTable
                    {
                        GroupId = item[JsonResponse.GroupIdKey].ToString(),
                        Admin = item[JsonResponse.AdminKey].ToString(),
                        Name = item[JsonResponse.GroupNameKey].ToString(),
                        Mode = item[JsonResponse.ModeKey].ToString(),
                        EntryTimeStamp = Convert.ToInt64(item[JsonResponse.EntryDateKey]),
                    }), (row, item) => row.Same(item), (row, item) => row.Update(item));

                    Merge(context.ParticipantTable, ReadItems(response, JsonResponse.ParticipantsKey).Select(item => new ParticipantTable
                    {
                        GroupId = item[JsonResponse.GroupIdKey].ToString(),
                        Username = item[JsonResponse.UsernameKey].ToString(),
                        Exit = Convert.ToInt32(item[JsonResponse.ExitKey]),
                        CanShare = Convert.ToInt32(item[JsonResponse.CanShareKey]),
                        Approved = Convert.ToInt32(item[JsonResponse.ApprovedKey]),
                        Blocked = Convert.ToInt32(item[JsonResponse.BlockedKey]),
                        EntryTimeStamp = Convert.ToInt64(item[JsonResponse.EntryDateKey]),
                    }), (row, item) => row.Same(item), (row, item) => row.Update(item));

                    Merge(context.ParticipantDetailTable, ReadItems(response, JsonResponse.UsersKey).Select(item => new ParticipantDetailTable
                    {
                        Username = item[JsonResponse.UsernameKey].ToString(),
                        FirstName = item[JsonResponse.FirstNameKey].ToString(),
                        LastName = item[JsonResponse.LastNameKey].ToString(),
                        Country = item[JsonResponse.CountryKey].ToString(),
                        EntryTimeStamp = Convert.ToInt64(item[JsonResponse.EntryDateKey]),
                    }), (row, item) => row.Same(item), (row, item) => row.Update(item));

                    Merge(context.GroupTaskTable, ReadItems(response, JsonResponse.TasksKey).Select(item => new GroupTaskTable
                    {
                        GroupId = item[JsonResponse.GroupIdKey].ToString(),
                        Code = item[JsonResponse.CodeKey].ToString(),
                        Title = item[JsonResponse.TitleKey].ToString(),
                        SharedBy = item[JsonResponse.SharedByKey].ToString(),
                        Data = item[JsonResponse.DataKey].ToString(),
                        Deadline = Convert.ToInt64(item[JsonResponse.DeadlineKey]),
                        EntryTimeStamp = Convert.ToInt64(item[JsonResponse.EntryDateKey]),
                    }), (row, item) => row.Same(item), (row, item) => row.Update(item));

                    // AggregateScore goes through Convert.ToSingle, so a whole number or a decimal
                    // in the reply both end up as a float.
                    Merge(context.GroupTaskResultTable, ReadItems(response, JsonResponse.ResultsKey).Select(item => new GroupTaskResultTable
                    {
                        Code = item[JsonResponse.CodeKey].ToString(),
                        TaskCode = item[JsonResponse.TaskCodeKey].ToString(),
                        Username = item[JsonResponse.UsernameKey].ToString(),
                        AggregateScore = Convert.ToSingle(item[JsonResponse.AggregateScoreKey]),
                        Data = item[JsonResponse.DataKey].ToString(),
                        EntryTimeStamp = Convert.ToInt64(item[JsonResponse.EntryDateKey]),
                    }), (row, item) => row.Same(item), (row, item) => row.Update(item));

                    // One SaveChanges covers all five tables: if any conversion above throws, the
                    // context is disposed unsaved and no table changes.
                    context.SaveChanges();
                }
                // The token is taken only after the save has gone through, so a reply that failed
                // to merge leaves the previous token in place.
                lastResponse = Convert.ToString(response.GetValue(JsonResponse.DataTokenKey));
            }

            if (this.page != null)
                this.page.HandleResponse(json, state);
        }

        public void HandleError(string error, object state)
        {
            if (this.page != null)
                this.page.HandleError(error, state);
        }

        private static List<Dictionary<string, object>> ReadItems(JsonResponse response, string key)
        {
            // The value under key must be a JSON array, or the cast fails; each element becomes a
            // string-to-object dictionary whose values the Convert calls above turn into column
            // types.
            return ((JArray)response.GetValue(key)).ToObject<List<Dictionary<string, object>>>();
        }

        // adds the rows the table lacks and updates the ones it has
        private static void Merge<T>(DbSet<T> table, IEnumerable<T> items, Func<T, T, bool> same, Action<T, T> update) where T : class
        {
            // The table is loaded into memory once, before the loop, and matches are searched only
            // in that list, so items added during this call are not found by later items.
            List<T> rows = table.ToList();
            foreach (T item in items)
            {
                // Find returns the first row for which same holds, or null, which sends the item
                // to Add.
                T row = rows.Find(x => same(x, item));
                if (row == null)
                    table.Add(item);
                else
                    update(row, item);
            }
        }
    }
}
