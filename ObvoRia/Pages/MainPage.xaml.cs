/*
 * Main page: on construction it registers itself as MainController's main page, turns on
 * ConfigurationController.UseMesures and builds a toolbar with a BLE search button and a settings
 * button; once a binding context is set, it starts a location lookup.
 */
using Xamarin.Forms;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.Pages;

namespace ObvoRia.Pages
{
	public partial class MainPage : BaseContentPage
	{
		public MainPage()
		{
            InitializeComponent();

            MainController.MainPage = this;

            ConfigurationController.UseMesures = true;

			GenerateToolbarItems();
        }

        public override void GenerateToolbarItems()
        {
            // Clearing first lets this run again without stacking duplicate buttons.
            ToolbarItems.Clear();
            // The search icon is bound to RefreshCommand, and the settings icon below to
            // ShowSettingsCmd.
            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "ic_search_ble",
                Order = ToolbarItemOrder.Primary,
                Command = RefreshCommand
            });
            ToolbarItems.Add(new ToolbarItem
            {
                Icon = "ic_settings",
                Order = ToolbarItemOrder.Primary,
                Command = ShowSettingsCmd
            });
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();
            // Location lookup starts once a binding context is set, since bindingContext is
            // unusable before then (and when it is cleared).
            bindingContext?.Location.GetPosition();
        }
    }
}
