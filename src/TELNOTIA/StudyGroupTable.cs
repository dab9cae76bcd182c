using App.Text;
using System;

namespace TELNOTIA
{
    internal class StudyGroupTable {
  private const string PRIVATE_MODE = "private";
  private const string PUBLIC_MODE = "public";

  public int Id{
    get;
      set;
  }
  public string Admin {
    get;
    set;
  }
  public string GroupId {
    get;
    set;
  }
  public string Name {
    get;
    set;
  }
  public string Mode {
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
  public void Update(StudyGroupTable newCopy) {
    Name = newCopy.Name;
    Mode = newCopy.Mode;
  }

  /**
   * Checks if they are exactly the same object
   * */
  public bool Same(StudyGroupTable newCopy) {
    // Identity is GroupId. Update changes only Name and Mode.
    return GroupId.Equals(newCopy.GroupId);
  }

  /**
   * Checks if it is admin
   * */
  public bool IsAdmin(string username) {
    // Exact, case-sensitive username comparison. A null Admin throws.
    return Admin.Equals(username);
  }

  /**
   * Checks if it is private mode
   * */
  public bool IsPrivateMode() {
    // Mode must match the StringTable value exactly, case included. A null Mode throws.
    return Mode.Equals(StringTable.PrivateMode());
  }

  /**
   * Checks if it is public mode
   * */
  public bool IsPublicMode() {
    return Mode.Equals(StringTable.PublicMode());
  }
}
}
