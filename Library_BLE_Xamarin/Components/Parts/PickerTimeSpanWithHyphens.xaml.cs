/*
 * A time-span picker that, on each selection, writes the on and off pickers' indices to the device
 * under Mode as "[on,off]". One index is a special case that replaces the on value with 255.
 */
using System;
using Xamarin.Forms;
using Library_BLE_Xamarin.ViewModels;
using Library_BLE_Xamarin.ViewModels.BLE;
using Library_BLE_Xamarin.ViewModels.Parts;

namespace Library_BLE_Xamarin.Components.Parts
{
    public partial class PickerTimeSpanWithHyphens : PickerCustom
    {
        public PickerCustom PickerOn { get; set; }

        public PickerCustom PickerOff { get; set; }

        public PickerTimeSpanWithHyphens()
        {
            InitializeComponent();
        }

        protected override async void picker_selecteditem(object sender, EventArgs e)
        {
            var picker = (Picker)sender;

            // Writes only when bound and both pickers are set and have a selection; index -1
            // means none.
            if (DeviceListVM != null && PickerOn != null && PickerOff != null && PickerOn.SelectedIndex >= 0 && PickerOff.SelectedIndex >= 0)
            {
                // This tests the picker that raised the event, not PickerOn, so the first value
                // becomes 255 whichever picker sits at 48; for example, on at 48 with off at 20
                // sends "[255,20]".
                if (picker.SelectedIndex == 48) // 24 hours
                {
                    await DeviceListVM.WriteToDeviceZALLAZO(Mode, "[" + 255 + "," + PickerOff.SelectedIndex + "]");

                }
                else
                {
                    // Any other index is sent as is, e.g. on 6 and off 30 give "[6,30]".
                    await DeviceListVM.WriteToDeviceZALLAZO(Mode, "[" + PickerOn.SelectedIndex + "," + PickerOff.SelectedIndex + "]");
                }
            }
        }
    }
}
