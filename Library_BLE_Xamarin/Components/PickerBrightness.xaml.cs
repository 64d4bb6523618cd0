/*
 * A picker whose selection is sent to the device as mode c4 at position 4.
 */
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
    public partial class PickerBrightness : PickerCustom
    {
        public PickerBrightness()
        {
            InitializeComponent();
            Mode = "c4";
            Position = "4";
        }
    }
}
