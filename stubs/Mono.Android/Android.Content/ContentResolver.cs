// Stand-in for Android.Content.ContentResolver (Mono.Android): opens the files behind file:// URIs.
using System.IO;

namespace Android.Content
{
    public class ContentResolver
    {
        public Stream OpenInputStream(Android.Net.Uri uri) => File.OpenRead(uri.Path);

        public Stream OpenOutputStream(Android.Net.Uri uri) => File.Create(uri.Path);
    }
}
