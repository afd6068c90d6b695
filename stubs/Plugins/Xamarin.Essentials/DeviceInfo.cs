// Stand-in for Xamarin.Essentials DeviceInfo and MainThread: the platform is the one Xamarin.Forms runs on; main-thread work goes through Device.
using System;

namespace Xamarin.Essentials
{
    public readonly struct DevicePlatform : IEquatable<DevicePlatform>
    {
        readonly string name;

        DevicePlatform(string name) => this.name = name;

        public static DevicePlatform iOS { get; } = new DevicePlatform(Xamarin.Forms.Device.iOS);

        internal static DevicePlatform Create(string name) => new DevicePlatform(name);

        public bool Equals(DevicePlatform other) => string.Equals(name, other.name);
        public override bool Equals(object obj) => obj is DevicePlatform other && Equals(other);
        public override int GetHashCode() => name?.GetHashCode() ?? 0;
        public static bool operator ==(DevicePlatform left, DevicePlatform right) => left.Equals(right);
        public static bool operator !=(DevicePlatform left, DevicePlatform right) => !left.Equals(right);
    }

    public static class DeviceInfo
    {
        public static DevicePlatform Platform => DevicePlatform.Create(Xamarin.Forms.Device.RuntimePlatform);
    }

    public static class MainThread
    {
        /// <summary>
        /// This stub always queues the action through Device, while Xamarin.Essentials runs it at
        /// once when already called on the main thread.
        /// </summary>
        public static void BeginInvokeOnMainThread(Action action) => Xamarin.Forms.Device.BeginInvokeOnMainThread(action);
    }
}
