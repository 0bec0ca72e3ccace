namespace GALREVAN.BaseService.Business.ViewModels
{
    /// <summary>
    /// Điều kiện lọc phản ánh
    /// </summary>
    public class FeedbackQueryModel
    {
        public DateTime? FromDate { get; set; }

        public DateTime? ToDate { get; set; }
    }
}
