namespace GALREVAN.Framework.Services.Cache
{
    /// <summary>
    /// Dịch vụ cache: the module calls no cache member, so there is nothing to hold yet
    /// </summary>
    public class CacheService : ICacheService
    {
    }
}
