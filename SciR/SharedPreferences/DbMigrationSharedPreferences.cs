/*
 * Records in three Xamarin.Essentials Preferences booleans whether each one-time move from the
 * LiteDB store has finished. Each getter returns false when its key was never written, so a fresh
 * install counts as not yet moved.
 */
using Xamarin.Essentials;

namespace SciR.SharedPreferences
{
    /// <summary>
    /// Flags of the one-time moves from the old LiteDB store (sign-in cache, applications, samples).
    /// </summary>
    public class DbMigrationSharedPreferences
    {
        /// <summary>
        /// These key strings persist across launches; renaming a key reads as false again and makes
        /// its move run a second time.
        /// </summary>
        private const string UserLoginCacheMigrated_Key = "dbmig_userlogincache";
        private const string ApplicationsMigrated_Key = "dbmig_applications";
        private const string SamplesMigrated_Key = "dbmig_samples";

        public bool GetUserLoginCacheMigrated() => Preferences.Get(UserLoginCacheMigrated_Key, false);
        public void SetUserLoginCacheMigrated(bool value) => Preferences.Set(UserLoginCacheMigrated_Key, value);

        public bool GetApplicationsMigrated() => Preferences.Get(ApplicationsMigrated_Key, false);
        public void SetApplicationsMigrated(bool value) => Preferences.Set(ApplicationsMigrated_Key, value);

        public bool GetSamplesMigrated() => Preferences.Get(SamplesMigrated_Key, false);
        public void SetSamplesMigrated(bool value) => Preferences.Set(SamplesMigrated_Key, value);
    }
}
