/*
 * Registers a Syncfusion license and adds the feedback statistics service to dependency injection,
 * so callers can resolve it.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using GALREVAN.BaseFeedback.ExtendBusiness;
using Syncfusion.Licensing;

namespace GALREVAN.BaseService.Business
{
    public static class ServiceCollectionExtensions
    {       
        public static IServiceCollection RegisterBaseFeedbackReportServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            // Runs on each call before any service registration; the configuration argument is not
            // read.
            SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");

            // A transient lifetime gives every resolution a new instance.
            services.AddTransient<IFeedbackStatisticsService, FeedbackStatisticsService>();
            return services;
        }
    }
}
