using GALREVAN.BaseService.Entities;
using Microsoft.EntityFrameworkCore;

namespace GALREVAN.BaseService.DB
{
    /// <summary>
    /// Database of the base services
    /// </summary>
    public class BaseServiceDbContext : DbContext
    {
        public BaseServiceDbContext(DbContextOptions<BaseServiceDbContext> options)
            : base(options)
        {
        }

        public DbSet<BaseCategoryEntity> Categories { get; set; }

        public DbSet<FeedbackEntity> Feedbacks { get; set; }

        protected override void OnModelCreating(ModelBuilder modelBuilder)
        {
            // Metadata lists and processing records are stored with their row, as JSON columns.
            modelBuilder.Entity<BaseCategoryEntity>().ComplexCollection(x => x.MetadataContentObjs, x => x.ToJson());
            modelBuilder.Entity<FeedbackEntity>().ComplexCollection(x => x.MetadataContentObjs, x => x.ToJson());
            modelBuilder.Entity<FeedbackEntity>().ComplexCollection(x => x.FeedbackProcesses, x => x.ToJson());
        }
    }
}
