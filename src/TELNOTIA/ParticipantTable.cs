using System;
using System.Data.SqlClient;

namespace TELNOTIA
{
    internal class ParticipantTable {
  public int Id{
    get;
      set;
  }
  public string GroupId {
    get;
    set;
  }
  public string Username {
    get;
    set;
  }
  /// <summary>
  /// Flag fields hold 1 for true. Any other value reads as false.
  /// </summary>
  public int Exit {
    get;
    set;
  }
  public int CanShare {
    get;
    set;
  }
  public int Approved {
    get;
    set;
  }
  public int Blocked {
    get;
    set;
  }
  public long EntryTimeStamp {
    get;
    set;
  }

  /**
   * Checks if the participants has exited or not
   * */
  public bool Exited() {
    return Exit == 1;
  }

  /**
   * Checks if the participants has the access to share task
   * */
  public bool CanShareTask() {
    return CanShare == 1;
  }

  /**
   * Checks if the participants verify or not
   * */
  public bool IsApproved() {
    return Approved == 1;
  }

  /**
   * Checks if the participants has been blocked
   * */
  public bool IsBlocked() {
    return Blocked == 1;
  }
  public void Update(ParticipantTable newCopy) {
    CanShare = newCopy.CanShare;
    Exit = newCopy.Exit;
    Blocked = newCopy.Blocked;
    Approved = newCopy.Approved;
  }

  /**
   * Checks if they are exactly the same object
   * */
  public bool Same(ParticipantTable newCopy) {
    // Identity is group id plus username. Update copies only the four flags.
    return GroupId.Equals(newCopy.GroupId) && Username.Equals(newCopy.Username);
  }

  /**
   * Checks if the participants is in a group
   * */
  public bool IsInGroup() {
    // A member only when approved, not blocked and not exited.
    return !IsBlocked() && IsApproved() && !Exited();
  }
}
}
