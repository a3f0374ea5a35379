// Stand-in for Android.Net.Uri (Mono.Android): file:// addresses of files on the device.
namespace Android.Net
{
    public class Uri
    {
        readonly System.Uri uri;

        Uri(System.Uri uri) { this.uri = uri; }

        public static Uri FromFile(Java.IO.File file) => new Uri(new System.Uri(file.AbsolutePath));

        public string Path => uri.LocalPath;

        public override string ToString() => uri.AbsoluteUri;
    }
}
