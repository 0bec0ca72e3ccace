using ClosedXML.Excel;
using GALREVAN.BaseFeedback.Example;
using GALREVAN.BaseFeedback.ExtendBusiness;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;
using Xunit;

namespace GALREVAN.BaseFeedback.Tests
{
    /// <summary>
    /// The module's jobs, run through the services that the start registers
    /// </summary>
    public class JobTests : IDisposable
    {
        private readonly ModuleHost _host = new ModuleHost();
        /// <summary>
        /// SaveReports stamps every report inside this range.
        /// </summary>
        private readonly FeedbackQueryModel _december = new FeedbackQueryModel { FromDate = new DateTime(2026, 12, 1), ToDate = new DateTime(2026, 12, 31) };

        public JobTests()
        {
            // Routing and the unit and field names in the sheets depend on these categories.
            _host.AddCategories();
        }

        [Fact]
        public async Task NewReportsAreRoutedByTheirLocationPath()
        {
            // The paths cover an exact unit, a third segment with no unit, a third segment whose
            // unit is deleted, a single segment, and a path that matches nothing.
            var exact = ModuleHost.Report("exact", "bm/ds/tl");
            var levelTwo = ModuleHost.Report("level two", "bm/ds/mn");
            var deletedUnitOnly = ModuleHost.Report("deleted unit", "bm/ds/cu");
            var oneSegment = ModuleHost.Report("one segment", "bm");
            var unmatched = ModuleHost.Report("unmatched", "hn/cg/dv");
            // This report arrives already in processing with a unit and a field.
            var arrived = ModuleHost.Report("arrived", "bm/ds/tl", (int)StatusEnum.INPROCESS, ModuleHost.Traffic.ToString(), ModuleHost.Province.ToString());
            var feedbackService = _host.Get<IFeedbackService>();
            await feedbackService.SaveAsync(ModuleHost.ApplicationId, new[] { exact, levelTwo, deletedUnitOnly, oneSegment, unmatched, arrived }, Guid.Empty);

            var stored = feedbackService.ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel()).ToDictionary(x => x.Subject);
            // Routing sets the unit's Id and code and moves the report to InProcessing.
            Assert.Equal((ModuleHost.Commune.ToString(), "XÃ TÂN LẬP", StatusEnum.InProcessing), (stored["exact"].ObjectId, stored["exact"].ObjectCode, stored["exact"].StatusObj));
            var process = Assert.Single(stored["exact"].FeedbackProcesses);
            // INPROCESS equals InProcessing, so this checks the same status that routing set.
            Assert.Equal(("Xã Tân Lập", StatusEnum.INPROCESS, "Hệ thống đã tự động chuyển phản ánh tới đơn vị Xã Tân Lập"), (process.UserInfo, process.StatusObj, process.Content));
            Assert.Equal(ModuleHost.District.ToString(), stored["level two"].ObjectId);
            // When the exact unit is deleted, the report goes to the unit of the first two
            // segments, as when no unit exists.
            Assert.Equal(ModuleHost.District.ToString(), stored["deleted unit"].ObjectId);
            foreach (var unassigned in new[] { stored["one segment"], stored["unmatched"] })
            {
                // An unrouted report keeps no unit, status 0 and no processing record.
                Assert.Equal((null, StatusEnum.NotProcessedYet), (unassigned.ObjectId, unassigned.StatusObj));
                Assert.Empty(unassigned.FeedbackProcesses);
            }
            // A report that arrives with a unit keeps it, gets no code, and still gets a record
            // naming that unit.
            Assert.Equal((ModuleHost.Province.ToString(), null), (stored["arrived"].ObjectId, stored["arrived"].ObjectCode));
            Assert.Equal("Hệ thống đã tự động chuyển phản ánh tới đơn vị Tỉnh Bình Mộc", Assert.Single(stored["arrived"].FeedbackProcesses).Content);

            // An edit of a stored report keeps its unit, even when its path now points elsewhere.
            var edited = stored["exact"];
            edited.MetadataContentObjs = new List<MetadataContentObj> { new MetadataContentObj { FieldName = "LinkLocationId", FieldValues = "bm/ds/mn" } };
            await feedbackService.SaveAsync(ModuleHost.ApplicationId, new[] { edited }, Guid.Empty);
            Assert.Equal(ModuleHost.Commune.ToString(), feedbackService.ListAllAsync(ModuleHost.ApplicationId, new FeedbackQueryModel()).Single(x => x.Subject == "exact").ObjectId);
        }

        [Fact]
        public async Task StatisticsCountByUnitSubjectFieldAndMergedStatus()
        {
            // Eight reports, one for each status value: four at the commune, two at the district,
            // two with no unit. Two have Environment, four Traffic and two no field.
            await SaveReports(
                ModuleHost.Report("1", status: (int)StatusEnum.NotProcessedYet, category: ModuleHost.Environment.ToString(), objectId: ModuleHost.Commune.ToString()),
                ModuleHost.Report("2", status: (int)StatusEnum.InProcessing, category: ModuleHost.Environment.ToString(), objectId: ModuleHost.Commune.ToString()),
                ModuleHost.Report("3", status: (int)StatusEnum.QuotedSolvedFeedback, category: ModuleHost.Traffic.ToString(), objectId: ModuleHost.Commune.ToString()),
                ModuleHost.Report("4", status: (int)StatusEnum.Processed, category: ModuleHost.Traffic.ToString(), objectId: ModuleHost.Commune.ToString()),
                ModuleHost.Report("5", status: (int)StatusEnum.Editorial, objectId: ModuleHost.District.ToString()),
                ModuleHost.Report("6", status: (int)StatusEnum.Removed, objectId: ModuleHost.District.ToString()),
                ModuleHost.Report("7", status: (int)StatusEnum.Refuse, category: ModuleHost.Traffic.ToString()),
                ModuleHost.Report("8", status: (int)StatusEnum.Deleted, category: ModuleHost.Traffic.ToString()));
            var statistics = _host.Get<IFeedbackStatisticsService>();

            var byUnit = statistics.GetAllStatisticalByObject(ModuleHost.ApplicationId, _december).ToList();
            // Units are ordered by their Id text, and reports without a unit come last.
            var expectedUnits = new[] { ModuleHost.Commune.ToString(), ModuleHost.District.ToString() }.OrderBy(x => x).Append(null);
            Assert.Equal(expectedUnits, byUnit.Select(x => x.ObjectId));
            var commune = byUnit.Single(x => x.ObjectId == ModuleHost.Commune.ToString());
            // Worked numbers for the commune's statuses 0, 1, 2 and 4: 4 in total, 1 waiting, 2 in
            // processing (InProcessing plus QuotedSolvedFeedback) and 1 processed.
            Assert.Equal((4, 1, 2, 1, 0, 0), (commune.TotalRecords, commune.TotalDrafts, commune.TotalEditorial, commune.TotalApproved, commune.TotalDeleted, commune.TotalDenied));
            var noUnit = byUnit.Last();
            // Reports 7 and 8 have no unit: one is refused and one deleted.
            Assert.Equal((2, 1, 1), (noUnit.TotalRecords, noUnit.TotalDeleted, noUnit.TotalDenied));

            var byField = statistics.GetAllStatisticalByCategory(ModuleHost.ApplicationId, _december).ToList();
            var traffic = byField.Single(x => x.Category == ModuleHost.Traffic.ToString());
            // Traffic holds statuses 2, 4, 5 and 7, so it has one each of in processing,
            // processed, deleted and refused.
            Assert.Equal((4, 1, 1, 1, 1), (traffic.TotalRecords, traffic.TotalEditorial, traffic.TotalApproved, traffic.TotalDeleted, traffic.TotalDenied));
            // The group without a field comes last.
            Assert.Null(byField.Last().Category);

            var byStatus = statistics.GetAllStatisticalByStatus(ModuleHost.ApplicationId, _december).ToList();
            // The expected groups are QuotedSolvedFeedback with InProcessing (1+1), Removed with
            // Editorial (1+1) and Processed with Refuse (1+1). Statuses without reports get no
            // row.
            Assert.Equal(new[] { (StatusEnum.NotProcessedYet, 1), (StatusEnum.InProcessing, 2), (StatusEnum.Editorial, 2), (StatusEnum.Refuse, 2), (StatusEnum.Deleted, 1) }, byStatus.Select(x => (x.StatusObj, x.TotalRecords)));
            // The merge changes only the records read for counting, never the stored ones.
            Assert.Contains(_host.Get<IFeedbackService>().ListAllAsync(ModuleHost.ApplicationId, _december), x => x.StatusObj == StatusEnum.QuotedSolvedFeedback);
        }

        [Fact]
        public async Task ExportByUnitNamesUnitsAndMarksReportsWithoutOne()
        {
            // Report 4 names a unit Id that matches no category, so it is listed like report 3,
            // which has no unit.
            await SaveReports(ModuleHost.Report("1", objectId: ModuleHost.Commune.ToString()), ModuleHost.Report("2", objectId: ModuleHost.Commune.ToString()), ModuleHost.Report("3"), ModuleHost.Report("4", objectId: "ffffffff-ffff-ffff-ffff-ffffffffffff"));

            var sheet = Sheet(await _host.Get<IFeedbackStatisticsService>().ExportExcelStatisticalByObject(ModuleHost.ApplicationId, "Nguyễn Văn An", _december));

            Assert.Equal("THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO ĐƠN VỊ TỪ NGÀY 01/12/2026 ĐẾN NGÀY 31/12/2026", sheet.Cell("B1").GetString());
            Assert.Equal(("Đơn vị", "Xã Tân Lập", 2d), (sheet.Cell("B5").GetString(), sheet.Cell("B6").GetString(), sheet.Cell("C6").GetDouble()));
            Assert.Equal(new[] { "Chưa gán đơn vị", "Chưa gán đơn vị" }, new[] { sheet.Cell("B7").GetString(), sheet.Cell("B8").GetString() });
            // Only rows without a unit are red.
            Assert.Equal((XLColor.Red, XLColor.Black), (sheet.Cell("B8").Style.Font.FontColor, sheet.Cell("B6").Style.Font.FontColor));
            Assert.Equal("Tổng số phản ánh: 4", sheet.Cell("F3").GetString());
            // The signature block starts at row 11 on this sheet.
            Assert.StartsWith("Bình Mộc, ngày", sheet.Cell("E11").GetString());
            Assert.Equal(("Người xuất báo cáo", "Nguyễn Văn An"), (sheet.Cell("E12").GetString(), sheet.Cell("E13").GetString()));
        }

        [Fact]
        public async Task ExportBySubjectFieldNamesFieldsAndMarksReportsWithoutOne()
        {
            await SaveReports(ModuleHost.Report("1", category: ModuleHost.Traffic.ToString()), ModuleHost.Report("2"));

            // An empty query model gives a title with no date range.
            var sheet = Sheet(await _host.Get<IFeedbackStatisticsService>().ExportExelsStatisticalByCategory(ModuleHost.ApplicationId, "Nguyễn Văn An", new FeedbackQueryModel()));

            Assert.Equal("THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO LĨNH VỰC", sheet.Cell("B1").GetString());
            Assert.Equal(("Giao thông", "Chưa gán lĩnh vực"), (sheet.Cell("B6").GetString(), sheet.Cell("B7").GetString()));
            Assert.Equal(XLColor.Red, sheet.Cell("B7").Style.Font.FontColor);
            // Unlike the by-unit sheet, this total has no space after the colon, and the assertion
            // expects it exactly.
            Assert.Equal("Tổng số phản ánh:2", sheet.Cell("F3").GetString());
            Assert.Equal("Nguyễn Văn An", sheet.Cell("E12").GetString());
        }

        [Fact]
        public async Task ExportByStatusLabelsTheMergedStatuses()
        {
            await SaveReports(ModuleHost.Report("1", status: (int)StatusEnum.QuotedSolvedFeedback), ModuleHost.Report("2", status: (int)StatusEnum.InProcessing), ModuleHost.Report("3", status: (int)StatusEnum.Removed));

            var sheet = Sheet(_host.Get<IFeedbackStatisticsService>().ExportExcelsStatisticalByStatus(ModuleHost.ApplicationId, "Nguyễn Văn An", _december));

            Assert.StartsWith("THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO TRẠNG THÁI TỪ NGÀY 01/12/2026", sheet.Cell("A1").GetString());
            // QuotedSolvedFeedback and InProcessing share one row, and Removed gets its own label.
            Assert.Equal(("Đang xử lý", 2d, "Đã hủy", 1d), (sheet.Cell("B6").GetString(), sheet.Cell("C6").GetDouble(), sheet.Cell("B7").GetString(), sheet.Cell("C7").GetDouble()));
            // The by-status sheet puts its total and the exporter's name in column C, not in E or
            // F as the other statistics sheets do.
            Assert.Equal("Tổng số phản ánh: 3", sheet.Cell("C3").GetString());
            Assert.Equal("Nguyễn Văn An", sheet.Cell("C14").GetString());
        }

        [Fact]
        public async Task RecordReportsListEachReportWithItsUnitFieldAndStatus()
        {
            var report = ModuleHost.Report("Cây đổ", status: (int)StatusEnum.Processed, category: ModuleHost.Traffic.ToString(), objectId: ModuleHost.District.ToString());
            report.MetadataContentObjs.Add(new MetadataContentObj { FieldName = "Location", FieldValues = "Thôn 1" });
            report.UserFullname = "Đỗ Văn Hải";
            await SaveReports(report);
            var statistics = _host.Get<IFeedbackStatisticsService>();

            var byUnit = Sheet(await statistics.ExportExcelsReport(ModuleHost.ApplicationId, "Nguyễn Văn An", _december, "Object"));
            var byField = Sheet(await statistics.ExportExcelsReport(ModuleHost.ApplicationId, "Nguyễn Văn An", _december, "Category"));
            var byStatus = Sheet(await statistics.ExportExcelsReport(ModuleHost.ApplicationId, "Nguyễn Văn An", _december, "Status"));

            // The title ends with a space, and the match is exact.
            Assert.Equal("BÁO CÁO PHẢN ÁNH THEO ĐƠN VỊ TỪ NGÀY 01/12/2026 ĐẾN NGÀY 31/12/2026 ", byUnit.Cell("B1").GetString());
            // The creation date is shown day first.
            Assert.Equal(("Cây đổ", "Thôn 1", "15/12/2026", "Đỗ Văn Hải"), (byUnit.Cell("B6").GetString(), byUnit.Cell("D6").GetString(), byUnit.Cell("E6").GetString(), byUnit.Cell("F6").GetString()));
            Assert.Equal(("Huyện Đông Sơn", "Đã xử lý"), (byUnit.Cell("H6").GetString(), byUnit.Cell("I6").GetString()));
            Assert.Equal(("Giao thông", "Đã xử lý"), (byField.Cell("H6").GetString(), byField.Cell("I6").GetString()));
            Assert.Equal(("Giao thông", "Huyện Đông Sơn", "Đã xử lý"), (byStatus.Cell("H6").GetString(), byStatus.Cell("I6").GetString(), byStatus.Cell("J6").GetString()));
            Assert.Equal(("Tổng số phản ánh: 1", "Nguyễn Văn An"), (byStatus.Cell("H3").GetString(), byStatus.Cell("E11").GetString()));
        }

        [Fact]
        public async Task StatusRecordReportNamesTheFieldOrTheUnitWithoutTheOther()
        {
            await SaveReports(ModuleHost.Report("Cống tắc", category: ModuleHost.Traffic.ToString()), ModuleHost.Report("Rác thải", objectId: ModuleHost.District.ToString()));

            var sheet = Sheet(await _host.Get<IFeedbackStatisticsService>().ExportExcelsReport(ModuleHost.ApplicationId, "Nguyễn Văn An", _december, "Status"));

            var rows = new[] { 6, 7 }.Select(row => (sheet.Cell($"B{row}").GetString(), sheet.Cell($"H{row}").GetString(), sheet.Cell($"I{row}").GetString()));
            // A missing field or unit leaves an empty cell. The rows are sorted because their
            // order is not fixed.
            Assert.Equal(new[] { ("Cống tắc", "Giao thông", ""), ("Rác thải", "", "Huyện Đông Sơn") }, rows.OrderBy(x => x.Item1));
        }

        [Fact]
        public async Task TheStartRunsEveryJobOnTheSampleInput()
        {
            var outputFolder = Directory.CreateTempSubdirectory().FullName;
            var output = new StringWriter();

            // RunAsync gets the test host's services instead of BuildHost's. The sample input is
            // read from the test's output folder.
            Assert.True(await Program.RunAsync(_host.Services, Path.Combine(AppContext.BaseDirectory, "sample-input.json"), outputFolder, output));

            // The report routed from the sample input shows its unit's code and a processing
            // record naming the unit.
            Assert.Contains("ObjectCode=TL Status=InProcessing Processes=[Hệ thống đã tự động chuyển phản ánh tới đơn vị UBND xã Tân Lập]", output.ToString());
            Assert.Equal(6, Directory.GetFiles(outputFolder, "*.xlsx").Length);
            Directory.Delete(outputFolder, true);
        }

        private async Task SaveReports(params FeedbackEntity[] reports)
        {
            foreach (var report in reports)
            {
                // Overwrites any given date, so every report falls inside _december.
                report.CreatedOnDate = new DateTime(2026, 12, 15);
            }
            await _host.Get<IFeedbackService>().SaveAsync(ModuleHost.ApplicationId, reports, Guid.Empty);
        }

        private static IXLWorksheet Sheet(MemoryStream workbook)
        {
            Assert.NotNull(workbook);
            // Worksheet(1) is the first sheet; the stub adds its unlicensed note last, so this
            // stays the report sheet.
            return new XLWorkbook(workbook).Worksheet(1);
        }

        public void Dispose()
        {
            _host.Dispose();
        }
    }
}
