/*
 * Before saving, each feedback not yet found by id is routed automatically to an organization-type
 * category whose slash-separated "LinkLocationId" metadata matches the feedback's own. The routing
 * reads that application's non-deleted "organization-type" categories and picks one by exact match
 * or by a shorter parent-level match. It then fills the unit and status and writes a single
 * automatic process entry. Entities are changed in place, and the same sequence is then handed to
 * the base save.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Services.Cache;

namespace GALREVAN.BaseFeedback.ExtendBusiness.ElraRia
{
    /// <summary>
    /// Class xử lý nghiên vụ cho phản ánh kiến nghị
    /// </summary>
    public class FeedbackElraRiaService : FeedbackService, IFeedbackService
    {
        /// <summary>
        /// Kept here for the category query in the routing step.
        /// </summary>
        private readonly BaseServiceDbContext _dataContext;

        public FeedbackElraRiaService(BaseServiceDbContext dataContext, ICacheService cacheService)
            : base(dataContext, cacheService)
        {
            _dataContext = dataContext;
        }

        /// <summary>
        /// Existence is checked one item at a time with an awaited FindAsync, so routing must
        /// finish before the base save runs.
        /// </summary>
        public override async Task<IEnumerable<FeedbackEntity>> SaveAsync(Guid applicationId, IEnumerable<FeedbackEntity> feedbacks, Guid actorId)
        {
            foreach (var feedback in feedbacks)
            {
                //Insert mới
                if (await FindAsync(applicationId, feedback.Id) == null)
                {
                    // Only items with no stored record are routed; existing ones pass through
                    // unchanged.
                    AutoHandleTransferProcessFeedback(applicationId, feedback);
                }
            }
            // The same sequence is passed on, so changes made in place during routing reach the
            // base save.
            return await base.SaveAsync(applicationId, feedbacks, actorId);
        }

        private void AutoHandleTransferProcessFeedback(Guid applicationId, FeedbackEntity feedback)
        {
            if (feedback.MetadataContentObjs != null && feedback.MetadataContentObjs.Any())
            {
                //check cấu hình chuyển xử lý phản ánh tự động
                var linkLocationId = feedback.MetadataContentObjs?.FirstOrDefault(x => x.FieldName == "LinkLocationId")?.FieldValues;
                // A value with no '/' splits into one segment, for example "a", and such feedback
                // is left unrouted.
                if (!string.IsNullOrEmpty(linkLocationId))
                {
                    var arrLinkLocationId = linkLocationId.Split('/');
                    if (arrLinkLocationId.Length == 1)
                        return;

                    // Loaded once per new feedback; the matching below runs in memory on this
                    // list.
                    var listOrgType = _dataContext.Categories.Where(x => x.ApplicationId == applicationId && x.Type == "organization-type" && !x.IsDeleted).ToList();

                    // A default entity with an empty Id marks "nothing matched yet".
                    var selectedItem = new BaseCategoryEntity();
                    // The return inside the lambda only skips to the next item, so the loop always
                    // visits every category. A later exact match can therefore replace an earlier
                    // parent-level match.
                    listOrgType.ForEach(item =>
                    {
                        if (item != null && item.MetadataContentObjs != null && item.MetadataContentObjs.Any())
                        {
                            var itemLinkLocationId = item.MetadataContentObjs?.FirstOrDefault(x => x.FieldName == "LinkLocationId")?.FieldValues;
                            if (!string.IsNullOrEmpty(itemLinkLocationId))
                            {
                                // Same segment count: only a full string match selects. One
                                // segment fewer: compared only while nothing is selected, and
                                // matched against the feedback's first two segments. For feedback
                                // "a/b/c", a category "a/b" is selected here.
                                var arrItemLinkLocationId = itemLinkLocationId.Split('/');
                                // find type item like 'tinh/huyen/xa'
                                if (arrItemLinkLocationId.Length == arrLinkLocationId.Length)
                                {
                                    if (linkLocationId.Equals(itemLinkLocationId))
                                    {
                                        selectedItem = item;
                                        return;
                                    }
                                }
                                // find type item level 2 with the same root type like area id root of feedback 
                                else if (selectedItem.Id == Guid.Empty && arrItemLinkLocationId.Length == arrLinkLocationId.Length - 1)
                                {
                                    if (linkLocationId.Equals(itemLinkLocationId))
                                    {
                                        selectedItem = item;
                                        return;
                                    }
                                    else if(String.Join('/', arrLinkLocationId.Take(2)).Equals(itemLinkLocationId))
                                    {
                                        selectedItem = item;
                                    }
                                }
                            }
                        }
                    });

                    // Feedback that is already in process with a category and an ObjectId keeps
                    // its unit. Only its process list is replaced, and the match found above is
                    // ignored.
                    if (feedback.Status == (int)StatusEnum.INPROCESS && !string.IsNullOrEmpty(feedback.Category) && !string.IsNullOrEmpty(feedback.ObjectId))
                    {
                        // Compared as text against Guid.ToString(), which gives lowercase
                        // hyphenated form, so ObjectId must use that exact form to find a name.
                        // With no match, UserInfo is null and a generic message is used.
                        var chosenItem = listOrgType?.FirstOrDefault(x => x.Id.ToString().Equals(feedback.ObjectId));
                        feedback.FeedbackProcesses = new List<FeedbackProcess> {
                                new FeedbackProcess {
                                    Id = Guid.NewGuid(),
                                    UserInfo = chosenItem?.Name,
                                    StatusObj = StatusEnum.INPROCESS,
                                    Content = chosenItem != null ? "Hệ thống đã tự động chuyển phản ánh tới đơn vị " + chosenItem?.Name : "Hệ thống đã tự động chuyển phản ánh tới đơn vị xử lý",
                                    ProcessTime = DateTime.UtcNow
                                }
                        };
                    }
                    else if (selectedItem.Id != Guid.Empty)
                    {
                        // Otherwise a matched category sets the unit id, code and in-process
                        // status, and the process list is replaced by one entry. With no match,
                        // the feedback stays unchanged.
                        var feedbackProcess = new FeedbackProcess
                        {
                            Id = Guid.NewGuid(),
                            UserInfo = selectedItem.Name,
                            StatusObj = StatusEnum.INPROCESS,
                            Content = "Hệ thống đã tự động chuyển phản ánh tới đơn vị " + selectedItem.Name,
                            ProcessTime = DateTime.UtcNow
                        };
                        feedback.ObjectId = selectedItem.Id.ToString();
                        feedback.ObjectCode = selectedItem.Code;
                        feedback.Status = (int)StatusEnum.INPROCESS;
                        feedback.FeedbackProcesses = new List<FeedbackProcess> {
                            feedbackProcess
                        };
                    }
                }
                
            }
        }
    }
}
