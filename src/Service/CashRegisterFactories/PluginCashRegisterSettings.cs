/*
 * Holds the plugin's device settings: the fixed defaults offered to the host and the settings
 * currently applied, with typed accessors that find each setting by name. The defaults are the
 * public static setting fields, collected by reflection, plus payment types built from an enum and
 * tax items built from VAT rates in storage. Update and UpdateDeviceId replace the current state,
 * and each accessor reads from whatever list Update last stored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using Resto.Front.Api.Data.Device.Results;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Data.Payments;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Models.Vat;
using Resto.Front.Api.DalneNex.Resources;
using Resto.Front.Api.DalneNex.Service.Project;
using Resto.Front.Api.DalneNex.Service.Storages;

namespace Resto.Front.Api.DalneNex.Service.CashRegisterFactories
{
    internal sealed class PluginCashRegisterSettings : IPluginCashRegisterSettings
    {
        private readonly IStorage _storage;
        private readonly ILog _log;
        /// <summary>
        /// Every public static field of this class is picked up as a default setting by
        /// GetDefaultDeviceSettings, so any new one must be a DeviceSetting or the cast there
        /// fails.
        /// </summary>
        public static readonly DeviceStringSetting DefaultEndpointSetting = new DeviceStringSetting
        {
            Name = "EndpointSetting",
            Label = Language.EndpointSetting,
            Value = "https://vfapi.fiscal-service.example/",
            MaxLength = 50
        };
        public static readonly DeviceStringSetting DefaultClientIdSettings = new DeviceStringSetting
        {
            Name = "ClientIdSettings", Label = Language.ClientIdSettings, Value = String.Empty, MaxLength = 50
        };
        public static readonly DeviceStringSetting DefaultClientSecretSettings = new DeviceStringSetting
        {
            Name = "ClientSecretSettings", Label = Language.ClientSecretSettings, Value = String.Empty, MaxLength = 50
        };
        public static readonly DeviceStringSetting DefaultRegistrationIdSettings = new DeviceStringSetting
        {
            Name = "RegistrationIdSettings", Label = Language.RegistrationIdSettings, Value = String.Empty, MaxLength = 50
        };
        public static readonly DeviceStringSetting DefaultCashRegisterIdSettings = new DeviceStringSetting
        {
            Name = "CashRegisterIdSettings", Label = Language.CashRegisterIdSettings, Value = String.Empty, MaxLength = 50
        };
        public static readonly DeviceBooleanSetting DefaultShouldShowBanquetFullPrepaymentWarning = new DeviceBooleanSetting
        {
            Name = "ShouldShowBanquetFullPrepaymentWarningSettings",
            Label = Language.ShouldShowBanquetFullPrepaymentWarning,
            Value = true
        };
        public static readonly DeviceStringSetting DefaultNoPrintReceiptTemplateSettings = new DeviceStringSetting {Name = "NoPrintReceiptTemplate",
            Value = "NoPrint",
            Label = Language.NoPrintReceiptTemplateLabel ?? ""};

        /// <summary>
        /// Starts as the defaults, set in the constructor, so the accessors below work before the
        /// first Update.
        /// </summary>
        public DeviceSettings DeviceSettings { get; private set; }
        public Guid DeviceId { get; private set; }

        public PluginCashRegisterSettings(IPluginContextWrapper pluginContext, 
            IStorage storage)
        {
            _storage = storage;
            DeviceSettings = GetDefaultDeviceSettings(); 
            _log = pluginContext.Log;
        }   
        
        public void Update(DeviceSettings settings)
        {
            _log.StartMethod("settings is", settings);
            DeviceSettings = settings;
            _log.FinishMethod();
        }

        public void UpdateDeviceId(Guid newDeviceId)
        {
            _log.StartMethod("newDeviceId is", newDeviceId);
            DeviceId = newDeviceId;
            _log.FinishMethod();
        }

        /// <summary>
        /// Returns a new settings object on each call, but its Settings list holds the static field
        /// instances themselves rather than copies, and the tax items are read from storage at the
        /// time of the call.
        /// </summary>
        public CashRegisterSettings GetDefaultDeviceSettings()
        {
            var syrveFiscalRegisterSettings = new CashRegisterSettings
            {
                FactoryCode = GlobalConst.NamePlugin,
                Description = GlobalConst.NamePlugin,
                FriendlyName = GlobalConst.NamePlugin,
                Settings = typeof(PluginCashRegisterSettings).GetFields(BindingFlags.Static | BindingFlags.Public)
                    .Select(info => (DeviceSetting) info.GetValue(null)).ToList(),
                FiscalRegisterPaymentTypes = GetPaymentTypes(),
                FiscalRegisterTaxItems = GetTaxes()
            };
            
            return syrveFiscalRegisterSettings;
        }
        
        /// <summary>
        /// Each accessor returns null when the current settings have no entry with that name, and
        /// throws if the entry is of another setting type.
        /// </summary>
        public DeviceStringSetting EndpointSetting => GetSetting<DeviceStringSetting>("EndpointSetting");
        public DeviceStringSetting ClientIdSettings => GetSetting<DeviceStringSetting>("ClientIdSettings");
        public DeviceStringSetting ClientSecretSettings => GetSetting<DeviceStringSetting>("ClientSecretSettings");
        public DeviceStringSetting RegistrationIdSettings => GetSetting<DeviceStringSetting>("RegistrationIdSettings");
        public DeviceStringSetting CashRegisterIdSettings => GetSetting<DeviceStringSetting>("CashRegisterIdSettings");
        public DeviceBooleanSetting ShouldShowBanquetFullPrepaymentWarningSettings => GetSetting<DeviceBooleanSetting>("ShouldShowBanquetFullPrepaymentWarningSettings");
        /// <summary>
        /// The name looked up here is NoPrintReceiptTemplate, without the Settings suffix the other
        /// names carry.
        /// </summary>
        public DeviceStringSetting NoPrintReceiptTemplateSettings => GetSetting<DeviceStringSetting>("NoPrintReceiptTemplate");

        /// <summary>
        /// Builds one payment type per member of PaymentTypeKind. Id is the member's numeric value
        /// as text, so a member with value 2 gets Id "2". Name is the localized resource keyed by
        /// the member name, falling back to the member name when the current UI culture has no
        /// resource for it.
        /// </summary>
        private List<FiscalRegisterPaymentType> GetPaymentTypes()
        {
            var paymentTypes = new List<FiscalRegisterPaymentType>();
            var names = Enum.GetNames(typeof(PaymentTypeKind));
            foreach (var name in names)
            {
                // The names come from the same enum, so this parse does not fail.
                Enum.TryParse(name, out PaymentTypeKind currentPayment);
                var currentName = Language.ResourceManager.GetString(currentPayment.ToString(), CultureInfo.CurrentUICulture);
                if (string.IsNullOrEmpty(currentName))
                {
                    currentName = currentPayment.ToString();
                }
                paymentTypes.Add(new FiscalRegisterPaymentType
                {
                    Id = ((int)currentPayment).ToString(), 
                    Name = currentName
                });
            }
            
            return paymentTypes;
        }

        private List<FiscalRegisterTaxItem> GetTaxes()
        {
            var vatRateEntity = _storage.GetVatRateEntity();

            // Without a saved VAT entity the host still gets one placeholder tax item, with code
            // -1 and a zero rate, whose name says taxes could not be received.
            if (vatRateEntity == null)
            {
                return new List<FiscalRegisterTaxItem>(1)
                {
                    new FiscalRegisterTaxItem("-1", true, false, 0M, "Unable to receive taxes")
                };
            }
            
            var taxItems = new List<FiscalRegisterTaxItem>();
            var items = vatRateEntity?.Items ?? new List<VatItem>();
            foreach (var item in items)
            {
                // The display name is the description and the rate joined by a colon, so an item
                // described as Standard with RatePercent 20 becomes "Standard: 20%".
                var vatName = string.Join(": ",
                    item.Description,
                    $"{item.RatePercent}%");
                taxItems.Add(new FiscalRegisterTaxItem(item.Code, item.IsActive, false, item.RatePercent, vatName));
            }

            return taxItems;
        }
        
        private T GetSetting<T>(string name) where T: DeviceSetting => (T)DeviceSettings.Settings.FirstOrDefault(setting => setting.Name == name);
    }
}
