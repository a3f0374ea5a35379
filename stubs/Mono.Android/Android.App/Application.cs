// Stand-in for Android.App.Application (Mono.Android): the process-wide application context.
namespace Android.App
{
    public partial class Application : Android.Content.Context
    {
        public static Android.Content.Context Context { get; } = new Application();
    }
}
