/*
 * Exposes the static PluginContext services as virtual instance properties, so consumers depend on
 * IPluginContextWrapper, and each read goes to PluginContext at call time.
 */
using Resto.Front.Api.DalneNex.Interfaces;

namespace Resto.Front.Api.DalneNex.Service.Project
{
    internal class PluginContextWrapper : IPluginContextWrapper
    {
        public virtual ILog Log => PluginContext.Log;

        public virtual IOperationService Operation => PluginContext.Operations;

        public virtual IPluginIntegrationService Integration => PluginContext.Integration;

        public virtual INotificationService Notification => PluginContext.Notifications;
    }
}
