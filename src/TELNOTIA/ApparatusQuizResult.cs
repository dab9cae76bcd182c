/*
 * Entity for one stored apparatus quiz score, which ScoreCache loads into its per-user score map.
 */
namespace TELNOTIA
{
    class ApparatusQuizResult
    {
        public int Id { get; set; }
        public int UserId { get; set; }
        public string ApparatusId { get; set; }
        public int Score { get; set; }
        public long Date { get; set; }
    }
}
