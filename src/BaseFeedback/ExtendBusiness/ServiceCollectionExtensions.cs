/*
 * Registers the Syncfusion license and adds the feedback statistics service to dependency
 * injection, returning the same collection so calls can be chained.
 */
namespace GALREVAN.BaseFeedback.ExtendBusiness
{
    using Microsoft.Extensions.Configuration;
    using Microsoft.Extensions.DependencyInjection;
    using Syncfusion.Licensing;

    public static class ServiceCollectionExtensions
    {
        public static IServiceCollection RegisterBaseFeedbackReportServiceComponents(this IServiceCollection services, IConfiguration configuration)
        {
            // Runs on every call, before the service is registered.
            SyncfusionLicenseProvider.RegisterLicense(
                          "YOUR_SYNCFUSION_LICENSE_KEY");
            // Transient: each resolution creates a new instance.
            services.AddTransient<IFeedbackStatisticsService, FeedbackStatisticsService>();
            return services;
        }
    }
}
