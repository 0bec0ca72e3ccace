/*
 * Starts the example application's host against a SQLite database file unique to each instance,
 * passing its path as a command-line connection string override. Services resolved through Get
 * come from one scope created at construction, so within a test they share scoped instances such
 * as the database context. AddCategories seeds categories through that context, Report builds
 * unsaved feedback entities, and Dispose releases the host before deleting the file.
 */
using GALREVAN.BaseFeedback.Example;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Metadata;
using Microsoft.AspNetCore.Builder;
using Microsoft.Data.Sqlite;
using Microsoft.Extensions.DependencyInjection;

[assembly: Xunit.CollectionBehavior(DisableTestParallelization = true)]

namespace GALREVAN.BaseFeedback.Tests
{
    /// <summary>
    /// The start's own host on a database file of its own, with one scope for a test
    /// </summary>
    public sealed class ModuleHost : IDisposable
    {
        /// <summary>
        /// These are generated once per process, so every host in a run sees the same identifiers
        /// even though each host has its own database.
        /// </summary>
        public static readonly Guid ApplicationId = Guid.NewGuid();
        public static readonly Guid Province = Guid.NewGuid();
        public static readonly Guid District = Guid.NewGuid();
        public static readonly Guid Commune = Guid.NewGuid();
        public static readonly Guid Environment = Guid.NewGuid();
        public static readonly Guid Traffic = Guid.NewGuid();

        private readonly string _databasePath = Path.Combine(Path.GetTempPath(), $"feedback-{Guid.NewGuid()}.db");
        private readonly WebApplication _app;
        private readonly IServiceScope _scope;

        public ModuleHost()
        {
            // The command-line argument points the BaseService connection string at this
            // instance's file.
            _app = Program.BuildHost(new[] { $"--ConnectionStrings:BaseService=Data Source={_databasePath}" });
            _scope = _app.Services.CreateScope();
        }

        public IServiceProvider Services => _app.Services;

        public T Get<T>()
        {
            // Resolves from the single test scope rather than the root provider, so repeated calls
            // for a scoped service return the same instance.
            return _scope.ServiceProvider.GetRequiredService<T>();
        }

        /// <summary>
        /// Units at three levels of "bm/ds/tl", a deleted unit and two subject fields
        /// </summary>
        public void AddCategories()
        {
            var dataContext = Get<BaseServiceDbContext>();
            // Link paths nest by slash: bm is the province, bm/ds the district, and bm/ds/tl the
            // commune, with a deleted unit at bm/ds/cu beside the commune. The feedback-type
            // entries have no link.
            dataContext.Categories.AddRange(
                Category(Province, "organization-type", "Tỉnh Bình Mộc", "bm"),
                Category(District, "organization-type", "Huyện Đông Sơn", "bm/ds"),
                Category(Commune, "organization-type", "Xã Tân Lập", "bm/ds/tl"),
                Category(Guid.NewGuid(), "organization-type", "Đơn vị đã xóa", "bm/ds/cu", true),
                Category(Environment, "feedback-type", "Môi trường", null),
                Category(Traffic, "feedback-type", "Giao thông", null));
            dataContext.SaveChanges();
            // Clearing tracked entities makes later reads in this scope query the database instead
            // of reusing these objects.
            dataContext.ChangeTracker.Clear();
        }

        /// <summary>
        /// With no linkLocationId, the metadata list is empty rather than null.
        /// </summary>
        public static FeedbackEntity Report(string subject, string linkLocationId = null, int status = 0, string category = null, string objectId = null)
        {
            return new FeedbackEntity
            {
                Subject = subject,
                Content = subject,
                Status = status,
                Category = category,
                ObjectId = objectId,
                MetadataContentObjs = linkLocationId == null ? new List<MetadataContentObj>() : new List<MetadataContentObj> { new MetadataContentObj { FieldName = "LinkLocationId", FieldValues = linkLocationId } }
            };
        }

        private static BaseCategoryEntity Category(Guid id, string type, string name, string linkLocationId, bool isDeleted = false)
        {
            return new BaseCategoryEntity
            {
                Id = id,
                ApplicationId = ApplicationId,
                Type = type,
                Code = name.ToUpperInvariant(),
                Name = name,
                IsDeleted = isDeleted,
                MetadataContentObjs = new List<MetadataContentObj> { new MetadataContentObj { FieldName = "LinkLocationId", FieldValues = linkLocationId } }
            };
        }

        public void Dispose()
        {
            _scope.Dispose();
            ((IDisposable)_app).Dispose();
            // Pooled SQLite connections can keep the file open, so the pools are cleared before
            // the delete.
            SqliteConnection.ClearAllPools();
            File.Delete(_databasePath);
        }
    }
}
