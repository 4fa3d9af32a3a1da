/*
 * Exposes the application's settings through a single property that can be both read and replaced.
 */
using Elmezo.Entity;




namespace Elmezo.Services.Interfaces
{
    public interface IAppConfigurationService
    {
        AppSettings AppSettings { get; set; }
    }
}
