using System;
using System.Threading.Tasks;
using Library_BLE_Xamarin.Controllers;
using Library_BLE_Xamarin.ViewModels;
using Rg.Plugins.Popup.Extensions;
using Rg.Plugins.Popup.Pages;
using Xamarin.Forms;
using Xamarin.Forms.Xaml;

namespace Library_BLE_Xamarin.Components
{
	public partial class HelpPopup : PopupPage
	{
		protected MvxNotifyViewModel bindingContext => (MvxNotifyViewModel)BindingContext;

		/// <summary>
		/// key_translator selects the help text from MainController.Translator; the view model
		/// becomes the binding context.
		/// </summary>
		public HelpPopup(MvxNotifyViewModel viewmodel, string key_translator)
		{
			// Set before InitializeComponent so bindings in the markup resolve against the view
			// model from the start.
			BindingContext = viewmodel;
			InitializeComponent ();
			this.label.Text = MainController.Translator [key_translator];

			TapGestureRecognizer onTapGestureRecognizerClose = new TapGestureRecognizer { NumberOfTapsRequired = 1 };
			onTapGestureRecognizerClose.Tapped += (object sender, EventArgs args) => {
				// The removal task is not awaited, so the tap handler returns before the popup has
				// closed.
				Navigation.RemovePopupPageAsync(this);
			};

			this.close.GestureRecognizers.Add (onTapGestureRecognizerClose);

		}

		#region Overrides

		protected override void OnBindingContextChanged()
		{
			base.OnBindingContextChanged();
		}

		/// <summary>
		/// Ons the appearing.
		/// </summary>
		protected override void OnAppearing()
		{
			base.OnAppearing();
		}

		/// <summary>
		/// Ons the disappearing.
		/// </summary>
		protected override void OnDisappearing()
		{
			base.OnDisappearing();
		}

		/// <summary>
		/// Ons the appearing animation end.
		/// </summary>
		/// <returns>The appearing animation end.</returns>
		protected override Task OnAppearingAnimationEnd()
		{
			// The content fades over 250 ms once the appearing animation ends, and the returned
			// task completes when the fade is done.
			return Content.FadeTo(1.5, 250);
		}

		/// <summary>
		/// Ons the disappearing animation begin.
		/// </summary>
		/// <returns>The disappearing animation begin.</returns>
		protected override Task OnDisappearingAnimationBegin()
		{
			// Fades the content to full opacity over 250 ms before the disappearing animation
			// starts.
			return Content.FadeTo(1, 250);
		}


		/// <summary>
		/// Ons the back button pressed.
		/// </summary>
		/// <returns><c>true</c>, if back button pressed was oned, <c>false</c> otherwise.</returns>
		protected override bool OnBackButtonPressed()
		{
			// Return true if you don't want to close this popup page when a back button is pressed
			return base.OnBackButtonPressed();
		}

		/// <summary>
		/// Ons the background clicked.
		/// </summary>
		/// <returns><c>true</c>, if background clicked was oned, <c>false</c> otherwise.</returns>
		protected override bool OnBackgroundClicked()
		{
			// Return false if you don't want to close this popup page when a background of the popup page is clicked
			return base.OnBackgroundClicked();
		}
		#endregion
	}
}
