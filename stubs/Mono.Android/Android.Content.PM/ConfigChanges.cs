// Stand-in for Android.Content.PM.ConfigChanges (Mono.Android): the changes an activity handles itself.
namespace Android.Content.PM
{
    [System.Flags]
    public enum ConfigChanges
    {
        Orientation = 128,
        ScreenSize = 1024
    }
}
