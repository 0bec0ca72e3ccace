using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseCategory.Business
{
    /// <summary>
    /// Reads categories, such as units and subject fields, without change tracking
    /// </summary>
    public class BaseCategoryService : IBaseCategoryService
    {
        private readonly BaseServiceDbContext _dataContext;

        public BaseCategoryService(BaseServiceDbContext dataContext)
        {
            _dataContext = dataContext;
        }

        public async Task<IEnumerable<BaseCategoryEntity>> ListAllAsync(Guid applicationId, string type)
        {
            // Deleted categories are left out. An unknown application or type gives an empty list.
            // The results are untracked, so changing them stores nothing.
            return await _dataContext.Categories.AsNoTracking().Where(x => x.ApplicationId == applicationId && x.Type == type && !x.IsDeleted).ToListAsync();
        }
    }
}
