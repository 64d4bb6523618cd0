/*
 * A picker whose selection is sent to the device as mode c4 at position 6.
 */
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
    public partial class PickerSpeed : PickerCustom
    {
        public PickerSpeed()
        {
            InitializeComponent();
            Mode = "c4";
            Position = "6";
        }
    }
}
