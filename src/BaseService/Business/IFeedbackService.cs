using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseService.Business
{
    /// <summary>
    /// Dịch vụ phản ánh, kiến nghị
    /// </summary>
    public interface IFeedbackService
    {
        /// <summary>
        /// Danh sách phản ánh của ứng dụng, lọc theo ngày tạo
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        IEnumerable<FeedbackEntity> ListAllAsync(Guid applicationId, FeedbackQueryModel queryModel);

        /// <summary>
        /// Thêm mới hoặc cập nhật phản ánh
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="feedbacks"></param>
        /// <param name="actorId"></param>
        /// <returns></returns>
        Task<IEnumerable<FeedbackEntity>> SaveAsync(Guid applicationId, IEnumerable<FeedbackEntity> feedbacks, Guid actorId);
    }
}
