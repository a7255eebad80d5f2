using System.Linq;
using System.Reflection;

namespace Resto.Front.Api.DalneNex.Service.Project;

/// <inheritdoc />
internal class SendConfigAttributeCache : ISendConfigAttributeCache
{
    private IPluginCashRegisterSettings _pluginCashRegisterSettings;

    private const string _cash_register_id = "{cash_register_id}";
    private const string _registration_id = "{registration_id}";

    public Dictionary<SendType, SendConfigAttribute> Cache { get; private set; } = new();

    public SendConfigAttributeCache(IPluginCashRegisterSettings pluginCashRegisterSettings)
    {
        _pluginCashRegisterSettings = pluginCashRegisterSettings;
    }

    /// <inheritdoc />
    public void InitializationCache()
    {
        // The dictionary is filled separately and assigned at the end, so Cache never holds a
        // half-built set.
        var attributes = new Dictionary<SendType, SendConfigAttribute>();
        var enumIntegerFormatValues = Enum.GetValues(typeof(SendType));
        foreach (SendType form in enumIntegerFormatValues)
        {
            var attr = form.GetType().GetField(form.ToString())?
                .GetCustomAttributes(typeof(SendConfigAttribute), false).FirstOrDefault();
            // Enum members without SendConfigAttribute get no entry, so lookups for them miss.
            if (attr is not SendConfigAttribute statusGet)
            {
                continue;
            }

            // Placeholders are replaced with settings read now; later settings changes need
            // another initialization.
            statusGet.UpdateUrl(_cash_register_id, _pluginCashRegisterSettings.CashRegisterIdSettings.Value);
            statusGet.UpdateUrl(_registration_id, _pluginCashRegisterSettings.RegistrationIdSettings.Value);
            attributes.Add(form, statusGet);
        }
        Cache = attributes;
    }
}
