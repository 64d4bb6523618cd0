/*
 * A popup for choosing an automatic shutdown delay that writes the choice to the device under "sd"
 * and removes itself 10 seconds after appearing. The picker handler is attached when the binding
 * context changes and reads DeviceListVM from that context at selection time. It does nothing in
 * demo mode; otherwise it maps the picker index to a value before writing. The appearing and
 * disappearing animations fade the content.
 */
using System;
using System.Threading.Tasks;
using Library_BLE_Xamarin.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Rg.Plugins.Popup.Services;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Pages
{
    public partial class AutomaticShutdown : PopupPage
    {
        protected MvxNotifyViewModel bindingContext => (MvxNotifyViewModel)BindingContext;

        public AutomaticShutdown()
        {
            InitializeComponent();
        }

        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            // bindingContext is read when a selection happens, not when the handler is attached.
            pickerDefaultTime.SelectedIndexChanged += async (object sender, EventArgs e) =>
            {
                if (bindingContext.DeviceListVM.is_demo_mode == true) {
                    return;
                }

                int int_value;

                // Indices 1 to 4 map to themselves, then 5 maps to 6, 6 to 8 and 7 to 12; index 0,
                // -1 for no selection and anything above 7 all send 0.
                switch (((Picker)sender).SelectedIndex) {
                    case 1:
                        int_value = 1;
                        break;
                    case 2:
                        int_value = 2;
                        break;
                    case 3:
                        int_value = 3;
                        break;
                    case 4:
                        int_value = 4;
                        break;
                    case 5:
                        int_value = 6;
                        break;
                    case 6:
                        int_value = 8;
                        break;
                    case 7:
                        int_value = 12;
                        break;
                    default:
                        int_value = 0;
                        break;
                }

                // Writes the value as decimal text, e.g. index 6 writes "8".
                await bindingContext?.DeviceListVM?.WriteToDeviceZALLAZO("sd", int_value.ToString());
            };
        }

        protected override void OnAppearing()
        {
            base.OnAppearing();

            // Returning false makes this fire once, 10 seconds after each appearance; the removal
            // is started but not awaited.
            Device.StartTimer(TimeSpan.FromMilliseconds(10000), () => {
                Navigation.RemovePopupPageAsync(this);
                return false;
            });
        }

        protected override void OnDisappearing()
        {
            base.OnDisappearing();
        }

        // ### Overrided methods which can be used to manipulate page animations
        // This method is called when the popup is fully displayed.
        protected override Task OnAppearingAnimationEnd()
        {
            // Fades content to half opacity over 250 ms.
            return Content.FadeTo(0.5, 250);
        }

        // This method is called when the popup starts hiding.
        protected override Task OnDisappearingAnimationBegin()
        {
            // Restores full opacity as the popup hides, undoing the half fade applied when it
            // appeared.
            return Content.FadeTo(1, 250);
        }

        protected override bool OnBackButtonPressed()
        {
            return base.OnBackButtonPressed();
        }

        protected override bool OnBackgroundClicked()
        {
            return base.OnBackgroundClicked();
        }
    }
}
