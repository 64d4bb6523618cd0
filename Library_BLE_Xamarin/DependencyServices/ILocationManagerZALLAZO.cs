/*
 * Contract with a single call, EnableGPS, that takes and returns nothing.
 */
namespace Library_BLE_Xamarin.DependencyServices
{
    public interface ILocationManagerZALLAZO
    {
        void EnableGPS();
    }
}
