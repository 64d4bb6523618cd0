/*
 * Turns the hex text of the ZALLAZO characteristics into view-model state. Each override first
 * runs the base UpdateValues, then cuts fixed two-character windows (one byte each) out of
 * CharacteristicValue. It converts them through MainController.Formula and stores the results in
 * inherited members such as ELB_ORP, EL_LUM and EL_SPD. Characteristic4 then maps its two levels
 * onto icon-name properties: one summary icon, plus a row of per-level icons in which only the
 * current level gets the active image. ServiceDetailViewModel calls UpdateValues after reading a
 * characteristic.
 */
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Models;
using MvvmCross.Platform;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.ViewModels.BLE
{
    /// <summary>
    /// Characteristic1 decodes the ORP option; the next two subclasses add nothing to the base
    /// class, their separate types only give each characteristic slot its own type.
    /// </summary>
    public class Characteristic1ViewModel : CharacteristicDetailViewModel
    {
        /// <summary>
        /// Takes the first two hex characters, converts them, and keeps the eighth character of the
        /// converted text as the flag. A value shorter than two characters makes Substring throw
        /// ArgumentOutOfRangeException; during subscription that exception reaches
        /// SubscribeCharacteristicsZALLAZO's caller.
        /// </summary>
        public override void UpdateValues()
        {
            base.UpdateValues();
            // The ORP option is bit 0 of the first byte.
            ELB_ORP = MainController.Formula.Get_Bool_From_Bin_0isFalse(MainController.Formula.HexToBinary(CharacteristicValue?.Substring(0, 2)).Substring(7, 1));
        }
    }

    public class Characteristic2ViewModel : CharacteristicDetailViewModel
    {

    }

    public class Characteristic3ViewModel : CharacteristicDetailViewModel
    {

    }

    public class Characteristic4ViewModel : CharacteristicDetailViewModel
    {
        /// <summary>
        /// The light's brightness level is byte 4 and its speed level byte 6, the slots that the
        /// "c4" writes address; the icons follow them.
        /// </summary>
        public override void UpdateValues()
        {
            base.UpdateValues();
            // Characters 12 and 13 of the hex text, which is the seventh byte counting from one. A
            // value shorter than 14 characters makes Substring throw.
            EL_LUM = (int)MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(CharacteristicValue?.Substring(12, 2)));
            // Characters 18 and 19, the tenth byte, so the value must hold at least 20 hex
            // characters or this line throws ArgumentOutOfRangeException.
            EL_SPD = (int)MainController.Formula.BinaryToInt(MainController.Formula.HexToBinary(CharacteristicValue?.Substring(18, 2)));
            // The icons are refreshed only after both fields are stored, because each helper reads
            // the field it maps.
            updateBrightnessLightIcon();
            updateSpeedLightIcon();
        }

        /// <summary>
        /// Image resource names, exposed through the bindable properties below.
        /// </summary>
        private string _brightnessLightIcon;
        private string _brightness1LightIcon;
        private string _brightness2LightIcon;
        private string _brightness3LightIcon;
        private string _brightness4LightIcon;
        private string _speedLightIcon;
        private string _speed1LightIcon;
        private string _speed2LightIcon;
        private string _speed3LightIcon;
        /// <summary>
        /// Each setter raises PropertyChanged only when the name really changes, so an update that
        /// leaves the level the same causes no UI refresh.
        /// </summary>
        public string BrightnessLightIcon
        {
            get { return _brightnessLightIcon; }
            set
            {
                if (value != _brightnessLightIcon)
                {
                    _brightnessLightIcon = value;
                    RaisePropertyChanged(() => BrightnessLightIcon);
                }
            }
        }
        public string Brightness1LightIcon
        {
            get { return _brightness1LightIcon; }
            set
            {
                if (value != _brightness1LightIcon)
                {
                    _brightness1LightIcon = value;
                    RaisePropertyChanged(() => Brightness1LightIcon);
                }
            }
        }
        public string Brightness2LightIcon
        {
            get { return _brightness2LightIcon; }
            set
            {
                if (value != _brightness2LightIcon)
                {
                    _brightness2LightIcon = value;
                    RaisePropertyChanged(() => Brightness2LightIcon);
                }
            }
        }
        public string Brightness3LightIcon
        {
            get { return _brightness3LightIcon; }
            set
            {
                if (value != _brightness3LightIcon)
                {
                    _brightness3LightIcon = value;
                    RaisePropertyChanged(() => Brightness3LightIcon);
                }
            }
        }
        public string Brightness4LightIcon
        {
            get { return _brightness4LightIcon; }
            set
            {
                if (value != _brightness4LightIcon)
                {
                    _brightness4LightIcon = value;
                    RaisePropertyChanged(() => Brightness4LightIcon);
                }
            }
        }
        public string SpeedLightIcon
        {
            get { return _speedLightIcon; }
            set
            {
                if (value != _speedLightIcon)
                {
                    _speedLightIcon = value;
                    RaisePropertyChanged(() => SpeedLightIcon);
                }
            }
        }
        public string Speed1LightIcon
        {
            get { return _speed1LightIcon; }
            set
            {
                if (value != _speed1LightIcon)
                {
                    _speed1LightIcon = value;
                    RaisePropertyChanged(() => Speed1LightIcon);
                }
            }
        }
        public string Speed2LightIcon
        {
            get { return _speed2LightIcon; }
            set
            {
                if (value != _speed2LightIcon)
                {
                    _speed2LightIcon = value;
                    RaisePropertyChanged(() => Speed2LightIcon);
                }
            }
        }
        public string Speed3LightIcon
        {
            get { return _speed3LightIcon; }
            set
            {
                if (value != _speed3LightIcon)
                {
                    _speed3LightIcon = value;
                    RaisePropertyChanged(() => Speed3LightIcon);
                }
            }
        }


        /// <summary>
        /// Maps EL_LUM to a summary icon and four per-level icons. The level is compared as its
        /// decimal text, so for example the int 2 matches case "2".
        /// </summary>
        protected void updateBrightnessLightIcon()
        {
            switch (EL_LUM.ToString())
            {
                case "0":
                    BrightnessLightIcon = "ic_brightness_low";
                    break;
                case "1":
                    BrightnessLightIcon = "ic_brightness_medium";
                    break;
                case "2":
                    BrightnessLightIcon = "ic_brightness_medium_high";
                    break;
                case "3":
                    BrightnessLightIcon = "ic_brightness_high";
                    break;
                // Levels outside 0 to 3, negatives included, show the alert icon. In that case
                // every per-level icon below falls to its disabled variant.
                default:
                    BrightnessLightIcon = "ic_alert";
                    break;
            }

            // Each of these four switches enables exactly one slot for its own level. For EL_LUM
            // 2, only Brightness3LightIcon gets the active image and the other three get the
            // _disabled names.
            switch (EL_LUM.ToString())
            {
                case "0":
                    Brightness1LightIcon = "ic_brightness_low";
                    break;
                default:
                    Brightness1LightIcon = "ic_brightness_low_disabled";
                    break;
            }

            switch (EL_LUM.ToString())
            {
                case "1":
                    Brightness2LightIcon = "ic_brightness_medium";
                    break;
                default:
                    Brightness2LightIcon = "ic_brightness_medium_disabled";
                    break;
            }

            switch (EL_LUM.ToString())
            {
                case "2":
                    Brightness3LightIcon = "ic_brightness_medium_high";
                    break;
                default:
                    Brightness3LightIcon = "ic_brightness_medium_high_disabled";
                    break;
            }

            switch (EL_LUM.ToString())
            {
                case "3":
                    Brightness4LightIcon = "ic_brightness_high";
                    break;
                default:
                    Brightness4LightIcon = "ic_brightness_high_disabled";
                    break;
            }
        }


        /// <summary>
        /// Same scheme as the brightness icons, but with three speed levels, 0 to 2, and three
        /// per-level icons.
        /// </summary>
        protected void updateSpeedLightIcon()
        {
            switch (EL_SPD.ToString())
            {
                case "0":
                    SpeedLightIcon = "ic_light_speed_slow";
                    break;
                case "1":
                    SpeedLightIcon = "ic_light_speed_medium";
                    break;
                case "2":
                    SpeedLightIcon = "ic_light_speed_fast";
                    break;
                // Any speed other than 0, 1 or 2 shows the alert icon and leaves all three
                // per-level icons disabled.
                default:
                    SpeedLightIcon = "ic_alert";
                    break;
            }

            switch (EL_SPD.ToString())
            {
                case "0":
                    Speed1LightIcon = "ic_light_speed_slow";
                    break;
                default:
                    Speed1LightIcon = "ic_light_speed_slow_disabled";
                    break;
            }

            switch (EL_SPD.ToString())
            {
                case "1":
                    Speed2LightIcon = "ic_light_speed_medium";
                    break;
                default:
                    Speed2LightIcon = "ic_light_speed_medium_disabled";
                    break;
            }

            switch (EL_SPD.ToString())
            {
                case "2":
                    Speed3LightIcon = "ic_light_speed_fast";
                    break;
                default:
                    Speed3LightIcon = "ic_light_speed_fast_disabled";
                    break;
            }
        }
    }
}
