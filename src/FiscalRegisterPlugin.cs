using Resto.Front.Api.DalneNex.Resources;
using Resto.Front.Api.DalneNex.Service.Project;
using Resto.Front.Api.DalneNex.Service.Project.Infrastructure;

namespace Resto.Front.Api.DalneNex;

/// <summary>
/// The class the host constructs: it checks the licence, then builds the container, which
/// registers the plug-in's parts with the host.
/// </summary>
public sealed class FiscalRegisterPlugin : IFrontPlugin
{
    private readonly DIContainer _container;

    public FiscalRegisterPlugin()
    {
        if (LicenseValidator.IsTrialVersionExpired())
        {
            PluginContext.Operations.AddErrorMessage(Language.TrialVersionExpired, GlobalConst.NamePlugin, GlobalConst.TrialPeriod);
            return;
        }

        _container = new DIContainer();
    }

    public void Dispose()
    {
        _container?.Dispose();
    }
}
