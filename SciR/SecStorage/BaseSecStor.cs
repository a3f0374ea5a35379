/*
 * Wraps Xamarin.Essentials SecureStorage for subclasses so that reads come back as a string or
 * nullable int and writes never throw. The typed getters and setters all go through two private
 * helpers. Those helpers catch every exception, report it to App.TrackException and carry on, and
 * they skip storage entirely on an iOS simulator.
 */
using System;
using System.Threading.Tasks;
using Xamarin.Essentials;
using Xamarin.Forms;

namespace SciR.SecStorage
{
    public abstract class BaseSecStor
    {
        protected Task<string> GetStringAsync(string key)
        {
            return GetSecStorageStrValueAsync(key);
        }

        protected Task SetStringAsync(string key, string value)
        {
            return SetSecStorageStrValueAsync(key, value);
        }

        protected async Task<int?> GetIntAsync(string key)
        {
            var strVal = await GetSecStorageStrValueAsync(key);
            if(strVal == null)
            {
                return null;
            }
            // A stored value that is not an integer reads as null, just like a missing key. For
            // example, "42" gives 42 but "4x" gives null.
            return int.TryParse(strVal, out int convInt) ? (int?)convInt : null;
        }

        protected Task SetIntAsync(string key, int value)
        {
            return SetSecStorageStrValueAsync(key, value.ToString());
        }

        /// <summary>
        /// Unlike reads and writes, removal is not skipped on an iOS simulator. A failure is only
        /// reported, so the caller cannot tell whether the key is gone.
        /// </summary>
        protected void DeleteValue(in string key)
        {
            try
            {
                SecureStorage.Remove(key);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        private async Task<string> GetSecStorageStrValueAsync(string key)
        {
            //Secure Storage is not used on the iOS simulator
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                return null;
            }

            try
            {
                return await SecureStorage.GetAsync(key);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                // A storage error therefore looks the same to callers as a key that was never
                // written.
                return null;
            }
        }

        private async Task SetSecStorageStrValueAsync(string key, string value)
        {
            //Secure Storage is not used on the iOS simulator
            if (Device.RuntimePlatform == Device.iOS && DeviceInfo.DeviceType == DeviceType.Virtual)
            {
                return;
            }

            try
            {
                // Secure storage takes no null: a null value removes the key, so no older value
                // is read back in its place.
                if (value == null)
                {
                    SecureStorage.Remove(key);
                    return;
                }
                await SecureStorage.SetAsync(key, value);
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }
    }
}
