/*
 * A Grid whose layout and contents come entirely from its XAML, which the constructor only loads.
 */
using Library_BLE_Xamarin.DependencyServices;
using Library_BLE_Xamarin.ViewModels.BLE;
using Library_BLE_Xamarin.Controllers;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
    public partial class TimeSlot : Grid
    {

        public TimeSlot()
        {
            InitializeComponent();
        }

    }
}
