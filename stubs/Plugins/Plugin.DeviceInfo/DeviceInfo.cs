// Stand-in for Plugin.DeviceInfo (Xam.Plugin.DeviceInfo): the device's identity; GenerateAppId makes a new unique id for this install.
using System;
using Plugin.DeviceInfo.Abstractions;

namespace Plugin.DeviceInfo.Abstractions
{
    public interface IDeviceInfo
    {
        string GenerateAppId(bool usingPhoneId);
    }
}

namespace Plugin.DeviceInfo
{
    public static class CrossDeviceInfo
    {
        public static IDeviceInfo Current { get; } = new DeviceInfoImplementation();
    }

    class DeviceInfoImplementation : IDeviceInfo
    {
        public string GenerateAppId(bool usingPhoneId)
        {
            var id = Guid.NewGuid().ToString("N");
            if (usingPhoneId)
                id += Environment.MachineName;
            return id;
        }
    }
}
