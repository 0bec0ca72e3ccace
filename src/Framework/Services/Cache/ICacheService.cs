namespace GALREVAN.Framework.Services.Cache
{
    /// <summary>
    /// Dịch vụ cache
    /// </summary>
    public interface ICacheService
    {
    }
}
