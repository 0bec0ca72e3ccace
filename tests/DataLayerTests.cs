using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;
using Xunit;

namespace GALREVAN.BaseFeedback.Tests
{
    public class DataLayerTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance, and so a new ModuleHost, for every test. Dispose below
        /// releases it.
        /// </summary>
        private readonly ModuleHost _host = new ModuleHost();

        [Fact]
        public async Task SavingAStoredReportAgainUpdatesItsRow()
        {
            var feedbackService = _host.Get<IFeedbackService>();
            var report = ModuleHost.Report("Đường hư hỏng");
            await feedbackService.SaveAsync(ModuleHost.ApplicationId, new[] { report }, Guid.Empty);
            // These checks run on the object that was passed in: SaveAsync fills in its key and
            // creation date in place.
            Assert.NotEqual(Guid.Empty, report.Id);
            Assert.NotNull(report.CreatedOnDate);

            // A separate object with the same Id can be saved only because SaveAsync clears the
            // tracker after each save.
            var edited = ModuleHost.Report("Đường đã sửa", status: (int)StatusEnum.Processed);
            edited.Id = report.Id;
            await feedbackService.SaveAsync(ModuleHost.ApplicationId, new[] { edited }, Guid.Empty);

            // A single row proves the second save updated the row instead of adding one.
            var stored = Assert.Single(_host.Get<BaseServiceDbContext>().Feedbacks);
            Assert.Equal("Đường đã sửa", stored.Subject);
            Assert.Equal(StatusEnum.Processed, stored.StatusObj);
        }

        [Fact]
        public async Task ListAllKeepsToItsApplicationAndDateRange()
        {
            var feedbackService = _host.Get<IFeedbackService>();
            // The days lie before, inside and after the range used below.
            var reports = new[] { 1, 10, 20 }.Select(day =>
            {
                var report = ModuleHost.Report($"Ngày {day}");
                report.CreatedOnDate = new DateTime(2026, 12, day);
                return report;
            }).ToList();
            await feedbackService.SaveAsync(ModuleHost.ApplicationId, reports, Guid.Empty);
            var otherApplication = ModuleHost.Report("Ứng dụng khác");
            otherApplication.CreatedOnDate = new DateTime(2026, 12, 10);
            // This report lies inside the range but belongs to another application, so every list
            // here must leave it out.
            await feedbackService.SaveAsync(Guid.NewGuid(), new[] { otherApplication }, Guid.Empty);

            var all = feedbackService.ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel()).ToList();
            // The range from day 5 to day 15 keeps only day 10. With FromDate alone, days 10 and
            // 20 stay.
            var ranged = feedbackService.ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel { FromDate = new DateTime(2026, 12, 5), ToDate = new DateTime(2026, 12, 15) }).ToList();
            var fromOnly = feedbackService.ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel { FromDate = new DateTime(2026, 12, 5) }).ToList();

            Assert.Equal(3, all.Count);
            Assert.Equal("Ngày 10", Assert.Single(ranged).Subject);
            // The order follows the creation date.
            Assert.Equal(new[] { "Ngày 10", "Ngày 20" }, fromOnly.Select(x => x.Subject));
        }

        [Fact]
        public async Task ProcessingRecordsAndMetadataComeBackAsStored()
        {
            // The unit list checked below needs the categories.
            _host.AddCategories();
            var report = ModuleHost.Report("Cây đổ");
            report.MetadataContentObjs.Add(new MetadataContentObj { FieldName = "Location", FieldValues = "Thôn 1" });
            report.FeedbackProcesses.Add(new FeedbackProcess { Id = Guid.NewGuid(), UserInfo = "Xã Tân Lập", StatusObj = StatusEnum.Processed, Content = "Đã xử lý xong", ProcessTime = new DateTime(2026, 12, 1) });
            await _host.Get<IFeedbackService>().SaveAsync(ModuleHost.ApplicationId, new[] { report }, Guid.Empty);

            var stored = Assert.Single(_host.Get<IFeedbackService>().ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel()));
            Assert.Equal("Thôn 1", Assert.Single(stored.MetadataContentObjs).FieldValues);
            var process = Assert.Single(stored.FeedbackProcesses);
            // All five values of the record come back from the JSON column unchanged.
            Assert.Equal((report.FeedbackProcesses[0].Id, "Xã Tân Lập", StatusEnum.Processed, "Đã xử lý xong", new DateTime(2026, 12, 1)), (process.Id, process.UserInfo, process.StatusObj, process.Content, process.ProcessTime));

            var units = await _host.Get<IBaseCategoryService>().ListAllAsync(ModuleHost.ApplicationId, "organization-type");
            // Sorted, because the query gives no defined order. Each unit holds exactly one
            // metadata field.
            Assert.Equal(new[] { "bm", "bm/ds", "bm/ds/tl" }, units.Select(x => x.MetadataContentObjs.Single().FieldValues).OrderBy(x => x));
            // Another application sees none of these units.
            Assert.Empty(await _host.Get<IBaseCategoryService>().ListAllAsync(Guid.NewGuid(), "organization-type"));
        }

        public void Dispose()
        {
            _host.Dispose();
        }
    }
}
