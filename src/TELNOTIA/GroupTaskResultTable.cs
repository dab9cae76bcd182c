using System;
using App.Text;
using Controls;

namespace TELNOTIA
{
    internal class GroupTaskResultTable {
  public int Id{
    get;
      set;
  }
  public string Code {
    get;
    set;
  }
  public string TaskCode {
    get;
    set;
  }
  public string Username {
    get;
    set;
  }
  public float AggregateScore {
    get;
    set;
  }
  public string Data {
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
  public void Update(GroupTaskResultTable newCopy)
  {
    // TaskCode and Username identify the row and are left unchanged.
    Code = newCopy.Code;
    AggregateScore = newCopy.AggregateScore;
    Data = newCopy.Data;
    EntryTimeStamp = newCopy.EntryTimeStamp;
  }

  /**
   * Checks if they are exactly the same object
   * */
  public bool Same(GroupTaskResultTable newCopy)
  {
    // Identity is task code plus username. Code is not compared, and Update overwrites it.
    return (TaskCode.Equals(newCopy.TaskCode) && Username.Equals(newCopy.Username));
  }

  /**
   * Returns the date and time in a formatted format
   * */
  public string FormattedDate()
  {
    // EntryTimeStamp is in Unix seconds. It is turned into a file time and then a local DateTime.
    DateTime time = DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(EntryTimeStamp, true));
    return time.ToString(StringTable.GetDateTimeFormat());
  }
}
}
