// Stand-in for Xamarin.Essentials.Share: the share sheet prints what is shared.
using System;
using System.Threading.Tasks;

namespace Xamarin.Essentials
{
    public class ShareFile
    {
        public ShareFile(string fullPath) { FullPath = fullPath; }

        public string FullPath { get; }
    }

    public class ShareFileRequest
    {
        public string Title { get; set; }
        public ShareFile File { get; set; }
    }

    public static class Share
    {
        public static Task RequestAsync(ShareFileRequest request)
        {
            // This stub prints the request, whereas Xamarin.Essentials opens Android's share
            // sheet.
            Console.WriteLine($"SHARE {request.Title}: {request.File.FullPath}");
            return Task.CompletedTask;
        }
    }
}
