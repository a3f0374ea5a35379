// Stand-in for Android.App.Activity (Mono.Android): the screen's lifecycle; the host drives it through the Perform/Dispatch hooks.
using System;
using Android.Content;
using Android.OS;

namespace Android.App
{
    public enum Result
    {
        Ok = -1
    }

    public partial class Activity : Context
    {
        /// <summary>Raised for each started activity with its request code (-1 for StartActivity); the host answers it.</summary>
        public static event Action<Activity, Intent, int> ActivityStarted;

        public ContentResolver ContentResolver { get; } = new ContentResolver();

        protected virtual void OnCreate(Bundle savedInstanceState) { }

        protected virtual void OnActivityResult(int requestCode, Result resultCode, Intent data) { }

        public void StartActivity(Intent intent) => ActivityStarted?.Invoke(this, intent, -1);

        public void StartActivityForResult(Intent intent, int requestCode) => ActivityStarted?.Invoke(this, intent, requestCode);

        public void PerformCreate(Bundle savedInstanceState) => OnCreate(savedInstanceState);

        public void DispatchActivityResult(int requestCode, Result resultCode, Intent data) => OnActivityResult(requestCode, resultCode, data);
    }
}
