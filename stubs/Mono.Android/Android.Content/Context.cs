// Stand-in for Android.Content.Context (Mono.Android): the system services the project asks for.
namespace Android.Content
{
    public partial class Context
    {
        public const string BluetoothService = "bluetooth";

        public virtual object GetSystemService(string name)
        {
            return SystemServices.Get(name);
        }
    }
}
