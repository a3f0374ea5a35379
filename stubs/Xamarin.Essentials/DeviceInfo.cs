// Stand-in for Xamarin.Essentials.DeviceInfo: the host is a simulated (virtual) Android device.
namespace Xamarin.Essentials
{
    public enum DeviceType { Virtual }

    public static class DeviceInfo
    {
        public static DeviceType DeviceType => DeviceType.Virtual;
    }
}
