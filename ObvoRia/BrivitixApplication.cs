/*
 * Starts the MvvmCross app with MainViewModel as its first view model.
 */
using MvvmCross.Core.ViewModels;
using ObvoRia.ViewModels;

namespace ObvoRia
{
	public class BrivitixApplication : MvxApplication
	{
        public BrivitixApplication()
		{
			this.RegisterAppStart<MainViewModel>();
		}
	}
}
