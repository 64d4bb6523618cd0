/*
 * Declares a view model derived from BaseViewModel, with no members of its own.
 */
namespace Library_BLE_Xamarin.ViewModels.Parts
{
    public class TimeSlotViewModel : BaseViewModel
    {
    }
}
