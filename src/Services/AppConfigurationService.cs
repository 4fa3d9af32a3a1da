/*
 * Holds the app-wide AppSettings; it is null until something assigns it.
 */
using Elmezo.Entity;
using Elmezo.Services.Interfaces;

namespace Elmezo.Services
{
    public class AppConfigurationService : IAppConfigurationService
    {
        public AppSettings AppSettings { get; set; }
    }
}
