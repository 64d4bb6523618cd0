/*
 * Code-behind for the ORP grid: after loading its XAML, it attaches one single-tap recognizer to
 * both the phone and tablet help icons, which opens the ORP help popup.
 */
using System;

using Xamarin.Forms;
using Rg.Plugins.Popup.Extensions;
using Library_BLE_Xamarin.Components;

namespace ObvoRia.Components
{
	public partial class ORP : BaseGrid
	{
		public ORP()
		{
			InitializeComponent();

			//ORP help button gesture
			var tapGestureRecognizer_ORP = new TapGestureRecognizer();
			tapGestureRecognizer_ORP.NumberOfTapsRequired = 1;
			// bindingContext is read when the tap happens, not when the handler is attached.
			tapGestureRecognizer_ORP.Tapped += async (sender, args) =>
			{
				HelpPopup helpPopup = new HelpPopup(bindingContext, "help_brivitix_orp");
				await Navigation.PushPopupAsync(helpPopup);
			};
			help_orp_phone.GestureRecognizers.Add(tapGestureRecognizer_ORP);
			help_orp_tablet.GestureRecognizers.Add(tapGestureRecognizer_ORP);
		}
	}
}
