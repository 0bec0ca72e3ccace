using GALREVAN.BaseService.Entities;

namespace GALREVAN.BaseCategory.Business
{
    /// <summary>
    /// Dịch vụ danh mục
    /// </summary>
    public interface IBaseCategoryService
    {
        /// <summary>
        /// Danh mục chưa xóa của ứng dụng theo loại
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="type"></param>
        /// <returns></returns>
        Task<IEnumerable<BaseCategoryEntity>> ListAllAsync(Guid applicationId, string type);
    }
}
