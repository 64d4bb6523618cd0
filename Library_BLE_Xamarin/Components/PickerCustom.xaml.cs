/*
 * Picker base class that writes each new selection to the device through the view model in its
 * binding context. The value is a bracketed pair of Position and selected index, sent under Mode,
 * so subclasses only need to set those two strings.
 */
using System;
using Library_BLE_Xamarin.DependencyServices;
using Library_BLE_Xamarin.ViewModels.BLE;
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
    public partial class PickerCustom : Xamarin.Forms.Picker
    {
        public string Mode { get; set; }
        public string Position { get; set; }
        /// <summary>
        /// This is null when no binding context is set, and the cast requires any other context to
        /// be a DeviceListViewModel.
        /// </summary>
        public DeviceListViewModel DeviceListVM { get { return (DeviceListViewModel)BindingContext; } } 

        public PickerCustom()
        {
            VerticalOptions = Xamarin.Forms.LayoutOptions.Center;
            base.Style = (Xamarin.Forms.Style)Xamarin.Forms.Application.Current.Resources["zallazoPickerStyle"];
            SelectedIndexChanged += picker_selecteditem;
            WidthRequest = 80;          
			BackgroundColor = Xamarin.Forms.Color.Transparent;
        }

        protected virtual async void picker_selecteditem(object sender, EventArgs e)
        {
            // With Position "4" and index 2 the payload is "[4,2]". Nothing is written while the
            // view model is null.
            var writeTask = DeviceListVM?.WriteToDeviceZALLAZO(Mode, "[" + Position + "," + ((Xamarin.Forms.Picker)sender).SelectedIndex + "]");
            if (writeTask != null)
                await writeTask;
        }
    }
}
