using Newtonsoft.Json;
using App.Text;
using Controls;
using System;
using System.Collections.Generic;
using System.Linq;

namespace TELNOTIA
{
    internal class GroupTaskTable {
  public int Id{
    get;
      set;
  }
  public string GroupId {
    get;
    set;
  }
  public string Code {
    get;
    set;
  }
  public string Title {
    get;
    set;
  }
  public string SharedBy {
    get;
    set;
  }
  public string Data {
    get;
    set;
  }
  public long Deadline {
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
  public void Update(GroupTaskTable newCopy) {
    // GroupId, Code, SharedBy and EntryTimeStamp are left unchanged.
    Deadline = newCopy.Deadline;
    Title = newCopy.Title;
    Data = newCopy.Data;
  }

  /**
   * Checks if they are exactly the same object
   * */
  public bool Same(GroupTaskTable newCopy) {
    return GroupId.Equals(newCopy.GroupId) && Code.Equals(newCopy.Code);
  }

  /**
   * Returns the date and time in a formatted format
   * */
  public string FormattedDate() {
    DateTime time = DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(EntryTimeStamp, true));
    return time.ToString(StringTable.GetDateTimeFormat());
  }

  /**
   * Returns the deadline in a formatted format
   * */
  public string FormattedDeadline() {
    DateTime time = DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(Deadline, true));
    return time.ToString(StringTable.GetDateTimeFormat());
  }

  /**
   * Returns the value from the Json formatted Data
   * */
  public string GetValueFromData(string key)
  {
    // Data is parsed again on every call. A missing key throws KeyNotFoundException, and a null
    // value throws on ToString.
    var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(Data);
    return dict[key].ToString();
  }

  /**
   * The start of the day of the actual deadline, in seconds
   * */
  public long DeadlineDateOnly()
  {
    // Floors to a multiple of 86400 seconds, which is midnight UTC in Unix time. For example,
    // 90000 becomes 86400.
    long valueObj = 24 * 60 * 60;
    return (Deadline/valueObj) * valueObj;
  }

  public DateTime DeadlineDateTime()
  {
    // Same Unix-seconds conversion as FormattedDeadline, as a local DateTime.
    return DateTime.FromFileTime(TextUtils.UnixSecondsToFileTime(Deadline, true));
  }

  /**
   * Returns the bool value from the Json formatted Data
   * */
  public bool GetBoolValue(string key, bool defValue = true)
  {
    var dict = JsonConvert.DeserializeObject<Dictionary<string, object>>(Data);
    if (dict.ContainsKey(key)) {
      // Accepts JSON booleans and text such as "true". Other text throws FormatException.
      return Convert.ToBoolean(dict[key]);
    }

    return defValue;
  }
}
}
