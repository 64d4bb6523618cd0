/*
 * An xUnit test waits for the app's startup task, then checks the navigation root, the main page
 * and its view model, the hardware choice and Bluetooth wiring, the toolbar commands and the theme
 * resources, and finally clears and restores the page's binding context.
 */
using System.Threading.Tasks;
using Library_BLE_Xamarin.Controllers;
using ObvoRia.Pages;
using ObvoRia.ViewModels;
using ObvoRia.ViewModels.BLE;
using Plugin.BLE;
using Xamarin.Forms;
using Xunit;

namespace ObvoRia.Tests
{
    public class StartTests
    {
        [Fact]
        public async Task TheAppStartsOnMainPageWithTheSavedTheme()
        {
            // Every later check depends on startup having finished, so awaiting App.Started comes
            // first.
            await App.Started;
            var navigation = Assert.IsType<NavigationPage>(Xamarin.Forms.Application.Current.MainPage);
            var page = Assert.IsType<MainPage>(navigation.CurrentPage);
            Assert.IsType<MainViewModel>(page.BindingContext);
            Assert.Same(page, MainController.MainPage);

            Assert.Equal(Hardwares.Brivitix, ConfigurationController.Hardware);
            Assert.Same(CrossBluetoothLE.Current, MainController.BleController.BluetoothLe);
            Assert.Same(CrossBluetoothLE.Current.Adapter, MainController.BleController.Adapter);
            Assert.IsType<ServiceDetailBrivitixViewModel>(App.Devices.ServiceZALLAZO);
            Assert.IsType<Characteristic2BrivitixViewModel>(App.Devices.Characteristic2);

            // Toolbar order matters: item 0 must hold the refresh command and item 1 the settings
            // command.
            Assert.Equal(new[] { page.RefreshCommand, page.ShowSettingsCmd }, new[] { page.ToolbarItems[0].Command, page.ToolbarItems[1].Command });
            var resources = Xamarin.Forms.Application.Current.Resources;
            Assert.Equal(Color.FromHex("C2486C"), resources["zallazoColorCell"]);
            Assert.IsType<Style>(resources["zallazoPickerStyle"]);

            // A page torn down loses its binding context; the page and its parts let it go.
            var context = page.BindingContext;
            // Both changes run through App.OnMain so they happen on the UI thread; restoring the
            // saved context leaves the page bound as before.
            await App.OnMain(() => page.BindingContext = null);
            await App.OnMain(() => page.BindingContext = context);
        }
    }
}
