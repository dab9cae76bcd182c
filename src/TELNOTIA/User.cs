/*
 * Account record holding a user's name, contact, credential and flag fields. The int flags
 * Verified and Edited read as true only when they equal 1.
 */
namespace TELNOTIA
{
    using App.Text;

    class User
    {
        public int Id { get; set; }
        public string FirstName { get; set; }
        public string LastName { get; set; }
        public string Email { get; set; }
        public string Country { get; set; }
        public string Username { get; set; }
        public string Hash { get; set; }
        public string Thumbnail { get; set; }
        public int Verified { get; set; }
        public int Edited { get; set; }
        public long EntryTimeStamp { get; set; }

        /**
         * Checks if has verified
         * */
        public bool IsVerified()
        {
            return Verified == 1;
        }

        /**
         * Checks if has edited source
         * */
        public bool IsEdited()
        {
            return Edited == 1;
        }

        /**
         * Returns name initials
         * */
        public string GetDisplayName()
        {
            // This joins the first character of each name with a StringTable separator. An empty
            // name makes Substring throw ArgumentOutOfRangeException, and a null name throws
            // NullReferenceException.
            return FirstName.Substring(0, 1) + StringTable.GetString45() + LastName.Substring(0, 1);
        }

        /**
         * Returns full name
         * */
        public string FullName()
        {
            // The name parts are joined with the same StringTable separator used by
            // GetDisplayName.
            return FirstName + StringTable.GetString45() + LastName;
        }
    }
}
