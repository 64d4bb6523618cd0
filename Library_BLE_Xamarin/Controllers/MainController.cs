using Acr.UserDialogs;
using Library_BLE_Xamarin.Components;
using Library_BLE_Xamarin.Pages;
using Xamarin.Forms;

// ReSharper disable once CheckNamespace
namespace Library_BLE_Xamarin.Controllers
{
    public static class MainController
    {
		public static IUserDialogs UserDialogs { get; set; }
        public static BaseContentPage MainPage { get; set; }


        public static bool isDebug
        {
            get
            {
                #if DEBUG
                return false;
                #else
                return false;
                #endif
            }
		}
        public static BluetoothManagerController BleController { get; set; } = new BluetoothManagerController();
        public static LocationController Location   { get; set; } = new LocationController();
        public static TranslatorController Translator { get; set; } = new TranslatorController();
        public static FormulaController Formula { get; set; } = new FormulaController();
        public static AutomaticShutdown popupAutomaticShutdown = new AutomaticShutdown();
    }
}
