namespace GALREVAN.Framework.Entities.Metadata
{
    /// <summary>
    /// One metadata field of a record, such as "LinkLocationId" or "Location"
    /// </summary>
    public class MetadataContentObj
    {
        public string FieldName { get; set; }

        public string FieldValues { get; set; }
    }
}
