using App.Text;
using System;

namespace TELNOTIA
{
    internal class ParticipantDetailTable {
  public int Id{
    get;
      set;
  }
  public string Username {
    get;
    set;
  }
  public string FirstName {
    get;
    set;
  }
  public string LastName {
    get;
    set;
  }
  public string Country {
    get;
    set;
  }
  public long EntryTimeStamp {
    get;
    set;
  }

  /**
   * Updates values base on new data copy
   * */
  public void Update(ParticipantDetailTable newCopy) {
    FirstName = newCopy.FirstName;
    LastName = newCopy.LastName;
    Country = newCopy.Country;
  }

  /**
   * Checks if they are exactly the same object
   * */
  public bool Same(ParticipantDetailTable newCopy) {
    // Identity is the username alone. Update copies names and country but not Username or
    // EntryTimeStamp.
    return Username.Equals(newCopy.Username);
  }

  /**
   * Returns the full name
   * */
  public string FullName() {
    // First and last name are joined with a separator from StringTable.
    return FirstName + StringTable.GetString45() + LastName;
  }
}
}
