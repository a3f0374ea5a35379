// Stand-in for Android.Content.Intent (Mono.Android): an action with its data, type and extras.
using System.Collections.Generic;

namespace Android.Content
{
    public class Intent
    {
        public const string ActionCreateDocument = "android.intent.action.CREATE_DOCUMENT";
        public const string ActionView = "android.intent.action.VIEW";
        public const string CategoryOpenable = "android.intent.category.OPENABLE";
        public const string ExtraTitle = "android.intent.extra.TITLE";

        /// <summary>
        /// Only string extras are kept here; Android's Intent also carries numbers, arrays,
        /// parcelables and other types.
        /// </summary>
        readonly Dictionary<string, string> extras = new Dictionary<string, string>();

        public Intent() { }

        public Intent(string action) { Action = action; }

        public string Action { get; }
        public Android.Net.Uri Data { get; private set; }
        public string Type { get; private set; }

        // The host's picker offers only openable files, so the category changes nothing here.
        public Intent AddCategory(string category) => this;

        public Intent SetType(string type) { Type = type; return this; }

        public Intent SetData(Android.Net.Uri data) { Data = data; return this; }

        public Intent SetDataAndType(Android.Net.Uri data, string type) { Data = data; Type = type; return this; }

        public Intent PutExtra(string name, string value) { extras[name] = value; return this; }

        public string GetStringExtra(string name) => extras.TryGetValue(name, out string value) ? value : null;
    }
}
