/*
 * A Grid base for device panels that reads its binding context as MvxNotifyViewModel. When the
 * context changes, it listens to PropertyChanged on three characteristics of DeviceListVM. Every
 * change on them becomes a call to the virtual updateLights, which does nothing here and is meant
 * to be overridden to redraw. CreateAnimation adds a tap that toggles another element's
 * visibility, and GetHalfHours turns hours into a count of half hours.
 */
using System;
using Xamarin.Forms;
using Library_BLE_Xamarin.ViewModels;
using Plugin.BLE.Abstractions.EventArgs;
using System.ComponentModel;
using Library_BLE_Xamarin.Models;

namespace Library_BLE_Xamarin.Components
{
    public class BaseGrid : Grid
    {
        /// <summary>
        /// A hard cast: a binding context of any other type throws InvalidCastException when this
        /// is read, while null passes through as null.
        /// </summary>
        protected MvxNotifyViewModel bindingContext => (MvxNotifyViewModel)BindingContext;

        public BaseGrid()
        {
        }

        protected TapGestureRecognizer CreateAnimation(View elementTapped, VisualElement elementToHide, double height = 0)
        {
            TapGestureRecognizer iconClickedEvent1 = new TapGestureRecognizer
            {
                NumberOfTapsRequired = 1
            };

            iconClickedEvent1.Tapped += (object sender, EventArgs args) => {
                elementToHide.IsVisible = !elementToHide.IsVisible;
            };

            elementTapped.GestureRecognizers.Add(iconClickedEvent1);

            return iconClickedEvent1;
        }

        /// <summary>
        /// Each handler is removed before it is added, so a second change does not subscribe twice;
        /// a context cleared, as when the page is torn down, subscribes nothing.
        /// </summary>
        protected override void OnBindingContextChanged()
        {
            base.OnBindingContextChanged();

            if (bindingContext == null)
            {
                return;
            }

            // Only Characteristic1, 2 and 4 are watched; a characteristic that is still null is
            // skipped and stays unsubscribed.
            if (bindingContext.DeviceListVM.Characteristic1 != null)
            {
                bindingContext.DeviceListVM.Characteristic1.PropertyChanged -= CharacteristicPropertyChanged;
                bindingContext.DeviceListVM.Characteristic1.PropertyChanged += CharacteristicPropertyChanged;
            }
            if (bindingContext.DeviceListVM.Characteristic2 != null)
            {
                bindingContext.DeviceListVM.Characteristic2.PropertyChanged -= CharacteristicPropertyChanged;
                bindingContext.DeviceListVM.Characteristic2.PropertyChanged += CharacteristicPropertyChanged;
            }
            if (bindingContext.DeviceListVM.Characteristic4 != null)
            {
                bindingContext.DeviceListVM.Characteristic4.PropertyChanged -= CharacteristicPropertyChanged;
                bindingContext.DeviceListVM.Characteristic4.PropertyChanged += CharacteristicPropertyChanged;
            }
        }

        /// <summary>
        /// Which property changed is ignored: any change on any watched characteristic triggers a
        /// full updateLights.
        /// </summary>
        protected virtual void CharacteristicPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            updateLights();
        }

        protected virtual void updateLights()
        {
        }

        public int GetHalfHours(double hours)
        {
            // Doubles, then rounds through decimal, whose Math.Round takes midpoints to the even
            // neighbour: 1.25 h gives 2.5 and then 2, while 1.75 h gives 3.5 and then 4.
            return (int)Math.Round((decimal)(hours * 2));
        }
    }
}
