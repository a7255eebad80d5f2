/*
 * Builds a map from each SendType value to its SendConfigAttribute, which is read by reflection
 * from the enum field. Each attribute's URL is first passed to UpdateUrl with the cash register
 * and registration id placeholders and their configured values.
 */
using System.Linq;
using System.Reflection;

namespace Resto.Front.Api.DalneNex.Service.Project;

/// <inheritdoc />
internal class SendConfigAttributeCache : ISendConfigAttributeCache
{
    private IPluginCashRegisterSettings _pluginCashRegisterSettings;

    private const string _cashRegisterIdPlaceholder = "{cash_register_id}";
    private const string _registrationIdPlaceholder = "{registration_id}";

    /// <summary>
    /// The map stays empty until InitializationCache runs. Values without the attribute never get
    /// an entry.
    /// </summary>
    public Dictionary<SendType, SendConfigAttribute> Cache { get; private set; } = new();

    public SendConfigAttributeCache(IPluginCashRegisterSettings pluginCashRegisterSettings)
    {
        _pluginCashRegisterSettings = pluginCashRegisterSettings;
    }

    /// <inheritdoc />
    public void InitializationCache()
    {
        var attributes = new Dictionary<SendType, SendConfigAttribute>();
        var sendTypes = Enum.GetValues(typeof(SendType));
        foreach (SendType sendType in sendTypes)
        {
            var attr = sendType.GetType().GetField(sendType.ToString())?
                .GetCustomAttributes(typeof(SendConfigAttribute), false).FirstOrDefault();
            if (attr is not SendConfigAttribute sendConfigAttribute)
            {
                continue;
            }

            sendConfigAttribute.UpdateUrl(_cashRegisterIdPlaceholder, _pluginCashRegisterSettings.CashRegisterIdSettings.Value);
            sendConfigAttribute.UpdateUrl(_registrationIdPlaceholder, _pluginCashRegisterSettings.RegistrationIdSettings.Value);
            attributes.Add(sendType, sendConfigAttribute);
        }
        // The map is filled locally and then swapped in as a whole, so a reader of Cache sees
        // either the previous map or the complete new one.
        Cache = attributes;
    }
}
