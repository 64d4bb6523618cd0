/*
 * Connects a discovered BLE service to the app's characteristic view models.
 * ServiceDetailViewModel loads the service's characteristics into its CharacteristicListViewModel
 * and matches each one by UUID to a fixed slot. It then reads and parses the slot. The four
 * ZALLAZO slots also start updates and send every notification to the overridable Update. The
 * revision view models push the text they decode into static ConfigurationController settings.
 * Each one has a DemoMode that puts a CharacteristicZALLAZO built from fixed bytes into the slot,
 * so the same parsing runs without a device.
 */
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Models;
using Library_BLE_Xamarin.ViewModels.Parts;
using MvvmCross.Platform;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Threading.Tasks;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    /// <summary>
    /// Which Subscribe method is called decides which slots of characteristicListVM get filled on
    /// this instance.
    /// </summary>
    public class ServiceDetailViewModel : BaseViewModel
    {
        #region Properties
        public IService Service { get; set; }

        /// <summary>
        /// Id, IsPrimary and Name read through Service, which none of the Subscribe methods assign.
        /// They throw NullReferenceException until Service has been set.
        /// </summary>
        public Guid Id { get { return this.Service.Id; } }

        public bool IsPrimary { get { return this.Service.IsPrimary; } }

        public string Name { get { return this.Service.Name; } }

        public TimeSlotViewModel timeslot_filtration { get; set; }
        public TimeSlotViewModel timeslot_lights { get; set; }
        public TimeSlotViewModel timeslot_aux1 { get; set; }

        /// <summary>
        /// Created once in the constructor and never replaced, so every Subscribe call on this
        /// instance fills slots of the same list view model.
        /// </summary>
        public CharacteristicListViewModel characteristicListVM { get; private set; }
        #endregion Properties

        public ServiceDetailViewModel()
        {
            characteristicListVM = new CharacteristicListViewModel();

            timeslot_filtration = new TimeSlotViewModel();
            timeslot_lights = new TimeSlotViewModel();
            timeslot_aux1 = new TimeSlotViewModel();
        }

        /// <summary>
        /// Characteristics are matched by UUID text compared in lower case, so the configured
        /// strings may use any case. Any exception ends the loop and reaches the caller, which
        /// then rejects the device.
        /// </summary>
        public async Task SubscribeCharacteristicsZALLAZO(IService service)
        {
            try
            {
                await characteristicListVM.LoadCharacteristics(service);
                // A characteristic whose UUID matches no configured string is skipped, and a slot
                // with no match keeps its previous Characteristic. If two characteristics share a
                // UUID, the later one overwrites the slot.
                foreach (ICharacteristic charac in characteristicListVM.Characteristics)
                {
                    // Guid.ToString gives the hyphenated 8-4-4-4-12 form, so the configured
                    // strings must use that layout too; ToLower only removes differences of case.
                    // A null configured string throws NullReferenceException here.
                    if (charac.Id.ToString().ToLower() == ConfigurationController.ZALLAZO_CHARACTERISTIC_ONE_UUID_STRING.ToLower())
                    {
                        // The slot's Characteristic is assigned first because the handler on the
                        // following lines is attached through it. UpdateValues runs only after
                        // both awaits finish.
                        characteristicListVM.Characteristic1.Characteristic = charac;
                        await characteristicListVM.Characteristic1.ReadValueAsync();
                        await characteristicListVM.Characteristic1.StartUpdates(); //for events
                        // Nothing here detaches this handler. If the same ICharacteristic object
                        // is subscribed again, Update runs once per attachment on each
                        // notification.
                        characteristicListVM.Characteristic1.Characteristic.ValueUpdated += CharacteristicValueUpdated;
                        characteristicListVM.Characteristic1.UpdateValues();
                    }
                    else if (charac.Id.ToString().ToLower() == ConfigurationController.ZALLAZO_CHARACTERISTIC_TWO_UUID_STRING.ToLower())
                    {
                        characteristicListVM.Characteristic2.Characteristic = charac;
                        await characteristicListVM.Characteristic2.ReadValueAsync();
                        await characteristicListVM.Characteristic2.StartUpdates(); //for events
                        characteristicListVM.Characteristic2.Characteristic.ValueUpdated += CharacteristicValueUpdated;
                        characteristicListVM.Characteristic2.UpdateValues();
                    }
                    else if (charac.Id.ToString().ToLower() == ConfigurationController.ZALLAZO_CHARACTERISTIC_THREE_UUID_STRING.ToLower())
                    {
                        characteristicListVM.Characteristic3.Characteristic = charac;
                        await characteristicListVM.Characteristic3.ReadValueAsync();
                        await characteristicListVM.Characteristic3.StartUpdates(); //for events
                        characteristicListVM.Characteristic3.Characteristic.ValueUpdated += CharacteristicValueUpdated;
                        characteristicListVM.Characteristic3.UpdateValues();
                    }
                    else if (charac.Id.ToString().ToLower() == ConfigurationController.ZALLAZO_CHARACTERISTIC_FOUR_UUID_STRING.ToLower())
                    {
                        characteristicListVM.Characteristic4.Characteristic = charac;
                        await characteristicListVM.Characteristic4.ReadValueAsync();
                        await characteristicListVM.Characteristic4.StartUpdates(); //for events
                        characteristicListVM.Characteristic4.Characteristic.ValueUpdated += CharacteristicValueUpdated;
                        characteristicListVM.Characteristic4.UpdateValues();
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Fills only the MLDP slot. It starts updates without an initial read and attaches no
        /// ValueUpdated handler, so Update never runs from MLDP notifications. Errors reach the
        /// caller.
        /// </summary>
        public async Task SubscribeCharacteristicsMLDP(IService service)
        {
            try
            {
                await characteristicListVM.LoadCharacteristics(service);
                foreach (ICharacteristic charac in characteristicListVM.Characteristics)
                {
                    if (charac.Id.ToString().ToLower() == ConfigurationController.MLDP_DATA_PRIVATE_CHAR.ToLower())
                    {
                        characteristicListVM.CharacteristicMLDP.Characteristic = charac;
                        await characteristicListVM.CharacteristicMLDP.StartUpdates(); //for events
                        characteristicListVM.CharacteristicMLDP.UpdateValues();
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Revision strings are read once and not subscribed, so later changes on the device are
        /// not seen. Errors reach the caller.
        /// </summary>
        public async Task SubscribeCharacteristicsDeviceInfo(IService service)
        {
            try
            {
                await characteristicListVM.LoadCharacteristics(service);
                foreach (ICharacteristic charac in characteristicListVM.Characteristics)
                {
                    if (charac.Id.ToString().ToLower() == ConfigurationController.FIRMWARE_REVISION_STRING_CHAR.ToLower())
                    {
                        characteristicListVM.CharacteristicFirmwareRevision.Characteristic = charac;
                        await characteristicListVM.CharacteristicFirmwareRevision.ReadValueAsync();
                        characteristicListVM.CharacteristicFirmwareRevision.UpdateValues();
                    }
                    else if (charac.Id.ToString().ToLower() == ConfigurationController.HARDWARE_REVISION_STRING_CHAR.ToLower())
                    {
                        characteristicListVM.CharacteristicHardwareRevision.Characteristic = charac;
                        await characteristicListVM.CharacteristicHardwareRevision.ReadValueAsync();
                        characteristicListVM.CharacteristicHardwareRevision.UpdateValues();
                    }
                    else if (charac.Id.ToString().ToLower() == ConfigurationController.SOFTWARE_REVISION_STRING_CHAR.ToLower())
                    {
                        characteristicListVM.CharacteristicSoftwareRevision.Characteristic = charac;
                        await characteristicListVM.CharacteristicSoftwareRevision.ReadValueAsync();
                        characteristicListVM.CharacteristicSoftwareRevision.UpdateValues();
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// Fills the device-name slot by a single read, without notifications.
        /// </summary>
        public async Task SubscribeCharacteristicsDeviceName(IService service)
        {
            try
            {
                await characteristicListVM.LoadCharacteristics(service);
                foreach (ICharacteristic charac in characteristicListVM.Characteristics)
                {
                    if (charac.Id.ToString().ToLower() == ConfigurationController.DEVICE_NAME_CHAR.ToLower())
                    {
                        characteristicListVM.CharacteristicDeviceName.Characteristic = charac;
                        await characteristicListVM.CharacteristicDeviceName.ReadValueAsync();
                        characteristicListVM.CharacteristicDeviceName.UpdateValues();
                    }
                }
            }
            catch (Exception) { throw; }
        }

        /// <summary>
        /// All four ZALLAZO characteristics share this handler, so Update cannot tell which one
        /// changed.
        /// </summary>
        protected void CharacteristicValueUpdated(object sender, CharacteristicUpdatedEventArgs e)
        {
            Update();
        }

        /// <summary>
        /// Empty here, so notifications have no effect unless a subclass overrides this.
        /// </summary>
        public virtual void Update()
        {
        }

    }

    public class CharacteristicFirmwareRevisionViewModel : CharacteristicDetailViewModel
    {
        /// <summary>
        /// Replaces the slot's characteristic with one built from fixed bytes and parses it exactly
        /// as a device read would be.
        /// </summary>
        public override void DemoMode()
        {
            Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("302E32"));// 0.2
            this.UpdateValues();
        }
        public override void UpdateValues()
        {
            base.UpdateValues();
            try
            {
                // For BrioRCplus the text is taken as the firmware version; for any other hardware
                // it is taken as the display number.
                if (ConfigurationController.Hardware == Hardwares.BrioRCplus)
                {
                    // Invariant culture makes "." the decimal separator on any phone locale, so
                    // "0.2" gives 0.2 even where commas are used. Text that is not numeric throws
                    // FormatException, which leaves FirmwareVersion as it was and skips the
                    // toolbar rebuild.
                    ConfigurationController.FirmwareVersion = System.Convert.ToDouble(CharacteristicValueHexToAscii, CultureInfo.InvariantCulture);
                    MainController.MainPage.GenerateToolbarItems();
                }
                else
                {
                    // Drops the first character, so text "V12" stores "12". Empty text makes
                    // Remove throw, and the catch below handles it.
                    ConfigurationController.DisplayNumber = CharacteristicValueHexToAscii.Remove(0,1);
                }
            }
            catch (Exception excepFirm)
            {
                // A failed parse is only traced, and the ConfigurationController settings keep
                // their earlier values.
                Mvx.Trace("Error while UpdateValues: " + excepFirm.Message);
            }
        }
    }

    public class CharacteristicSoftwareRevisionViewModel : CharacteristicDetailViewModel
    {
        public override void DemoMode()
        {
            Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("303139"));
            this.UpdateValues();
        }
        public override void UpdateValues()
        {
            base.UpdateValues();
            try
            {
                // Only the first character is parsed, so text "2.5" gives 2. Empty text makes
                // Substring throw, and a non-digit first character throws FormatException; both
                // are caught below.
                ConfigurationController.SoftwareVersion = System.Convert.ToDouble(CharacteristicValueHexToAscii.Substring(0, 1), CultureInfo.InvariantCulture);
            }
            catch (Exception excSoft)
            {
                Mvx.Trace("Error while UpdateValues: " + excSoft.Message);
            }
        }
    }

    public class CharacteristicHardwareRevisionViewModel : CharacteristicDetailViewModel
    {
        public override void DemoMode()
        {
            Characteristic = new CharacteristicZALLAZO(FormulaController.StringToByteArray("31"));
            this.UpdateValues();
        }
        /// <summary>
        /// Only the base parsing runs, and nothing from the hardware revision reaches
        /// ConfigurationController.
        /// </summary>
        public override void UpdateValues()
        {
            base.UpdateValues();
        }
    }

}
