using Acr.UserDialogs;
using MvvmCross.Core.Views;
using MvvmCross.Forms.Presenter.Core;
using MvvmCross.Platform;
using Plugin.BLE;
using Plugin.BLE.Abstractions.Contracts;

namespace ObvoRia.Droid
{
	/// <summary>
	/// Registers what the view models are built with, then creates the app, which registers its
	/// first view model.
	/// </summary>
	public class Setup
	{
		public void Initialize()
		{
			Mvx.RegisterSingleton<IBluetoothLE>(CrossBluetoothLE.Current);
			Mvx.RegisterSingleton<IAdapter>(CrossBluetoothLE.Current.Adapter);
			// UserDialogs.Instance is valid only once MainActivity has called UserDialogs.Init.
			Mvx.LazyConstructAndRegisterSingleton<IUserDialogs>(() => UserDialogs.Instance);
			Mvx.RegisterSingleton<IMvxViewPresenter>(new MvxFormsPagePresenter());
			new BrivitixApplication();
		}
	}
}
