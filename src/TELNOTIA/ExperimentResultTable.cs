/*
 * Row type for one experiment result, holding user and experiment ids, weights, per-part scores,
 * timing data and a timestamp. GraphScore averages the graph sub-scores.
 */
namespace TELNOTIA
{
internal class ExperimentResultTable {
  public int Id{
    get;
      set;
  }
  public int UserId {
    get;
    set;
  }
  public string ExperimentId {
    get;
    set;
  }
  public string Category {
    get;
    set;
  }
  public float AggregateScore {
    get;
    set;
  }
  public int TotalTime {
    get;
    set;
  }
  public int ElapsedTime {
    get;
    set;
  }
  public float ReadingsWeight {
    get;
    set;
  }
  public float GraphWeight {
    get;
    set;
  }
  public float QuestionWeight {
    get;
    set;
  }
  public int IsTimed {
    get;
    set;
  }
  public float ReadingsScore {
    get;
    set;
  }
  public float GraphPointScore {
    get;
    set;
  }
  public float GraphLineScore {
    get;
    set;
  }
  public float GraphSlopeScore {
    get;
    set;
  }
  public float GraphInterceptScore {
    get;
    set;
  }
  public float GraphTurningPointScore {
    get;
    set;
  }
  public float GraphAxisScore {
    get;
    set;
  }
  public float QuestionScore {
    get;
    set;
  }
  public string TimePerPageData {
    get;
    set;
  }
  public long EntryTimeStamp {
    get;
    set;
  }

  /**
   * Returns the total score of the graph
   * */
  public float GraphScore() {
    float total = GraphPointScore + GraphLineScore + GraphAxisScore;
    int count = 3;

    if (GraphSlopeScore >= 0)
    {
      total += GraphSlopeScore;
      count++;
    }

    if (GraphInterceptScore >= 0)
    {
      total += GraphInterceptScore;
      count++;
    }

    if (GraphTurningPointScore >= 0)
    {
      total += GraphTurningPointScore;
      count++;
    }

    return total / count;
  }
}
}
