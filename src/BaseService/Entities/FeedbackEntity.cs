using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;

namespace GALREVAN.BaseService.Entities
{
    /// <summary>
    /// Phản ánh, kiến nghị
    /// </summary>
    public class FeedbackEntity
    {
        public Guid Id { get; set; }

        public Guid ApplicationId { get; set; }

        public string Subject { get; set; }

        public string Content { get; set; }

        /// <summary>
        /// Id of the subject field ("feedback-type" category)
        /// </summary>
        public string Category { get; set; }

        /// <summary>
        /// Id of the unit ("organization-type" category) that handles the report
        /// </summary>
        public string ObjectId { get; set; }

        public string ObjectCode { get; set; }

        public int Status { get; set; }

        /// <summary>
        /// The enum view of Status, not a stored value of its own
        /// </summary>
        public StatusEnum StatusObj => (StatusEnum)Status;

        public DateTime? CreatedOnDate { get; set; }

        public string UserFullname { get; set; }

        public string Username { get; set; }

        public List<MetadataContentObj> MetadataContentObjs { get; set; } = new List<MetadataContentObj>();

        public List<FeedbackProcess> FeedbackProcesses { get; set; } = new List<FeedbackProcess>();
    }
}
