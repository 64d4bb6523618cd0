/*
 * A PickerCustom whose only addition is its XAML layout; its behaviour is inherited.
 */
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Components.Parts
{
    public partial class Picker_2_Fct_Modes : PickerCustom
    {
        public Picker_2_Fct_Modes()
        {
            InitializeComponent();
        }
    }
}
