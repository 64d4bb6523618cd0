using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows.Input;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels;
using Xamarin.Forms;

namespace Library_BLE_Xamarin.Pages
{
    /// <summary>
    /// Base of the app's main page: its title follows the device list's toolbar title, and it
    /// offers the search and settings commands for the toolbar.
    /// </summary>
    public class BaseContentPage : ContentPage
    {
        static readonly string[] themes = { "dark", "light", "old", "brownie", "sugar", "playa" };

        public MvxNotifyViewModel bindingContext => (MvxNotifyViewModel)BindingContext;

        public ICommand RefreshCommand { get; }
        public ICommand ShowSettingsCmd { get; }

        public BaseContentPage()
        {
            this.SetBinding(TitleProperty, "DeviceListVM.ToolbarTitle");
            RefreshCommand = new Command(async () => await bindingContext.DeviceListVM.TryStartScanning());
            ShowSettingsCmd = new Command(async () => await ShowSettings());
        }

        public virtual void GenerateToolbarItems()
        {
        }

        /// <summary>
        /// Offers the six themes and "stay connected in background", which flips the setting that
        /// decides whether pausing the app disconnects.
        /// </summary>
        async Task ShowSettings()
        {
            var buttons = themes.Select(t => MainController.Translator["theme_" + t]).Concat(new[] { MainController.Translator["stay_connected_background"] }).ToArray();
            var choice = Array.IndexOf(buttons, await MainController.UserDialogs.ActionSheetAsync(MainController.Translator["settings"], MainController.Translator["cancel"], null, null, buttons));
            if (choice == themes.Length)
                ConfigurationController.SetProperties("backgroundStayConnected", !(bool)ConfigurationController.GetProperties("backgroundStayConnected", false));
            else if (choice >= 0)
                ThemesController.ChangeTheme(themes[choice]);
        }
    }
}
