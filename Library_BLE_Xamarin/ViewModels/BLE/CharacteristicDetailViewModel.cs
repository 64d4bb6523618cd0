/*
 * Wraps one BLE characteristic for binding. ReadValueAsync and StartUpdates go through the
 * plugin's ICharacteristic, and every notification after StartUpdates calls UpdateValues, which
 * raises change events for the hex and ASCII views of the current bytes. UpdateValues and DemoMode
 * are virtual and in this class set none of the decoded fields, which are plain observable
 * properties filled from elsewhere. Each field stores into its own private field through
 * SetProperty, so bindings hear of a field only when its value changes.
 */
using System.Threading.Tasks;
using Library_BLE_Xamarin.Controllers;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.Extensions;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    /// <summary>
    /// One characteristic and the fields that the hardware decoders read from its value; each field
    /// raises PropertyChanged when it changes.
    /// </summary>
    public class CharacteristicDetailViewModel : BaseViewModel
    {
        /// <summary>
        /// Must be set before ReadValueAsync or StartUpdates, which use it without a null check.
        /// CharacteristicValue alone copes with a null characteristic and then gives null.
        /// </summary>
        public ICharacteristic Characteristic { get; set; }

        /// <summary>
        /// The bytes as hex pairs separated by one space, "02 0F 41", so field n starts at 3n.
        /// </summary>
        public string CharacteristicValue => Characteristic?.Value.ToHexString();

        /// <summary>
        /// Computed on each get from CharacteristicValue through MainController.Formula.HexToAscii,
        /// so it follows the bytes without keeping a cached copy.
        /// </summary>
        public string CharacteristicValueHexToAscii => MainController.Formula.HexToAscii(CharacteristicValue);

        public async Task ReadValueAsync()
        {
            // The bytes ReadAsync returns are discarded here. The result is read back through
            // Characteristic.Value, and bound views hear of it only when UpdateValues runs.
            await Characteristic.ReadAsync();
        }

        /// <summary>
        /// Each value the device sends is decoded again.
        /// </summary>
        public async Task StartUpdates()
        {
            // The handler is attached before notifications are turned on, so none arrives
            // unhandled. Each call adds one more handler, so calling StartUpdates twice runs
            // UpdateValues twice per notification.
            Characteristic.ValueUpdated += (sender, e) => UpdateValues();
            await Characteristic.StartUpdatesAsync();
        }

        /// <summary>
        /// Raises change events for the two raw views only. An override that does not call this
        /// base leaves them stale in bound views.
        /// </summary>
        public virtual void UpdateValues()
        {
            RaisePropertyChanged(() => CharacteristicValue);
            RaisePropertyChanged(() => CharacteristicValueHexToAscii);
        }

        /// <summary>
        /// Fills the fields with demo values; nothing by default.
        /// </summary>
        public virtual void DemoMode()
        {
        }

        #region Decoded fields

        /// <summary>
        /// Until set, strings are null, numbers 0 and flags false, and bound views show these
        /// before the first decode or DemoMode.
        /// </summary>
        string _mode_orp, _etat_mox, _err_mox, _mode_ph, _etat_mph, _err_mph;
        string _IsActiveORP, _IsActivePh, _water_temp_celcius, _water_temp_fahrenheit, _water_temp_celcius_fahrenheit;
        ModesORP _MF_ORP;
        ModespH _MF_RPH;
        int _MF_ORP_index, _MF_RPH_index, _orp_set, _orp_r, _EL_LUM, _EL_SPD;
        /// <summary>
        /// The pH values and the water temperature are doubles, while the ORP set point and reading
        /// are ints.
        /// </summary>
        double _ph_set, _ph_r, _water_temp;
        bool _MF_ELYS_is_REG, _EC_FLOW, _EC_PPE_OX, _ERR_CMPH, _ERR_CALX, _ERR_MORP, _EC_BVOX, _EC_BVPH, _EH_VMAXX;
        bool _EH_PPE_PH, _W_TMIN, _ERR_TEMP, _ERR_CALP, _ERR_MPH, _EH_VMAXP, _ELB_ORP, _is_XC_ZALLAZO;

        /// <summary>
        /// SetProperty stores the value and raises PropertyChanged only when it differs from the
        /// current one, so decoding an unchanged characteristic again raises nothing.
        /// </summary>
        public string mode_orp { get => _mode_orp; set => SetProperty(ref _mode_orp, value); }
        public ModesORP MF_ORP { get => _MF_ORP; set => SetProperty(ref _MF_ORP, value); }
        public int MF_ORP_index { get => _MF_ORP_index; set => SetProperty(ref _MF_ORP_index, value); }
        public bool MF_ELYS_is_REG { get => _MF_ELYS_is_REG; set => SetProperty(ref _MF_ELYS_is_REG, value); }
        public int orp_set { get => _orp_set; set => SetProperty(ref _orp_set, value); }
        public string etat_mox { get => _etat_mox; set => SetProperty(ref _etat_mox, value); }
        public bool EC_FLOW { get => _EC_FLOW; set => SetProperty(ref _EC_FLOW, value); }
        public bool EC_PPE_OX { get => _EC_PPE_OX; set => SetProperty(ref _EC_PPE_OX, value); }
        public string IsActiveORP { get => _IsActiveORP; set => SetProperty(ref _IsActiveORP, value); }
        public string err_mox { get => _err_mox; set => SetProperty(ref _err_mox, value); }
        public bool ERR_CMPH { get => _ERR_CMPH; set => SetProperty(ref _ERR_CMPH, value); }
        public bool ERR_CALX { get => _ERR_CALX; set => SetProperty(ref _ERR_CALX, value); }
        public bool ERR_MORP { get => _ERR_MORP; set => SetProperty(ref _ERR_MORP, value); }
        public bool EC_BVOX { get => _EC_BVOX; set => SetProperty(ref _EC_BVOX, value); }
        public bool EC_BVPH { get => _EC_BVPH; set => SetProperty(ref _EC_BVPH, value); }
        public bool EH_VMAXX { get => _EH_VMAXX; set => SetProperty(ref _EH_VMAXX, value); }
        public int orp_r { get => _orp_r; set => SetProperty(ref _orp_r, value); }
        public string mode_ph { get => _mode_ph; set => SetProperty(ref _mode_ph, value); }
        public ModespH MF_RPH { get => _MF_RPH; set => SetProperty(ref _MF_RPH, value); }
        public int MF_RPH_index { get => _MF_RPH_index; set => SetProperty(ref _MF_RPH_index, value); }
        public double ph_set { get => _ph_set; set => SetProperty(ref _ph_set, value); }
        public string etat_mph { get => _etat_mph; set => SetProperty(ref _etat_mph, value); }
        public bool EH_PPE_PH { get => _EH_PPE_PH; set => SetProperty(ref _EH_PPE_PH, value); }
        public string IsActivePh { get => _IsActivePh; set => SetProperty(ref _IsActivePh, value); }
        public string err_mph { get => _err_mph; set => SetProperty(ref _err_mph, value); }
        public bool W_TMIN { get => _W_TMIN; set => SetProperty(ref _W_TMIN, value); }
        public bool ERR_TEMP { get => _ERR_TEMP; set => SetProperty(ref _ERR_TEMP, value); }
        public bool ERR_CALP { get => _ERR_CALP; set => SetProperty(ref _ERR_CALP, value); }
        public bool ERR_MPH { get => _ERR_MPH; set => SetProperty(ref _ERR_MPH, value); }
        public bool EH_VMAXP { get => _EH_VMAXP; set => SetProperty(ref _EH_VMAXP, value); }
        public double ph_r { get => _ph_r; set => SetProperty(ref _ph_r, value); }
        public double water_temp { get => _water_temp; set => SetProperty(ref _water_temp, value); }
        /// <summary>
        /// Nothing here derives these three strings from water_temp, so each of the four is set on
        /// its own.
        /// </summary>
        public string water_temp_celcius { get => _water_temp_celcius; set => SetProperty(ref _water_temp_celcius, value); }
        public string water_temp_fahrenheit { get => _water_temp_fahrenheit; set => SetProperty(ref _water_temp_fahrenheit, value); }
        public string water_temp_celcius_fahrenheit { get => _water_temp_celcius_fahrenheit; set => SetProperty(ref _water_temp_celcius_fahrenheit, value); }
        public bool ELB_ORP { get => _ELB_ORP; set => SetProperty(ref _ELB_ORP, value); }
        public bool is_XC_ZALLAZO { get => _is_XC_ZALLAZO; set => SetProperty(ref _is_XC_ZALLAZO, value); }
        /// <summary>
        /// There is no range check: any int is stored as given.
        /// </summary>
        public int EL_LUM { get => _EL_LUM; set => SetProperty(ref _EL_LUM, value); }
        public int EL_SPD { get => _EL_SPD; set => SetProperty(ref _EL_SPD, value); }

        #endregion
    }
}
