using System;

using Xamarin.Forms;

namespace Library_BLE_Xamarin.Components.Parts
{
    public partial class PickerTimeSpanWithoutHyphens : PickerCustom
    {
        public PickerCustom PickerOn { get; set; }

        public PickerCustom PickerOff { get; set; }

        public PickerTimeSpanWithoutHyphens()
        {
            InitializeComponent();
        }

        protected override async void picker_selecteditem(object sender, EventArgs e)
        {
            if (DeviceListVM != null && PickerOn != null && PickerOff != null && PickerOn.SelectedIndex >= 0 && PickerOff.SelectedIndex >= 0)
            {
                // Sends indices as "[on,off]", for example "[3,17]"; nothing is sent until the
                // picker is bound and both pickers have a selection.
                await DeviceListVM.WriteToDeviceZALLAZO(Mode, "[" + PickerOn.SelectedIndex + "," + PickerOff.SelectedIndex + "]");
            }
        }
    }
}
