using GALREVAN.Framework.Entities.Enums;

namespace GALREVAN.BaseService.Entities
{
    /// <summary>
    /// Quá trình xử lý phản ánh
    /// </summary>
    public class FeedbackProcess
    {
        public Guid Id { get; set; }

        public string UserInfo { get; set; }

        public StatusEnum StatusObj { get; set; }

        public string Content { get; set; }

        public DateTime ProcessTime { get; set; }
    }
}
