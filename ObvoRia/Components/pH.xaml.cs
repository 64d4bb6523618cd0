/*
 * Code-behind for the pH grid: after loading its XAML, it attaches one single-tap recognizer to
 * both the phone and tablet help icons, which opens the pH help popup.
 */
using System;

using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Library_BLE_Xamarin.Components;

namespace ObvoRia.Components
{
	public partial class pH : BaseGrid
	{
		public pH()
		{
			InitializeComponent();

			//pH help button gesture
			var tapGestureRecognizer_pH = new TapGestureRecognizer();
			tapGestureRecognizer_pH.NumberOfTapsRequired = 1;
			// bindingContext is read when the tap happens, not when the handler is attached.
			tapGestureRecognizer_pH.Tapped += async (sender, args) =>
			{
				HelpPopup helpPopup = new HelpPopup(bindingContext, "help_brivitix_ph");
				await Navigation.PushPopupAsync(helpPopup);
			};
			help_ph_phone.GestureRecognizers.Add(tapGestureRecognizer_pH);
			help_ph_tablet.GestureRecognizers.Add(tapGestureRecognizer_pH);
		}
	}
}
