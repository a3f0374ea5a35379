using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Android.OS;
using SciR.Droid;
using Xunit;

// Starts the app once as the Android host does (main looper thread, MainActivity, Forms) with HOME a fresh device folder.
public sealed class AppFixture : IDisposable
{
    readonly Handler main = new Handler(Looper.MainLooper);

    public string Home { get; } = Path.Combine(Path.GetTempPath(), "scir-device-" + Guid.NewGuid().ToString("N"));

    public AppFixture()
    {
        Directory.CreateDirectory(Path.Combine(Home, "Documents"));
        Environment.SetEnvironmentVariable("HOME", Home);
        var started = new TaskCompletionSource<bool>();
        new Thread(() =>
        {
            Looper.PrepareMainLooper();
            try { new MainActivity().PerformCreate(null); started.SetResult(true); }
            catch (Exception e) { started.SetException(e); }
            Looper.Loop();
        }) { IsBackground = true }.Start();
        started.Task.GetAwaiter().GetResult();
    }

    /// <summary>Runs func on the main thread and gives its result (await it when func returns a task).</summary>
    public T OnMain<T>(Func<T> func)
    {
        var result = new TaskCompletionSource<T>();
        main.Post(() => { try { result.SetResult(func()); } catch (Exception e) { result.SetException(e); } });
        return result.Task.GetAwaiter().GetResult();
    }

    /// <summary>Waits up to 10 s for a condition checked on the main thread, as a user waits for the screen.</summary>
    public async Task<bool> Until(Func<bool> condition)
    {
        for (var clock = Stopwatch.StartNew(); clock.Elapsed < TimeSpan.FromSeconds(10); await Task.Delay(50))
            if (OnMain(condition)) return true;
        return false;
    }

    public void Dispose()
    {
        Looper.MainLooper.Quit();
        try { Directory.Delete(Home, true); } catch (IOException) { }
    }
}

[CollectionDefinition("App")]
public class AppCollection : ICollectionFixture<AppFixture> { }
