/*
 * Registers hosted services in a service collection and runs them through the built provider.
 * StartHost calls Start in registration order, and StopHost calls Stop in the reverse order.
 */
namespace Resto.Front.Api.DalneNex.Extension;

internal static class AppHostExtension
{
    public static IServiceCollection AddHostedService<THostedService>(this IServiceCollection services)
        where THostedService : class, IHostedService
    {
        if (services == null)
        {
            throw new ArgumentNullException();
        }

        // TryAddEnumerable skips this registration when the same implementation type is already
        // registered as IHostedService, so a repeated call still starts it only once.
        services.TryAddEnumerable(ServiceDescriptor.Singleton<IHostedService, THostedService>());

        return services;
    }

    public static void StartHost(this IServiceProvider services)
    {
        foreach (var service in services.GetServices<IHostedService>())
        {
            service.Start();
        }
    }
    
    public static void StopHost(this IServiceProvider services)
    {
        foreach (var service in services.GetServices<IHostedService>().Reverse())
        {
            service.Stop();
        }
    }
}
