/*
 * Contract for reporting the device's orientation as Undefined, Landscape or Portrait.
 */
namespace Library_BLE_Xamarin.DependencyServices
{
    public enum DeviceOrientations
    {
        Undefined,
        Landscape,
        Portrait
    }

    public interface IDeviceOrientation
    {
        DeviceOrientations GetOrientation();
    }
}
