/*
 * Builds feedback statistics and writes them to Excel workbooks. Three query methods load an
 * application's feedback records through the feedback service and count them per unit, per subject
 * category or per merged status. Each export method calls the matching query, copies an .xlsx
 * template under the web root to a uniquely named working file, and fills its first sheet through
 * Syncfusion XlsIO. It then returns the saved workbook as a MemoryStream. ExportExcelsReport
 * instead lists every record as its own row, with the template and column layout chosen by a
 * report-type string; unit and category ids are stored as Guid strings and turned into names
 * through lookup lists from the base category service, and a failure while filling a sheet makes
 * an export return null after it cleans up.
 */
using Microsoft.AspNetCore.Hosting;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseFeedback.ExtendBusiness.Statistical.Models;
using GALREVAN.BaseService.Business;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Entities.Enums;
using GALREVAN.Framework.Entities.Metadata;
using GALREVAN.Framework.Services.Cache;
using Syncfusion.Licensing;
using Syncfusion.XlsIO;
using System.Drawing;
using System.IO;

namespace GALREVAN.BaseFeedback.ExtendBusiness
{
    /// <summary>
    /// Keeps no state between calls apart from its three injected services, so every method reloads
    /// the records it needs from the feedback service.
    /// </summary>
    public class FeedbackStatisticsService : IFeedbackStatisticsService
    {
        /// <summary>
        /// Source of the feedback records; every method passes it the same application id and query
        /// model that its own caller supplied.
        /// </summary>
        private readonly IFeedbackService _feedbackService;
        /// <summary>
        /// Supplies the organization and subject-category lookup lists that turn stored Guid
        /// strings into display names in the exports.
        /// </summary>
        private readonly IBaseCategoryService _baseCategoryService;
        /// <summary>
        /// Its WebRootPath locates the ExcelTemplate folder, which holds both the templates and the
        /// temporary working copies made from them.
        /// </summary>
        private readonly IWebHostEnvironment _environment;
        /// <summary>
        /// Category type key for subject categories; the list loaded with it resolves each record's
        /// Category value to a name.
        /// </summary>
        private const string CategoryType = "feedback-type";
        /// <summary>
        /// Category type key for organizations (units); the list loaded with it resolves each
        /// record's ObjectId to a unit name.
        /// </summary>
        private const string OrganizationType = "organization-type";
        public FeedbackStatisticsService(IFeedbackService feedbackService, IBaseCategoryService baseCategoryService, IWebHostEnvironment environment)
        {
            _feedbackService = feedbackService;
            _baseCategoryService = baseCategoryService;
            _environment = environment;
        }
        /// <summary>
        /// Thống kê theo đơn vị
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public IEnumerable<FeedbackStatisticalByObject> GetAllStatisticalByObject(Guid applicationId, FeedbackQueryModel queryModel)
        {
            // The records are loaded into a list and grouped in memory. Each status count covers
            // only the statuses named in its filter. TotalRecords counts every record in the
            // group, so the five counts can add up to less than TotalRecords when other status
            // values occur. For example, a group of 5 with 2 NotProcessedYet, 1 InProcessing, 1
            // QuotedSolvedFeedback and 1 Processed gives TotalDrafts 2, TotalEditorial 2 and
            // TotalApproved 1.
            // The query is deferred, so the grouping runs again each time the caller enumerates
            // it. Ordering by IsNullOrWhiteSpace puts false before true, which sends records with
            // no unit to the end and sorts the rest by ObjectId as a string.
            return _feedbackService.ListAllAsync(applicationId, queryModel).ToList().GroupBy(x => new
            {
                x.ObjectId
            })
            .Select(x => new FeedbackStatisticalByObject
            {
                ObjectId = x.Key.ObjectId,
                TotalRecords = x.Count(),
                TotalDrafts = x.Where(z => z.Status == (int)StatusEnum.NotProcessedYet).Count(),
                TotalEditorial = x.Where(z => z.Status == (int)StatusEnum.InProcessing || z.Status == (int)StatusEnum.QuotedSolvedFeedback).Count(),
                TotalApproved = x.Where(z => z.Status == (int)StatusEnum.Editorial || z.Status == (int)StatusEnum.Processed).Count(),
                TotalDenied = x.Where(z => z.Status == (int)StatusEnum.Removed || z.Status == (int)StatusEnum.Refuse).Count(),
                TotalDeleted = x.Where(z => z.Status == (int)StatusEnum.Deleted).Count()
            })
            .OrderBy(x => string.IsNullOrWhiteSpace(x.ObjectId)).ThenBy(x => x.ObjectId);
        }
        /// <summary>
        /// Thống kê theo lĩnh vực
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public IEnumerable<FeedbackStatisticalByCategory> GetAllStatisticalByCategory(Guid applicationId, FeedbackQueryModel queryModel)
        {
            // This uses the same status buckets as the per-unit statistics, so the two exports
            // show matching columns. A record with a blank Category forms its own group.
            // Records with no subject field sort last, and the others sort by the Category string.
            return _feedbackService.ListAllAsync(applicationId, queryModel).ToList().GroupBy(x => new
            {
                x.Category
            })
            .Select(x => new FeedbackStatisticalByCategory
            {
                Category = x.Key.Category,
                TotalRecords = x.Count(),
                TotalDrafts = x.Where(z => z.Status == (int)StatusEnum.NotProcessedYet).Count(),
                TotalEditorial = x.Where(z => z.Status == (int)StatusEnum.InProcessing || z.Status == (int)StatusEnum.QuotedSolvedFeedback).Count(),
                TotalApproved = x.Where(z => z.Status == (int)StatusEnum.Editorial || z.Status == (int)StatusEnum.Processed).Count(),
                TotalDenied = x.Where(z => z.Status == (int)StatusEnum.Removed || z.Status == (int)StatusEnum.Refuse).Count(),
                TotalDeleted = x.Where(z => z.Status == (int)StatusEnum.Deleted).Count()
            })
            .OrderBy(x => string.IsNullOrWhiteSpace(x.Category)).ThenBy(x => x.Category);

        }
        /// <summary>
        /// Thống kê theo trạng thái
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public IEnumerable<FeedbackStatisticalByStatus> GetAllStatisticalByStatus(Guid applicationId, FeedbackQueryModel queryModel)
        {
            // The records are changed in place inside a lazy Select, so the switch runs only when
            // the result is enumerated. The mapping is safe to repeat, because no target value is
            // itself a source value.
            // Groups are ordered by the enum value of StatusObj.
            return _feedbackService.ListAllAsync(applicationId, queryModel).ToList().Select(x =>
            {
                // Three statuses are folded into the status they are reported with:
                // QuotedSolvedFeedback into InProcessing, Processed into Editorial and Removed
                // into Refuse. This gives the same buckets as the per-unit and per-category
                // counts. For example, records with InProcessing, QuotedSolvedFeedback and
                // QuotedSolvedFeedback end up as one InProcessing group with TotalRecords 3. Any
                // other status passes through unchanged and forms its own group.
                switch (x.Status)
                {
                    case (int)StatusEnum.QuotedSolvedFeedback:
                        x.Status = (int)StatusEnum.InProcessing;
                        break;
                    case (int)StatusEnum.Processed:
                        x.Status = (int)StatusEnum.Editorial;
                        break;
                    // Removed is counted together with Refuse, as TotalDenied does in the other
                    // two statistics.
                    case (int)StatusEnum.Removed:
                        x.Status = (int)StatusEnum.Refuse;
                        break;

                }
                // The grouping key StatusObj is the enum view of the Status that the switch assigns.
                return x;
            }).GroupBy(x => new { x.StatusObj })
                    .Select(x => new FeedbackStatisticalByStatus
                    {
                        StatusObj = x.Key.StatusObj,
                        TotalRecords = x.Count(),
                    }).OrderBy(x => x.StatusObj);
        }
        /// <summary>
        /// Xuất thống kê theo đơn vị
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="userFullName"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public async Task<MemoryStream> ExportExcelStatisticalByObject(Guid applicationId, string userFullName, FeedbackQueryModel queryModel)
        {
            // The per-unit groups are materialized once, so the Count used to place the footer and
            // the loop that writes the rows read the same list. Without ToList the deferred query
            // would group the records again on every access.
            var listData = GetAllStatisticalByObject(applicationId, queryModel).ToList();
            // Receives the finished workbook, which is returned to the caller only when filling
            // the sheet succeeds.
            var memoryStream = new MemoryStream();
            // Đường dẫn template
            string varWebRootPath = _environment.WebRootPath;
            // Every call copies the template to its own working file, named with a new Guid, so
            // exports that run at the same time do not share a file. The copy is deleted before
            // the method returns.
            var templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_thong_ke_phan_anh_theo_don_vi.xlsx");
            // Đường dẫn file mới
            var newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_thong_ke_phan_anh_theo_don_vi_virtual_{Guid.NewGuid()}.xlsx");
            // Copy tạo file mới dựa theo template
            File.Copy(templateFilePath, newFilePath, true);
            // Khởi tạo excel engine
            var excelEngine = new ExcelEngine();
            // Xlsx becomes the engine's default format for the workbook it opens and later saves.
            excelEngine.Excel.DefaultVersion = ExcelVersion.Xlsx;
            // FileMode.Open needs the working copy to exist, which the copy just above ensures.
            // The stream keeps that copy open until cleanup, where it is disposed after the engine
            // and before the file is deleted.
            FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
            // Mở file mới từ file mới
            IWorkbook workbook = excelEngine.Excel.Workbooks.Open(fileStream);
            // Everything that fills the sheet runs inside the try. A FormatException from
            // Guid.Parse on an ObjectId that is not a Guid lands in the catch and makes the method
            // return null. Copying the template and opening the workbook happen before the try, so
            // failures there reach the caller.
            try
            {
                // Get worksheet from workbook
                IWorksheet worksheet = workbook.Worksheets[0];
                // Both styles are added by name to this freshly opened workbook. The data cells
                // share the bordered table style, and the title and footer share the plain font
                // style.
                IStyle styleTableRow = CreateStyleTableRow(workbook);
                IStyle styleFontTimesNewRoman = CreateStyleFontTimesNewRoman(workbook);
                // Tiêu đề
                worksheet.Range["B1"].Text = queryModel.FromDate != null && queryModel.ToDate != null ? $"THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO ĐƠN VỊ TỪ NGÀY {queryModel.FromDate.Value:dd/MM/yyyy} ĐẾN NGÀY {queryModel.ToDate.Value:dd/MM/yyyy}" : "THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO ĐƠN VỊ";
                // The title written just above takes its dated form only when both FromDate and
                // ToDate are set. If either is missing, the plain title is used and no dates
                // appear.
                worksheet.Range["B1"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range["B1"].CellStyle.Font.Bold = true;
                // ToList never yields null, so this check always passes. The count check below is
                // what decides whether rows are written.
                if (listData != null)
                {
                    // Running total of TotalRecords across groups. It ends equal to the number of
                    // loaded records, because GroupBy puts each record in exactly one ObjectId
                    // group.
                    int sum = 0;
                    if (listData.Count > 0)
                    {
                        // The organization list is loaded only when there are rows to name, and
                        // once per export rather than once per row.
                        IEnumerable<BaseCategoryEntity> listAllOrganization = await _baseCategoryService.ListAllAsync(applicationId, OrganizationType);
                        // Data starts at row 6, below the template's header, so group i goes to
                        // row i + 6: the first group lands in row 6 and the fifth in row 10.
                        for (var i = 0; i < listData.Count; i++)
                        {
                            // Column A numbers the rows from 1 in table order, independent of the
                            // group's key.
                            worksheet.Range[$"A{i + 6}"].Number = i + 1;
                            worksheet.Range[$"A{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"A{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;// Center text in column A
                            worksheet.Range[$"B{i + 6}"].CellStyle = styleTableRow;
                            // A blank ObjectId gives an empty name without parsing. Otherwise the
                            // id is parsed as a Guid and matched against the organization list,
                            // which gives null when no organization has that id.
                            string objectName = string.IsNullOrWhiteSpace(listData[i].ObjectId) ? string.Empty : listAllOrganization.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].ObjectId))?.Name;
                            // A blank id and an id that has no organization, or whose
                            // organization's name is blank, both fall to the red unassigned-unit
                            // label.
                            if (!string.IsNullOrWhiteSpace(listData[i].ObjectId) && !string.IsNullOrWhiteSpace(objectName))
                            {
                                worksheet.Range[$"B{i + 6}"].Text = objectName;
                            }
                            else
                            {
                                worksheet.Range[$"B{i + 6}"].Text = "Chưa gán đơn vị";
                                worksheet.Range[$"B{i + 6}"].CellStyle.Font.Color = ExcelKnownColors.Red;
                            }
                            // Columns C to H hold the total, then not processed, in processing,
                            // processed, deleted and denied. G takes TotalDeleted and H takes
                            // TotalDenied.
                            worksheet.Range[$"C{i + 6}"].Number = listData[i].TotalRecords;
                            worksheet.Range[$"C{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"C{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"D{i + 6}"].Number = listData[i].TotalDrafts;
                            worksheet.Range[$"D{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"D{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"E{i + 6}"].Number = listData[i].TotalEditorial;
                            worksheet.Range[$"E{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"E{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"F{i + 6}"].Number = listData[i].TotalApproved;
                            worksheet.Range[$"F{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"F{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            // Column F is set to width 22; the value is the same on every pass.
                            worksheet.Range[$"F{i + 6}"].ColumnWidth = 22;
                            worksheet.Range[$"G{i + 6}"].Number = listData[i].TotalDeleted;
                            worksheet.Range[$"G{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"G{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"H{i + 6}"].Number = listData[i].TotalDenied;
                            worksheet.Range[$"H{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"H{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            // The signature block sits at rows listData.Count + 8 to + 10, which
                            // leaves two blank rows after the last data row. With 3 groups the
                            // data fills rows 6 to 8 and the block fills rows 11 to 13. The same
                            // block is written again after the loop, and that later write is what
                            // places it when there are no groups.
                            worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Merge();
                            worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Text = userFullName;
                            worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle = styleFontTimesNewRoman;
                            worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle = styleFontTimesNewRoman;
                            worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle = styleFontTimesNewRoman;
                            worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.Font.Bold = true;
                            worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.Font.Bold = true;
                            worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            sum = sum + listData[i].TotalRecords;
                        }

                    }
                    // F3 shows the total even when there are no groups, in which case it reads 0.
                    worksheet.Range["F3"].Text = $"Tổng số phản ánh: {sum}";
                    worksheet.Range["F3"].CellStyle = styleFontTimesNewRoman;
                }
                // Server local time, used for the place-and-date line of the signature block.
                DateTime now = DateTime.Now;
                // With an empty list the block uses rows 8 to 10.
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Merge();
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Text = $"Bình Mộc, ngày {now:dd} tháng {now:MM} năm {now.Year}";
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Merge();
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Text = $"Người xuất báo cáo";
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Merge();
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Text = userFullName;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.Font.Bold = true;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.Font.Bold = true;
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
            }
            catch (Exception)
            {
                // Cleanup follows the same order as the success path: the engine first, then the
                // stream holding the working copy, and only then the deletion, so the copy is no
                // longer held open when it is removed.
                excelEngine.Dispose();
                fileStream.Dispose();
                File.Delete(newFilePath);
                // Callers get null instead of an exception for any failure while filling the
                // sheet, so they have to check the result for null.
                return null;
            }

            // SaveAs is outside the try, so a failure while saving reaches the caller instead of
            // producing null.
            workbook.SaveAs(memoryStream);
            excelEngine.Dispose();
            fileStream.Dispose();
            // Deleting the working copy leaves only the templates in the ExcelTemplate folder once
            // the export has finished.
            File.Delete(newFilePath);
            return memoryStream;
        }
        /// <summary>
        /// Xuất thống kê theo lĩnh vực
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="userFullName"></param>
        /// <param name="queryModel"></param>
        /// <returns></returns>
        public async Task<MemoryStream> ExportExelsStatisticalByCategory(Guid applicationId, string userFullName, FeedbackQueryModel queryModel)
        {
            // Rows follow the order of GetAllStatisticalByCategory: named categories sorted by
            // their id string, with the blank-category group last.
            var listData = GetAllStatisticalByCategory(applicationId, queryModel).ToList();
            var memoryStream = new MemoryStream();
            // Đường dẫn template
            string varWebRootPath = _environment.WebRootPath;
            // Uses the per-category template. The working copy again gets a Guid suffix, so
            // exports running at the same time do not write to the same file.
            var templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_thong_ke_phan_anh_theo_linh_vuc.xlsx");
            // Đường dẫn file mới
            var newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_thong_ke_phan_anh_theo_linh_vuc_virtual_{Guid.NewGuid()}.xlsx");
            // Copy tạo file mới dựa theo template
            File.Copy(templateFilePath, newFilePath, true);
            // Khởi tạo excel engine
            var excelEngine = new ExcelEngine();
            excelEngine.Excel.DefaultVersion = ExcelVersion.Xlsx;
            FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
            // Mở file mới từ file mới
            IWorkbook workbook = excelEngine.Excel.Workbooks.Open(fileStream);
            // A Category that is neither blank nor a valid Guid makes Guid.Parse throw inside this
            // block, and the whole export then returns null.
            try
            {
                // Get worksheet from workbook
                IWorksheet worksheet = workbook.Worksheets[0];
                IStyle styleTableRow = CreateStyleTableRow(workbook);
                IStyle styleFontTimesNewRoman = CreateStyleFontTimesNewRoman(workbook);
                // Tiêu đề
                worksheet.Range["B1"].Text = queryModel.FromDate != null && queryModel.ToDate != null ? $"THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO LĨNH VỰC TỪ NGÀY  {queryModel.FromDate.Value:dd/MM/yyyy}  ĐẾN NGÀY {queryModel.ToDate.Value:dd/MM/yyyy} " : "THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO LĨNH VỰC";
                // This title differs from the per-unit form in its wording and in the doubled
                // spaces around the start date, which appear in the sheet as written.
                worksheet.Range["B1"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range["B1"].CellStyle.Font.Bold = true;
                // Unlike the per-unit export, the signature block here is written only inside this
                // check. ToList never yields null, so the block is always written.
                if (listData != null)
                {
                    if (listData.Count > 0)
                    {
                        // The sum is local to the non-empty branch, so F3 keeps whatever the
                        // template has when there are no groups.
                        int sum = 0;
                        // The subject-category list is loaded once per export. Ids not present in
                        // it show as unassigned.
                        IEnumerable<BaseCategoryEntity> listAllCategory = await _baseCategoryService.ListAllAsync(applicationId, CategoryType);
                        // Same row rule as the per-unit sheet: group i goes to row i + 6.
                        for (var i = 0; i < listData.Count; i++)
                        {
                            worksheet.Range[$"A{i + 6}"].Number = i + 1;
                            worksheet.Range[$"A{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"A{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;// Center text in column A
                            worksheet.Range[$"B{i + 6}"].CellStyle = styleTableRow;
                            // A blank Category yields an empty name without parsing. Otherwise the
                            // first category whose Id equals the parsed Guid supplies the name, or
                            // null if there is none.
                            string categoryName = string.IsNullOrWhiteSpace(listData[i].Category) ? string.Empty : listAllCategory.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].Category))?.Name;
                            if (!string.IsNullOrWhiteSpace(listData[i].Category) && !string.IsNullOrWhiteSpace(categoryName))
                            {
                                worksheet.Range[$"B{i + 6}"].Text = categoryName;
                            }
                            else
                            {
                                // The label and red font mark rows whose category is blank or
                                // cannot be matched to a name.
                                worksheet.Range[$"B{i + 6}"].Text = "Chưa gán lĩnh vực";
                                worksheet.Range[$"B{i + 6}"].CellStyle.Font.Color = ExcelKnownColors.Red;
                            }
                            // Column order matches the per-unit sheet: the total in C,
                            // TotalDeleted in G and TotalDenied in H.
                            worksheet.Range[$"C{i + 6}"].Number = listData[i].TotalRecords;
                            worksheet.Range[$"C{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"C{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"D{i + 6}"].Number = listData[i].TotalDrafts;
                            worksheet.Range[$"D{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"D{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"E{i + 6}"].Number = listData[i].TotalEditorial;
                            worksheet.Range[$"E{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"E{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"F{i + 6}"].Number = listData[i].TotalApproved;
                            worksheet.Range[$"F{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"F{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"G{i + 6}"].Number = listData[i].TotalDeleted;
                            worksheet.Range[$"G{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"G{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"H{i + 6}"].Number = listData[i].TotalDenied;
                            worksheet.Range[$"H{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"H{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            sum = sum + listData[i].TotalRecords;
                        }
                        // Written with no space after the colon, unlike the per-unit sheet's total
                        // line.
                        worksheet.Range["F3"].Text = $"Tổng số phản ánh:{sum}";
                        worksheet.Range["F3"].CellStyle = styleFontTimesNewRoman;
                    }
                    // Footer rows are counted from listData.Count. With 2 categories the data
                    // takes rows 6 and 7 and the signature block takes rows 10 to 12.
                    DateTime dateTime = DateTime.Now;
                    worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Merge();
                    worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Text = $"Bình Mộc, ngày {dateTime:dd} tháng {dateTime:MM} năm {dateTime.Year}";
                    worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Merge();
                    worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Text = $"Người xuất báo cáo";
                    worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Merge();
                    worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Text = userFullName;
                    worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle = styleFontTimesNewRoman;
                    worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle = styleFontTimesNewRoman;
                    worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle = styleFontTimesNewRoman;
                    worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.Font.Bold = true;
                    worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.Font.Bold = true;
                    worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                }
            }
            catch (Exception)
            {
                // The null return hides the exception from the caller. The working copy is still
                // removed, after both the engine and its stream are disposed.
                excelEngine.Dispose();
                fileStream.Dispose();
                File.Delete(newFilePath);
                return null;
            }

            // Reached only when the try completed, so the saved workbook always contains the
            // filled sheet.
            workbook.SaveAs(memoryStream);
            excelEngine.Dispose();
            fileStream.Dispose();
            File.Delete(newFilePath);
            return memoryStream;
        }
        /// <summary>
        /// Xuất thống kê theo trạng thái
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="userFullName"></param>
        /// <param name="querymodel"></param>
        /// <returns></returns>
        public MemoryStream ExportExcelsStatisticalByStatus(Guid applicationId, string userFullName, FeedbackQueryModel querymodel)
        {
            // Runs synchronously because the status labels come from the switch below, so no
            // lookup list has to be loaded. ToList runs the status folding once and holds one
            // entry per distinct status after folding.
            var listData = GetAllStatisticalByStatus(applicationId, querymodel).ToList();
            var memoryStream = new MemoryStream();
            // Đường dẫn template
            string varWebRootPath = _environment.WebRootPath;
            // Uses the per-status template; the Guid suffix keeps each working copy separate.
            var templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_thong_ke_phan_anh_theo_trang_thai.xlsx");
            // Đường dẫn file mới
            var newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_thong_ke_phan_anh_theo_trang_thai_virtual_{Guid.NewGuid()}.xlsx");
            // Copy tạo file mới dựa theo template
            File.Copy(templateFilePath, newFilePath, true);
            // Khởi tạo excel engine
            var excelEngine = new ExcelEngine();
            excelEngine.Excel.DefaultVersion = ExcelVersion.Xlsx;
            FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
            // Mở file mới từ file mới
            IWorkbook workbook = excelEngine.Excel.Workbooks.Open(fileStream);
            try
            {
                // Get worksheet from workbook
                IWorksheet worksheet = workbook.Worksheets[0];
                // Both styles are created once for this workbook, and every status row shares
                // these two style objects.
                IStyle styleTableRow = CreateStyleTableRow(workbook);
                IStyle styleFontTimesNewRoman = CreateStyleFontTimesNewRoman(workbook);
                // Tiêu đề
                worksheet.Range["A1"].Text = querymodel.FromDate != null && querymodel.ToDate != null ? $"THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO TRẠNG THÁI TỪ NGÀY {querymodel.FromDate.Value:dd/MM/yyyy} ĐẾN NGÀY {querymodel.ToDate.Value:dd/MM/yyyy} " : "THỐNG KÊ SỐ LƯỢNG PHẢN ÁNH THEO TRẠNG THÁI  ";
                // The title goes to A1 here, not B1 as in the other exports.
                worksheet.Range["A1"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range["A1"].CellStyle.Font.Bold = true;
                // With no records the table, the total and the signature block are all skipped,
                // which leaves only the title on the template.
                if (listData != null && listData.Any())
                {
                    // The total is the sum of group sizes. It equals the number of loaded records,
                    // because every record lands in exactly one status group.
                    int sum = 0;
                    for (var i = 0; i < listData.Count; i++)
                    {
                        worksheet.Range[$"A{i + 6}"].Number = i + 1;
                        worksheet.Range[$"A{i + 6}"].CellStyle = styleTableRow;
                        worksheet.Range[$"A{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;// Center text in column A
                        sum = sum + listData[i].TotalRecords;
                        // Only the five folded statuses get labels. A group with any other
                        // StatusObj keeps a blank name cell but still gets its count in column C.
                        switch (listData[i].StatusObj)
                        {
                            case StatusEnum.NotProcessedYet:
                                worksheet.Range[$"B{i + 6}"].Text = "Chờ xử lý";
                                break;
                            case StatusEnum.InProcessing:
                                worksheet.Range[$"B{i + 6}"].Text = "Đang xử lý";
                                break;
                            case StatusEnum.Editorial:
                                worksheet.Range[$"B{i + 6}"].Text = "Đã xử lý";
                                break;
                            case StatusEnum.Refuse:
                                worksheet.Range[$"B{i + 6}"].Text = "Đã hủy";
                                break;
                            case StatusEnum.Deleted:
                                worksheet.Range[$"B{i + 6}"].Text = "Đã xóa";
                                break;
                        }
                        worksheet.Range[$"B{i + 6}"].CellStyle = styleTableRow;
                        worksheet.Range[$"B{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                        worksheet.Range[$"C{i + 6}"].Number = listData[i].TotalRecords;
                        worksheet.Range[$"C{i + 6}"].CellStyle = styleTableRow;
                        worksheet.Range[$"C{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    }
                    // Unlike in the other exports, C3 keeps the template's own style.
                    worksheet.Range["C3"].Text = $"Tổng số phản ánh: {sum}";
                    DateTime dateTimeExportEnd = DateTime.Now;
                    // The signature block uses fixed rows 12 to 14 instead of following the data.
                    // Data rows 6 to 11 stay clear of it, so it sits below the table for up to six
                    // groups; from a seventh group on, the table reaches row 12.
                    worksheet.Range["C12"].Text = $"Bình Mộc, ngày {dateTimeExportEnd:dd} tháng {dateTimeExportEnd:MM} năm {dateTimeExportEnd.Year}";
                    worksheet.Range["C12"].CellStyle = styleFontTimesNewRoman;
                    worksheet.Range["C12"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    worksheet.Range["C13"].Text = "Người xuất báo cáo";
                    // C13 is set only to bold and centred, without the Times New Roman style given
                    // to C12 and C14.
                    worksheet.Range["C13"].CellStyle.Font.Bold = true;
                    worksheet.Range["C13"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    worksheet.Range["C14"].Text = userFullName;
                    worksheet.Range["C14"].CellStyle = styleFontTimesNewRoman;
                    worksheet.Range["C14"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                    worksheet.Range["C14"].CellStyle.Font.Bold = true;
                }

            }
            catch (Exception)
            {
                // Same cleanup order as the success path: the engine, then the stream, then the
                // working copy.
                excelEngine.Dispose();
                fileStream.Dispose();
                File.Delete(newFilePath);
                return null;
            }

            workbook.SaveAs(memoryStream);
            excelEngine.Dispose();
            fileStream.Dispose();
            File.Delete(newFilePath);
            return memoryStream;
        }
        /// <summary>
        /// Xuất thống kê theo đơn vị, lĩnh vực, trạng thái theo queryModel
        /// </summary>
        /// <param name="applicationId"></param>
        /// <param name="userFullName"></param>
        /// <param name="queryModel"></param>
        /// <param name="typeReport"></param>
        /// <returns></returns>
        public async Task<MemoryStream> ExportExcelsReport(Guid applicationId, string userFullName, FeedbackQueryModel queryModel, string typeReport)
        {
            // Lists raw records, not groups: each record becomes one row, in the order the
            // feedback service returns them.
            var listData = _feedbackService.ListAllAsync(applicationId, queryModel).ToList();
            var memoryStream = new MemoryStream();
            // Đường dẫn template
            string varWebRootPath = _environment.WebRootPath;
            // The paths and labels start empty and are set by the typeReport match below.
            // string.Equals is ordinal and case-sensitive, so "object" matches none of the three
            // branches.
            string templateFilePath = "";
            string newFilePath = "";
            // ObjectName is the heading word used in the title; ColumnTypeStatus is the column
            // letter that receives the status label.
            string ObjectName = "";
            string ColumnTypeStatus = "";
            if (typeReport.Equals("Object"))
            {
                templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_bao_cao_phan_anh_theo_don_vi.xlsx");
                newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_bao_cao_phan_anh_theo_don_vi_virtual_{Guid.NewGuid()}.xlsx");
                ObjectName = "ĐƠN VỊ";
                ColumnTypeStatus = "I";
            }
            else if (typeReport.Equals("Category"))
            {
                templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_bao_cao_phan_anh_theo_linh_vuc.xlsx");
                newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_bao_cao_phan_anh_theo_linh_vuc_virtual_{Guid.NewGuid()}.xlsx");
                ObjectName = "LĨNH VỰC";
                ColumnTypeStatus = "I";
            }
            else if (typeReport.Equals("Status"))
            {
                templateFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", "Template_bao_cao_phan_anh_theo_trang_thai.xlsx");
                // This working file name has a dot before "virtual" where the other two use an
                // underscore. The Guid still keeps it unique.
                newFilePath = Path.Combine(varWebRootPath, "ExcelTemplate", $"Template_bao_cao_phan_anh_theo_trang_thai.virtual_{Guid.NewGuid()}.xlsx");
                ObjectName = "TRẠNG THÁI";
                ColumnTypeStatus = "J";
            }
            // Copy tạo file mới dựa theo template
            File.Copy(templateFilePath, newFilePath, true);
            // Khởi tạo excel engine
            var excelEngine = new ExcelEngine();
            excelEngine.Excel.DefaultVersion = ExcelVersion.Xlsx;
            FileStream fileStream = new FileStream(newFilePath, FileMode.Open);
            // Mở file mới từ file mới
            IWorkbook workbook = excelEngine.Excel.Workbooks.Open(fileStream);
            try
            {
                // Get worksheet from workbook
                IWorksheet worksheet = workbook.Worksheets[0];
                IStyle styleTableRow = CreateStyleTableRow(workbook);
                IStyle styleFontTimesNewRoman = CreateStyleFontTimesNewRoman(workbook);
                // The sum is declared outside the non-empty branch, so H3 can print 0 for an empty
                // result.
                int sum = 0;
                // Tiêu đề
                worksheet.Range["B1"].Text = queryModel.FromDate != null && queryModel.ToDate != null ? $"BÁO CÁO PHẢN ÁNH THEO {ObjectName} TỪ NGÀY {queryModel.FromDate.Value:dd/MM/yyyy} ĐẾN NGÀY {queryModel.ToDate.Value:dd/MM/yyyy} " : "BÁO CÁO PHẢN ÁNH THEO " + ObjectName;
                worksheet.Range["B1"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range["B1"].CellStyle.Font.Bold = true;
                // Only this export centres the title cell.
                worksheet.Range["B1"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                if (listData != null)
                {
                    if (listData.Count > 0)
                    {
                        // Both lookup lists are loaded whatever the typeReport is. The Status
                        // report needs both, and the other two reports need one each.
                        IEnumerable<BaseCategoryEntity> listOrganization = await _baseCategoryService.ListAllAsync(applicationId, OrganizationType);
                        IEnumerable<BaseCategoryEntity> listAllCategory = await _baseCategoryService.ListAllAsync(applicationId, CategoryType);
                        // Rows start at 6 as in the statistics sheets, so 4 records fill rows 6 to
                        // 9.
                        for (var i = 0; i < listData.Count; i++)
                        {
                            worksheet.Range[$"A{i + 6}"].Number = i + 1;
                            worksheet.Range[$"A{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"A{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;// Center text in column A
                            // A null Subject leaves the cell empty.
                            worksheet.Range[$"B{i + 6}"].Text = listData[i].Subject;
                            worksheet.Range[$"B{i + 6}"].CellStyle = styleTableRow;
                            // Columns B, C and D are widened to 40, 45 and 50 so the subject,
                            // content and address text wraps inside the table style, which has
                            // WrapText set.
                            worksheet.Range[$"B{i + 6}"].ColumnWidth = 40d;
                            worksheet.Range[$"C{i + 6}"].Text = listData[i].Content;
                            worksheet.Range[$"C{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"C{i + 6}"].ColumnWidth = 45d;
                            // Takes the first metadata entry whose FieldName is "Location" and
                            // writes its FieldValues as they are. If MetadataContentObjs itself is
                            // null, FirstOrDefault throws and the export returns null.
                            var locationField = listData[i].MetadataContentObjs.FirstOrDefault(x => x.FieldName == "Location")?.FieldValues; // lấy địa chỉ
                            if (locationField != null)
                            {
                                worksheet.Range[$"D{i + 6}"].Text = locationField;
                            }
                            else
                            {
                                // A missing Location entry writes an empty string, and the cell
                                // still takes the table style set next.
                                worksheet.Range[$"D{i + 6}"].Text = "";
                            }
                            worksheet.Range[$"D{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"D{i + 6}"].ColumnWidth = 50d;
                            // A null CreatedOnDate leaves column E without text; dates are shown
                            // as day/month/year.
                            worksheet.Range[$"E{i + 6}"].Text = listData[i].CreatedOnDate?.ToString("dd/MM/yyyy");
                            worksheet.Range[$"E{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"E{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"F{i + 6}"].Text = listData[i].UserFullname;
                            worksheet.Range[$"F{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"F{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"G{i + 6}"].Text = listData[i].Username;
                            worksheet.Range[$"G{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"G{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            // Column H carries the unit name for Object reports and the category
                            // name for Category reports.
                            if (typeReport.Equals("Object") || typeReport.Equals("Category"))
                            {
                                if (typeReport.Equals("Object"))
                                {
                                    if (!string.IsNullOrWhiteSpace(listData[i].ObjectId))
                                    {
                                        // A name missing from the lookup leaves H blank for that
                                        // row, unlike the statistics exports, which print a red
                                        // label.
                                        worksheet.Range[$"H{i + 6}"].Text = listOrganization.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].ObjectId))?.Name;
                                    }
                                    else
                                    {
                                        worksheet.Range[$"H{i + 6}"].Text = "";
                                    }
                                }
                                else if (typeReport.Equals("Category"))
                                {
                                    if (!string.IsNullOrWhiteSpace(listData[i].Category))
                                    {
                                        worksheet.Range[$"H{i + 6}"].Text = listAllCategory.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].Category))?.Name;
                                    }
                                    else
                                    {
                                        worksheet.Range[$"H{i + 6}"].Text = "";
                                    }
                                }
                                else
                                {
                                    worksheet.Range[$"H{i + 6}"].Text = "";
                                }
                            }
                            else if (typeReport.Equals("Status"))
                            {
                                // Status reports fill both H (category) and I (unit), and each
                                // value is parsed as a Guid when it is not blank.
                                if (!string.IsNullOrWhiteSpace(listData[i].Category))
                                {
                                    worksheet.Range[$"H{i + 6}"].Text = listAllCategory.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].Category))?.Name;
                                }
                                else
                                {
                                    worksheet.Range[$"H{i + 6}"].Text = "";
                                }
                                if (!string.IsNullOrWhiteSpace(listData[i].ObjectId))
                                {
                                    worksheet.Range[$"I{i + 6}"].Text = listOrganization.FirstOrDefault(x => x.Id == Guid.Parse(listData[i].ObjectId))?.Name;
                                }
                                else
                                {
                                    worksheet.Range[$"I{i + 6}"].Text = "";
                                }
                                worksheet.Range[$"I{i + 6}"].CellStyle = styleTableRow;
                            }
                            // This switch maps the paired statuses straight to a shared label,
                            // without the folding the status statistics do first, so a Processed
                            // record reads "Đã xử lý" like an Editorial one. Any status not listed
                            // leaves the cell blank.
                            switch (listData[i].StatusObj)
                            {
                                case StatusEnum.NotProcessedYet:
                                    worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].Text = "Chờ xử lý";
                                    break;
                                case StatusEnum.InProcessing:
                                case StatusEnum.QuotedSolvedFeedback:
                                    worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].Text = "Đang xử lý";
                                    break;
                                case StatusEnum.Editorial:
                                case StatusEnum.Processed:
                                    worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].Text = "Đã xử lý";
                                    break;
                                case StatusEnum.Refuse:
                                case StatusEnum.Removed:
                                    worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].Text = "Đã hủy";
                                    break;
                                case StatusEnum.Deleted:
                                    worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].Text = "Đã xóa";
                                    break;
                            }
                            worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].CellStyle = styleTableRow;
                            worksheet.Range[$"{ColumnTypeStatus}{i + 6}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                            worksheet.Range[$"H{i + 6}"].CellStyle = styleTableRow;
                            // Set to the record count on every pass, so after the loop it equals
                            // listData.Count; with no records it stays 0.
                            sum = listData.Count;
                        }
                    }
                    // H3 gets the total for every report type, including empty results.
                    worksheet.Range["H3"].Text = $"Tổng số phản ánh: {sum}";
                    worksheet.Range["H3"].CellStyle = styleFontTimesNewRoman;
                }
                // The signature block follows the same listData.Count + 8 to + 10 rule as the
                // statistics exports and spans columns E and F, so 4 records put it in rows 12 to
                // 14.
                DateTime dateTime = DateTime.Now;
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Merge();
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].Text = $"Bình Mộc, ngày {dateTime:dd} tháng {dateTime:MM} năm {dateTime.Year}";
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Merge();
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].Text = $"Người xuất báo cáo";
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Merge();
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].Text = userFullName;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle = styleFontTimesNewRoman;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.Font.Bold = true;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.Font.Bold = true;
                worksheet.Range[$"E{listData.Count + 8}:F{listData.Count + 8}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                worksheet.Range[$"E{listData.Count + 9}:F{listData.Count + 9}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
                worksheet.Range[$"E{listData.Count + 10}:F{listData.Count + 10}"].CellStyle.HorizontalAlignment = ExcelHAlign.HAlignCenter;
            }
            catch (Exception)
            {
                // Any failure while filling rows, including one from a single malformed record,
                // discards the whole report and returns null.
                excelEngine.Dispose();
                fileStream.Dispose();
                File.Delete(newFilePath);
                return null;
            }
            // Saving happens after the try, so only a completely filled sheet is ever written to
            // the stream.
            workbook.SaveAs(memoryStream);
            excelEngine.Dispose();
            fileStream.Dispose();
            File.Delete(newFilePath);
            return memoryStream;
        }

        // Tạo syte cho bảng
        private static IStyle CreateStyleTableRow(IWorkbook workbook)
        {
            // Adds a named style to the workbook. Each export opens a fresh copy of its template
            // and calls this once, so "TableRow" is added once per workbook.
            IStyle styleTableRow = workbook.Styles.Add("TableRow");
            // Thin borders on all four edges draw the table grid. WrapText and vertical centring
            // let long text wrap within the fixed column widths.
            styleTableRow.Borders[ExcelBordersIndex.EdgeLeft].LineStyle = ExcelLineStyle.Thin;
            styleTableRow.Borders[ExcelBordersIndex.EdgeTop].LineStyle = ExcelLineStyle.Thin;
            styleTableRow.Borders[ExcelBordersIndex.EdgeRight].LineStyle = ExcelLineStyle.Thin;
            styleTableRow.Borders[ExcelBordersIndex.EdgeBottom].LineStyle = ExcelLineStyle.Thin;
            styleTableRow.Font.FontName = "Times New Roman";
            styleTableRow.WrapText = true;
            styleTableRow.VerticalAlignment = ExcelVAlign.VAlignCenter;
            styleTableRow.Font.Size = 11;
            return styleTableRow;
        }
        // tạo style Font chử Times New Roman
        private static IStyle CreateStyleFontTimesNewRoman(IWorkbook workbook)
        {
            // Named "FontTimesNewRoman". The title, total and signature cells use it, and callers
            // then set bold and alignment on the cell style where needed.
            IStyle styleFontTimesNewRoman = workbook.Styles.Add("FontTimesNewRoman");
            styleFontTimesNewRoman.Font.FontName = "Times New Roman";
            styleFontTimesNewRoman.Font.Size = 11;
            return styleFontTimesNewRoman;
        }
    }
}
