using GALREVAN.Framework.Entities.Metadata;

namespace GALREVAN.BaseService.Entities
{
    /// <summary>
    /// Danh mục: units ("organization-type") and subject fields ("feedback-type")
    /// </summary>
    public class BaseCategoryEntity
    {
        public Guid Id { get; set; }

        public Guid ApplicationId { get; set; }

        public string Type { get; set; }

        public string Code { get; set; }

        public string Name { get; set; }

        /// <summary>
        /// Deleted rows stay stored; BaseCategoryService.ListAllAsync leaves them out.
        /// </summary>
        public bool IsDeleted { get; set; }

        public List<MetadataContentObj> MetadataContentObjs { get; set; } = new List<MetadataContentObj>();
    }
}
