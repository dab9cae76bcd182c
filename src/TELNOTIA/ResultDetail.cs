/*
 * Plain record that ties strings of user readings, correct readings, graph data and question data
 * to a result through ResultId.
 */
namespace TELNOTIA
{
internal class ResultDetail {
  public int Id{
    get;
      set;
  }
  public int ResultId {
    get;
    set;
  }
  public string UserReadingsData {
    get;
    set;
  }
  public string CorrectReadingsData {
    get;
    set;
  }
  public string GraphData {
    get;
    set;
  }
  public string QuestionData {
    get;
    set;
  }
  public long EntryTimeStamp {
    get;
    set;
  }
}
}
