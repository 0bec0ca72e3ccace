using GALREVAN.BaseFeedback.ExtendBusiness.Statistical.Models;
using GALREVAN.BaseService.Business.ViewModels;
using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;


namespace GALREVAN.BaseFeedback.ExtendBusiness
{
    /// <summary>
    /// Dịch vụ thống kê phản ánh , kiến nghị
    /// </summary>
    public interface IFeedbackStatisticsService
    {
        /// <summary>
        /// Thống kê theo cơ quan
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        IEnumerable<FeedbackStatisticalByObject> GetAllStatisticalByObject(Guid applicationId, FeedbackQueryModel queryModel);

        /// <summary>
        /// Thống ke theo lĩnh vực
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        IEnumerable<FeedbackStatisticalByCategory> GetAllStatisticalByCategory(Guid applicationId, FeedbackQueryModel queryModel);

        /// <summary>
        /// Thống kê theo trạng thái
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        IEnumerable<FeedbackStatisticalByStatus> GetAllStatisticalByStatus(Guid applicationId, FeedbackQueryModel queryModel);

        /// <summary>
        /// Export thống kê theo cơ quan
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<MemoryStream> ExportExcelStatisticalByObject(Guid applicationId, string userFullName, FeedbackQueryModel queryModel);

        /// <summary>
        /// Export thống ke theo lĩnh vực
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<MemoryStream> ExportExelsStatisticalByCategory(Guid applicationId, string userFullName, FeedbackQueryModel queryModel);

        /// <summary>
        /// Export thống kê theo trạng thái
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="querymodel"></param>
        /// <returns></returns>
        MemoryStream ExportExcelsStatisticalByStatus(Guid applicationId, string userFullName, FeedbackQueryModel querymodel);

        /// <summary>
        /// Tạo báo cáo theo mẫu dữ liệu 
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        Task<MemoryStream> ExportExcelsReport(Guid applicationId, string userFullName, FeedbackQueryModel queryModel,string typeReport);
    }
}
