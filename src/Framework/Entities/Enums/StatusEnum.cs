namespace GALREVAN.Framework.Entities.Enums
{
    /// <summary>
    /// Trạng thái phản ánh, kiến nghị
    /// </summary>
    public enum StatusEnum
    {
        /// <summary>
        /// Chờ xử lý: a new report with no status counts as waiting
        /// </summary>
        NotProcessedYet = 0,
        InProcessing = 1,
        QuotedSolvedFeedback = 2,
        Editorial = 3,
        Processed = 4,
        Refuse = 5,
        Removed = 6,
        Deleted = 7,
        /// <summary>
        /// The status the auto-routing sets: the same value as InProcessing
        /// </summary>
        INPROCESS = InProcessing
    }
}
