/*
 * Holds every User row in memory, indexed by email, behind a lazily created shared instance.
 * Lookups read only the dictionary. AddUser, UpdateUser and RemoveUser each open a short-lived
 * context, save, then update or rebuild the dictionary from the database. Initialize always
 * reloads, while GetInstance loads only the first time.
 */
using System;
using System.Collections.Generic;

namespace Acoustics.Charting
{
    class UserCache
    {
        private static UserCache instance;
        private Dictionary<string, TELNOTIA.User> usersByEmail;
        public UserCache()
        {
            usersByEmail = new Dictionary<string, TELNOTIA.User>();
            AppDbContext db = new AppDbContext();
            foreach (TELNOTIA.User u in db.User)
            {
                // Users that share an email collapse to the last one enumerated, and a null email
                // makes the dictionary throw.
                usersByEmail[u.Email] = u;
            }
            db.Dispose();
        }
        public bool ContainsEmail(string email)
        {
            return usersByEmail.ContainsKey(email);
        }
        public bool ContainsId(int id)
        {
            return GetById(id) != null;
        }
        public TELNOTIA.User GetByEmail(string email)
        {
            if (!usersByEmail.ContainsKey(email)) return null;
            return usersByEmail[email];
        }
        /// <summary>
        /// This is a linear scan over all cached users, because the dictionary is keyed by email;
        /// ContainsId relies on it as well.
        /// </summary>
        public TELNOTIA.User GetById(int id)
        {
            foreach (TELNOTIA.User u in usersByEmail.Values)
            {
                if (u.Id == id) return u;
            }
            return null;
        }
        public TELNOTIA.User AddUser(string firstName, string lastName, string email, string country)
        {
            TELNOTIA.User u = new TELNOTIA.User();
            u.FirstName = firstName;
            u.LastName = lastName;
            u.Email = email;
            u.Country = country;       
            u.Verified = 0;
            u.Thumbnail = App.Text.StringTable.GetString0();
            u.Username = App.Text.StringTable.GetString0();
            u.Hash = App.Text.StringTable.GetString0();
            u.EntryTimeStamp = Controls.TextUtils.FileTimeToUnixSeconds(DateTime.Now.ToFileTime());
            AppDbContext db = new AppDbContext();
            db.User.Add(u);
            // SaveChanges runs before caching, so the database-generated Id is already on u when
            // it is stored and returned.
            db.SaveChanges();
            usersByEmail[u.Email] = u;
            db.Dispose();
            return u;
        }
        public void UpdateUser(TELNOTIA.User user)
        {
            user.Edited = 1;
            AppDbContext db = new AppDbContext();
            // Calling Add and then setting the state to Modified attaches the detached user, so
            // SaveChanges issues an UPDATE of all its columns instead of an INSERT.
            db.User.Add(user);
            db.Entry(user).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
            // The rebuilt cache holds freshly loaded objects, so User references that callers
            // obtained before this call are no longer the cached ones.
            usersByEmail = new Dictionary<string, TELNOTIA.User>();
            foreach (TELNOTIA.User u in db.User)
            {
                usersByEmail[u.Email] = u;
            }
            db.Dispose();
        }
        public void RemoveUser(TELNOTIA.User user)
        {
            AppDbContext db = new AppDbContext();
            // Follows the same attach, update and reload steps as UpdateUser, saving the user's
            // current field values without setting Edited.
            db.User.Add(user);
            db.Entry(user).State = System.Data.Entity.EntityState.Modified;
            db.SaveChanges();
            usersByEmail = new Dictionary<string, TELNOTIA.User>();
            foreach (TELNOTIA.User u in db.User)
            {
                usersByEmail[u.Email] = u;
            }
            db.Dispose();
        }
        public static void Initialize()
        {
            instance = new UserCache();
        }
        public static UserCache GetInstance()
        {
            if (instance == null) Initialize();
            return instance;
        }
    }
}
