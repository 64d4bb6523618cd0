// Stand-in for Xam.Plugin.DeviceInfo (package not served here): the version of the system it runs on.
using System;

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static DeviceInfo Current { get; } = new DeviceInfo();
    }

    public class DeviceInfo
    {
        public Version VersionNumber => Environment.OSVersion.Version;
    }
}
