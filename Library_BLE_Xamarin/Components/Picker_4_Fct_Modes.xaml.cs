/*
 * A picker built from its XAML that sets neither Mode nor Position, so markup or callers must
 * supply them before any selection is written.
 */
using Xamarin.Forms;
using Xamarin.Forms.Xaml;
using Library_BLE_Xamarin.DependencyServices;
using Library_BLE_Xamarin.ViewModels.BLE;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Components;

namespace Library_BLE_Xamarin.Components
{
    public partial class Picker_4_Fct_Modes : PickerCustom
    {
        public Picker_4_Fct_Modes()
        {
            InitializeComponent();
        }
    }
}
