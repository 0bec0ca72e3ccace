using System.Text.Json;
using GALREVAN.BaseCategory.Business;
using GALREVAN.BaseFeedback.ExtendBusiness;
using GALREVAN.BaseFeedback.ExtendBusiness.ElraRia;
using GALREVAN.BaseFeedback.ExtendBusiness.Statistical.Models;
using GALREVAN.BaseService.Business.ViewModels;
using GALREVAN.BaseService.DB;
using GALREVAN.BaseService.Entities;
using GALREVAN.Framework.Services.Cache;
using Microsoft.EntityFrameworkCore;
using IFeedbackService = GALREVAN.BaseService.Business.IFeedbackService;

namespace GALREVAN.BaseFeedback.Example
{
    /// <summary>
    /// Starts the feedback module in an ASP.NET Core host and runs its jobs on an input file:
    /// dotnet run --project example -- &lt;input.json&gt; &lt;output folder&gt;
    /// </summary>
    public static class Program
    {
        public static async Task<int> Main(string[] args)
        {
            // Fewer than two arguments is a usage error and exits with 2, apart from the 1 that a
            // failed export gives.
            if (args.Length < 2)
            {
                Console.Error.WriteLine("usage: dotnet run --project example -- <input.json> <output folder>");
                return 2;
            }
            // Arguments after the input file and the output folder go to the host as command-line
            // configuration, such as the connection string. With exactly two arguments the host
            // gets an empty array.
            using var app = BuildHost(args[2..]);
            // Exits with 0 only when all six workbooks were written.
            return await RunAsync(app.Services, args[0], args[1], Console.Out) ? 0 : 1;
        }

        /// <summary>
        /// The host's part: the web root that holds ExcelTemplate/, the database created at start,
        /// and the module's services.
        /// </summary>
        public static WebApplication BuildHost(string[] args)
        {
            // Both roots are the program's own folder, not the working directory, so
            // wwwroot/ExcelTemplate is found wherever the command is started from.
            var builder = WebApplication.CreateBuilder(new WebApplicationOptions
            {
                Args = args,
                ContentRootPath = AppContext.BaseDirectory,
                WebRootPath = Path.Combine(AppContext.BaseDirectory, "wwwroot")
            });
            // The connection string is read from configuration under the name "BaseService".
            builder.Services.AddDbContext<BaseServiceDbContext>(x => x.UseSqlite(builder.Configuration.GetConnectionString("BaseService")));
            builder.Services.AddSingleton<ICacheService, CacheService>();
            builder.Services.AddScoped<IBaseCategoryService, BaseCategoryService>();
            // The alias at the top makes this the BaseService interface, so SaveAsync below runs
            // FeedbackElraRiaService.
            builder.Services.AddScoped<IFeedbackService, FeedbackElraRiaService>();
            builder.Services.RegisterBaseFeedbackReportServiceComponents(builder.Configuration);
            var app = builder.Build();
            using (var scope = app.Services.CreateScope())
            {
                // EnsureCreated builds the schema only when the database has none. It applies no
                // migrations and leaves an existing schema as it is.
                scope.ServiceProvider.GetRequiredService<BaseServiceDbContext>().Database.EnsureCreated();
            }
            return app;
        }

        /// <summary>
        /// Stores the input's categories and saves its reports, prints the reports and the three
        /// statistics, and writes the six workbooks. Returns false when an export failed.
        /// </summary>
        public static async Task<bool> RunAsync(IServiceProvider services, string inputPath, string outputFolder, TextWriter output)
        {
            // Case-insensitive names let camelCase keys in the file bind to these properties.
            var input = JsonSerializer.Deserialize<FeedbackInput>(File.ReadAllText(inputPath), new JsonSerializerOptions { PropertyNameCaseInsensitive = true });
            using var scope = services.CreateScope();
            var dataContext = scope.ServiceProvider.GetRequiredService<BaseServiceDbContext>();
            foreach (var category in input.Categories)
            {
                // The input's application Id overrides any Id the file gives a category.
                category.ApplicationId = input.ApplicationId;
                // A category already stored under the same Id is kept as it is, so the program can
                // run again on the same database.
                if (!dataContext.Categories.Any(x => x.Id == category.Id))
                {
                    dataContext.Categories.Add(category);
                }
            }
            // Categories are saved before the reports, so the units exist when the reports are
            // saved and routed.
            dataContext.SaveChanges();

            var feedbacks = await scope.ServiceProvider.GetRequiredService<IFeedbackService>().SaveAsync(input.ApplicationId, input.Feedbacks, Guid.Empty);
            output.WriteLine("Saved reports:");
            foreach (var feedback in feedbacks)
            {
                // TheStartRunsEveryJobOnTheSampleInput matches part of this line's text, so keep
                // its format.
                output.WriteLine($"  {feedback.Id} ObjectId={feedback.ObjectId} ObjectCode={feedback.ObjectCode} Status={feedback.StatusObj} Processes=[{string.Join(" | ", feedback.FeedbackProcesses.Select(x => x.Content))}]");
            }

            var statistics = scope.ServiceProvider.GetRequiredService<IFeedbackStatisticsService>();
            var queryModel = new FeedbackQueryModel { FromDate = input.FromDate, ToDate = input.ToDate };
            output.WriteLine("By unit:");
            foreach (var item in statistics.GetAllStatisticalByObject(input.ApplicationId, queryModel))
            {
                // Reports with no unit form a group with a null ObjectId.
                output.WriteLine($"  {item.ObjectId ?? "(none)"}: {Counts(item)}");
            }
            output.WriteLine("By subject field:");
            foreach (var item in statistics.GetAllStatisticalByCategory(input.ApplicationId, queryModel))
            {
                output.WriteLine($"  {item.Category ?? "(none)"}: {Counts(item)}");
            }
            output.WriteLine("By status:");
            foreach (var item in statistics.GetAllStatisticalByStatus(input.ApplicationId, queryModel))
            {
                output.WriteLine($"  {item.StatusObj}: {item.TotalRecords}");
            }

            Directory.CreateDirectory(outputFolder);
            // The array is filled in full, so every export runs and is reported even after an
            // earlier one failed.
            var written = new[]
            {
                Write(output, outputFolder, "statistics-by-unit.xlsx", await statistics.ExportExcelStatisticalByObject(input.ApplicationId, input.UserFullName, queryModel)),
                Write(output, outputFolder, "statistics-by-subject-field.xlsx", await statistics.ExportExelsStatisticalByCategory(input.ApplicationId, input.UserFullName, queryModel)),
                Write(output, outputFolder, "statistics-by-status.xlsx", statistics.ExportExcelsStatisticalByStatus(input.ApplicationId, input.UserFullName, queryModel)),
                Write(output, outputFolder, "report-by-unit.xlsx", await statistics.ExportExcelsReport(input.ApplicationId, input.UserFullName, queryModel, "Object")),
                Write(output, outputFolder, "report-by-subject-field.xlsx", await statistics.ExportExcelsReport(input.ApplicationId, input.UserFullName, queryModel, "Category")),
                Write(output, outputFolder, "report-by-status.xlsx", await statistics.ExportExcelsReport(input.ApplicationId, input.UserFullName, queryModel, "Status"))
            };
            // False when at least one export gave no workbook.
            return written.All(x => x);
        }

        private static string Counts(BaseFeedbackStatistical item)
        {
            return $"total {item.TotalRecords}, waiting {item.TotalDrafts}, in processing {item.TotalEditorial}, processed {item.TotalApproved}, deleted {item.TotalDeleted}, refused {item.TotalDenied}";
        }

        /// <summary>
        /// A null stream means the export failed, and no file is written for it.
        /// </summary>
        private static bool Write(TextWriter output, string outputFolder, string fileName, MemoryStream workbook)
        {
            if (workbook == null)
            {
                output.WriteLine($"{fileName}: export failed");
                return false;
            }
            var path = Path.Combine(outputFolder, fileName);
            // ToArray copies the whole buffer, whatever the stream's position is.
            File.WriteAllBytes(path, workbook.ToArray());
            output.WriteLine(path);
            return true;
        }

        private class FeedbackInput
        {
            public Guid ApplicationId { get; set; }

            public string UserFullName { get; set; }

            public DateTime? FromDate { get; set; }

            public DateTime? ToDate { get; set; }

            /// <summary>
            /// A key missing from the file leaves the list empty.
            /// </summary>
            public List<BaseCategoryEntity> Categories { get; set; } = new List<BaseCategoryEntity>();

            public List<FeedbackEntity> Feedbacks { get; set; } = new List<FeedbackEntity>();
        }
    }
}
