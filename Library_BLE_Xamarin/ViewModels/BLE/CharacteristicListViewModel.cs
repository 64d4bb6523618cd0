/*
 * Exposes the characteristic list of one Bluetooth LE service for binding, and owns one view model
 * for each known characteristic. All child view models are created in the constructor, so callers
 * can reach them before any device is connected. LoadCharacteristics replaces the whole list with
 * a new snapshot fetched from the service. Change notification comes only from SetProperty on
 * assignment, because the list itself is a plain List.
 */
using Plugin.BLE.Abstractions.Contracts;
using System;
using System.Collections.Generic;
using MvvmCross.Platform;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    public class CharacteristicListViewModel : BaseViewModel
    {

        IList<ICharacteristic> _characteristics;
        public IList<ICharacteristic> Characteristics { get { return _characteristics; } private set { SetProperty(ref _characteristics, value); } }

        /// <summary>
        /// The setters are public, so a consumer may swap these instances; the constructor
        /// guarantees each starts non-null.
        /// </summary>
        public Characteristic1ViewModel Characteristic1 { get; set; }
        public Characteristic2ViewModel Characteristic2 { get; set; }
        public Characteristic3ViewModel Characteristic3 { get; set; }
        public Characteristic4ViewModel Characteristic4 { get; set; }
        
        public CharacteristicDetailViewModel CharacteristicMLDP { get; private set; }
        public CharacteristicFirmwareRevisionViewModel CharacteristicFirmwareRevision { get; private set; }
        public CharacteristicHardwareRevisionViewModel CharacteristicHardwareRevision { get; private set; }
        public CharacteristicSoftwareRevisionViewModel CharacteristicSoftwareRevision { get; private set; }
        public CharacteristicDetailViewModel CharacteristicDeviceName { get; private set; }
        

        /// <summary>
        /// Every child is built eagerly, so no property is null after construction.
        /// CharacteristicMLDP and CharacteristicDeviceName are two separate instances of the same
        /// detail type.
        /// </summary>
        public CharacteristicListViewModel()
        {
            Characteristic1 = new Characteristic1ViewModel();
            Characteristic2 = new Characteristic2ViewModel();
            Characteristic3 = new Characteristic3ViewModel();
            Characteristic4 = new Characteristic4ViewModel();

            CharacteristicMLDP = new CharacteristicDetailViewModel();
            CharacteristicFirmwareRevision = new CharacteristicFirmwareRevisionViewModel();
            CharacteristicSoftwareRevision = new CharacteristicSoftwareRevisionViewModel();
            CharacteristicHardwareRevision = new CharacteristicHardwareRevisionViewModel();
            CharacteristicDeviceName = new CharacteristicDetailViewModel();

        }

		/// <summary>
		/// Failures are traced and passed on to the caller; Characteristics then keeps its previous
		/// value, which is null before the first successful load.
		/// </summary>
		public async System.Threading.Tasks.Task LoadCharacteristics (IService service)
		{
			try{
				// The awaited result is copied into a new List before assignment, so a new
				// reference is always set and SetProperty raises a change, but only after the
				// fetch succeeds.
				Characteristics = new List<ICharacteristic>(await service.GetCharacteristicsAsync());
			}
			catch (Exception ex) {
                Mvx.Trace("Error while loading characteristics: " + ex.Message);
                throw;
            }
		}
	}
}
