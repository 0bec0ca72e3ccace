using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.Framework.Entities.Enums;

namespace GALREVAN.BaseFeedback.ExtendBusiness.Statistical.Models
{
    /// <summary>
    /// Thống kê theo trạng thái phản ánh, KN
    /// </summary>
    public class BaseFeedbackStatistical
    {
        /// <summary>
        /// Tổng
        /// </summary>
        public int TotalRecords { get; set; }

        /// <summary>
        /// Trạng thái soạn thảo
        /// </summary>
        public int TotalDrafts { get; set; }

        /// <summary>
        /// Trạng thái đã gửi, đang chờ phê duyệt
        /// </summary>
        public int TotalEditorial { get; set; }

        /// <summary>
        /// Trạng thái kiểm duyệt thành công
        /// </summary>
        public int TotalApproved { get; set; }

        /// <summary>
        /// Trạng thái xoá
        /// </summary>
        public int TotalDeleted { get; set; }

        /// <summary>
        /// Trạng thái kiểm duyệt không thành công
        /// </summary>
        public int TotalDenied { get; set; }
    }

    /// <summary>
    /// Thống kê theo lĩnh vực
    /// </summary>
    public class FeedbackStatisticalByCategory : BaseFeedbackStatistical
    {
        /// <summary>
        /// Lĩnh vực
        /// </summary>
        public string Category { get; set; }
    }

    /// <summary>
    /// Thống kê theo cơ quan
    /// </summary>
    public class FeedbackStatisticalByObject : BaseFeedbackStatistical
    {
        /// <summary>
        /// Cơ quan
        /// </summary>
        public string ObjectId { get; set; }
    }

    /// <summary>
    /// Thống kê theo trạng thái
    /// </summary>
    public class FeedbackStatisticalByStatus
    {
        /// <summary>
        /// Trạng thái phản ánh , kiến nghị
        /// </summary>
        public StatusEnum StatusObj { get; set; }

        /// <summary>
        /// Số lượng 
        /// </summary>
        public int TotalRecords { get; set; }
    }
}
