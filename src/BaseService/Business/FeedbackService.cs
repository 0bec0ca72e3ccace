using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Services.Cache;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseService.Business
{
    /// <summary>
    /// Stores and reads feedback records. Records are read without change tracking, so changes
    /// made to them are stored only through SaveAsync.
    /// </summary>
    public class FeedbackService : IFeedbackService
    {
        private readonly BaseServiceDbContext _dataContext;

        public FeedbackService(BaseServiceDbContext dataContext, ICacheService cacheService)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// Phản ánh của ứng dụng theo Id, hoặc null
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="id"></param>
        /// <returns></returns>
        public Task<FeedbackEntity> FindAsync(Guid applicationId, Guid id)
        {
            return _dataContext.Feedbacks.AsNoTracking().FirstOrDefaultAsync(x => x.ApplicationId == applicationId && x.Id == id);
        }

        /// <summary>
        /// Inserts reports whose Id is not stored yet and updates the others. The given objects are
        /// changed in place and returned.
        /// </summary>
        public virtual async Task<IEnumerable<FeedbackEntity>> SaveAsync(Guid applicationId, IEnumerable<FeedbackEntity> feedbacks, Guid actorId)
        {
            foreach (var feedback in feedbacks)
            {
                feedback.ApplicationId = applicationId;
                // A new report may come with an empty Id. Add then has EF Core generate a key and
                // write it back into the object, which the tests check.
                if (await _dataContext.Feedbacks.AnyAsync(x => x.Id == feedback.Id))
                {
                    // Update marks every property modified, so the row, JSON columns included, is
                    // replaced by this object's values.
                    _dataContext.Feedbacks.Update(feedback);
                }
                else
                {
                    // Only inserts get a creation date, in local time, and only when none was
                    // given.
                    feedback.CreatedOnDate ??= DateTime.Now;
                    _dataContext.Feedbacks.Add(feedback);
                }
            }
            await _dataContext.SaveChangesAsync();
            // Clearing the tracker lets a later call save a different object with the same Id on
            // this context without a tracking conflict.
            _dataContext.ChangeTracker.Clear();
            return feedbacks;
        }

        /// <summary>
        /// Returns a query that runs each time it is enumerated, and only while the context is
        /// alive.
        /// </summary>
        public IEnumerable<FeedbackEntity> ListAllAsync(Guid applicationId, FeedbackQueryModel queryModel)
        {
            var query = _dataContext.Feedbacks.AsNoTracking().Where(x => x.ApplicationId == applicationId);
            if (queryModel.FromDate != null)
            {
                // Both bounds are inclusive. Once either bound is set, reports without a creation
                // date drop out.
                query = query.Where(x => x.CreatedOnDate >= queryModel.FromDate);
            }
            if (queryModel.ToDate != null)
            {
                // A ToDate at midnight leaves out reports made later that day.
                query = query.Where(x => x.CreatedOnDate <= queryModel.ToDate);
            }
            return query.OrderBy(x => x.CreatedOnDate);
        }
    }
}
