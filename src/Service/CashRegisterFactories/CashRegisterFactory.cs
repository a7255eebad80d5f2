/*
 * Builds the plugin's cash register for a device the host hands in, and keeps the shared settings
 * object, the VAT rates in storage and a guest-bill subscription in step with that device. Create
 * first points the settings at the new device and refreshes the attribute cache. It then fetches
 * VAT rates when a client id is set, swaps the point-of-sale subscription and returns a new cash
 * register built from the service provider. Dispose releases the last subscription.
 */
using System;
using System.Linq;
using Resto.Front.Api.Data.Device.Settings;
using Resto.Front.Api.Devices;
using Resto.Front.Api.DalneNex.Enums;
using Resto.Front.Api.DalneNex.Extension;
using Resto.Front.Api.DalneNex.Interfaces;
using Resto.Front.Api.DalneNex.Models.Vat;
using Resto.Front.Api.DalneNex.Service.CashRegisters;
using Resto.Front.Api.DalneNex.Service.Project;

namespace Resto.Front.Api.DalneNex.Service.CashRegisterFactories
{
    internal sealed class CashRegisterFactory : ICashRegisterFactory
    {        
        private ISendConfigAttributeCache _sendConfigAttributeCache;
        private readonly IPluginCashRegisterSettings _syrveCashRegisterSettings;
        private readonly IPluginContextWrapper _pluginContextWrapper;
        private readonly IServiceProvider _serviceProvider;
        private readonly IHttpSender _httpSender;
        private readonly IStorage _storage;
        
        /// <summary>
        /// Holds the subscription from the latest Create call; it is replaced on each call and
        /// released by Dispose.
        /// </summary>
        private IDisposable _disposableGuestBill;

        public CashRegisterFactory(
            IPluginContextWrapper pluginContextWrapper,
            IServiceProvider serviceProvider,  
            IPluginCashRegisterSettings cashRegisterSettings,
            IStorage storage,
            IHttpSender httpSender,
            ISendConfigAttributeCache sendConfigAttributeCache)
        {
            _sendConfigAttributeCache = sendConfigAttributeCache;
            // Computed once here, so its tax items come from whatever VAT entity storage held at
            // construction; rates saved later by Create are not reflected in this object.
            DefaultDeviceSettings = cashRegisterSettings.GetDefaultDeviceSettings();
            _syrveCashRegisterSettings = cashRegisterSettings;
            _pluginContextWrapper = pluginContextWrapper;
            _serviceProvider = serviceProvider;
            _httpSender = httpSender;
            _storage = storage;
        }

        public DeviceSettings DefaultDeviceSettings { get; private set; }

        public string FactoryCode => GlobalConst.NamePlugin;

        public string Description => GlobalConst.NamePlugin;

        public ICashRegister Create(Guid deviceId, CashRegisterSettings settings)
        {
            // Device id and settings are applied before the client-id check below, so that check
            // reads the values just passed in.
            _syrveCashRegisterSettings.UpdateDeviceId(deviceId);
            _syrveCashRegisterSettings.Update(settings);
            DefaultDeviceSettings.DeviceId = deviceId;
            _sendConfigAttributeCache.InitializationCache();

            if (!String.IsNullOrEmpty(_syrveCashRegisterSettings.ClientIdSettings.Value))
            {
                InitializationVat();
            }

            // Guest bills resolve to the point of sale whose cash register is this device; Single
            // throws if none or several match. The previous device's subscription is released first.
            _disposableGuestBill?.Dispose();
            _disposableGuestBill = _pluginContextWrapper.Notification.BillChequePosResolving.Subscribe(_ =>
            {
                return _pluginContextWrapper.Operation.GetHostTerminalPointsOfSale().Single(pos => pos.CashRegister.Id == deviceId);
            });

            return CashRegister.CreateNew(deviceId, _serviceProvider);
        }
        
        private void InitializationVat()
        {
            // Fetches rates with no request body and blocks until the result arrives. On failure
            // the error is logged and shown and nothing is saved, so storage keeps its earlier
            // rates, if any.
            var responseVatRates = _httpSender.SendAsync<VatRateResponse, string>(null, SendType.VatRates).Result;

            if (!responseVatRates.IsSuccessful)
            {
                _pluginContextWrapper.Log.DebugError("ERROR get vat. ErrorMessage",responseVatRates.ErrorMessage);
                _pluginContextWrapper.Operation.AddErrorMessage(responseVatRates.ErrorMessage, GlobalConst.NamePlugin, GlobalConst.TrialPeriod);
                
                return;
            }
            
            _storage.SaveVatRateEntity(responseVatRates);
        }

        public void Dispose()
        {
            _disposableGuestBill?.Dispose();
        }
    }
}
