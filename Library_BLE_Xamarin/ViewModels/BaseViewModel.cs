/*
 * Common MvvmCross base for the app's view models, adding nothing to MvxViewModel.
 */
using MvvmCross.Core.ViewModels;

namespace Library_BLE_Xamarin.ViewModels
{
    public class BaseViewModel : MvxViewModel
    {
    }
}
