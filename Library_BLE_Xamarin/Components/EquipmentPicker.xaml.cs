/*
 * A ListView of devices whose selection is passed to DeviceListVM.HandleSelectedDevice and awaited
 * inside the ItemSelected handler.
 */
using System;
using Library_BLE_Xamarin.Components.Parts;
using Library_BLE_Xamarin.ViewModels;
using Xamarin.Forms;
using XLabs.Ioc;
using Library_BLE_Xamarin.ViewModels.BLE;
using Library_BLE_Xamarin.ViewModels.Parts;
using Plugin.BLE.Abstractions.Exceptions;
using Plugin.BLE.Abstractions.Contracts;
using Plugin.BLE.Abstractions.EventArgs;
using Plugin.BLE.Abstractions;

namespace Library_BLE_Xamarin.Components
{
    public partial class EquipmentPicker : ListView
    {
        protected MvxNotifyViewModel bindingContext => (MvxNotifyViewModel)BindingContext;

        public EquipmentPicker()
        {
            InitializeComponent();
            
            ItemSelected += async (object sender, SelectedItemChangedEventArgs e) =>
            {
                // ItemSelected also fires when the selection is cleared to null, and this check
                // skips that case; items must be DeviceDetailViewModel or the cast throws.
                if (SelectedItem != null)
                {
                    await bindingContext.DeviceListVM.HandleSelectedDevice((DeviceDetailViewModel)SelectedItem);
                }
            };
        }
    }
}
