// Stand-in for Android.Runtime.ResourceIdManager (Mono.Android): runs the calling app's Resource.UpdateIdValues once, as the runtime does.
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace Android.Runtime
{
    public static class ResourceIdManager
    {
        static bool _updated;

        [MethodImpl(MethodImplOptions.NoInlining)]
        public static void UpdateIdValues()
        {
            if (_updated)
                return;
            _updated = true;
            foreach (MethodInfo update in Assembly.GetCallingAssembly().GetTypes().Where(t => t.Name == "Resource")
                         .Select(t => t.GetMethod("UpdateIdValues", BindingFlags.Public | BindingFlags.Static)).Where(m => m != null))
                update.Invoke(null, null);
        }
    }
}
