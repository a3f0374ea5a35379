/*
 * Caches a single customer record in secure storage as fourteen separate entries, one per field
 * under its own fixed key, and rebuilds the record from them. Reading, writing and deleting each
 * walk the same list of keys in the same order, so a new field needs a key plus a line in all
 * three methods. The base class rules carry through: missing or unreadable entries read as null.
 * On an iOS simulator nothing is written or read, so no cached user is found there.
 */
using System.Threading.Tasks;
using SciR.Services;
using Xamarin.Essentials;

namespace SciR.SecStorage
{
    public class CostumerSecStor : BaseSecStor
    {
        #region Constants

        private const string UserId_Ssk = "costu_userid";
        private const string UserLicense_Ssk = "costu_license";
        private const string UserContainerName_Ssk = "costu_containername";
        private const string UserLogin_Ssk = "costu_login";
        private const string UserPswd_Ssk = "costu_pswd";
        private const string UserName_Ssk = "costu_name";
        private const string UserCompany_Ssk = "costu_company";
        private const string UserSite_Ssk = "costu_site";
        private const string UserPosition_Ssk = "costu_position";
        private const string UserEmail_Ssk = "costu_email";
        private const string UserAccessLevel_Ssk = "costu_accesslevel";
        private const string UserPartitionKey_Ssk = "costu_partitionkey";
        private const string UserRowKey_Ssk = "costu_rowkey";
        private const string UserETag_Ssk = "costu_etag";

        #endregion

        public async Task<TableStorageService.CustomerEntity> GetUserCacheAsync()
        {
            var id = await GetIntAsync(UserId_Ssk);
            var license = await GetStringAsync(UserLicense_Ssk);
            var containerName = await GetStringAsync(UserContainerName_Ssk);
            var login = await GetStringAsync(UserLogin_Ssk);
            var password = await GetStringAsync(UserPswd_Ssk);
            var name = await GetStringAsync(UserName_Ssk);
            var company = await GetStringAsync(UserCompany_Ssk);
            var site = await GetStringAsync(UserSite_Ssk);
            var position = await GetStringAsync(UserPosition_Ssk);
            var email = await GetStringAsync(UserEmail_Ssk);
            var accessLevel = await GetIntAsync(UserAccessLevel_Ssk);
            var partitionKey = await GetStringAsync(UserPartitionKey_Ssk);
            var rowKey = await GetStringAsync(UserRowKey_Ssk);
            var eTag = await GetStringAsync(UserETag_Ssk);

            // Login and password are the only required fields. If either is absent, as after
            // DestroyUserCache or a failed write, the whole cache counts as empty and null is
            // returned even though other fields were read.
            if (login == null || password == null)
            {
                return null;
            }

            // A missing id or access level becomes 0. LogIn and Password read and write
            // PartitionKey and RowKey, so the later PartitionKey and RowKey lines win.
            // SetUserCacheAsync stores the same values under both key pairs, so they normally
            // agree.
            return new TableStorageService.CustomerEntity()
            {
                id = id ?? default,
                License = license,
                ContainerName = containerName,
                LogIn = login,
                Password = password,
                Name = name,
                Company = company,
                Site = site,
                Position = position,
                Email = email,
                AccessLevel = accessLevel ?? default,
                PartitionKey = partitionKey,
                RowKey = rowKey,
                ETag = eTag,
            };
        }

        /// <summary>
        /// Writes the fields one after another and needs a non-null user. A null string field
        /// removes its key instead of storing it, so an entity without login or password cannot be
        /// read back. A write that fails is reported and skipped, which leaves the cache partly
        /// updated.
        /// </summary>
        public async Task SetUserCacheAsync(TableStorageService.CustomerEntity user)
        {
            await SetIntAsync(UserId_Ssk, user.id);
            await SetStringAsync(UserLicense_Ssk, user.License);
            await SetStringAsync(UserContainerName_Ssk, user.ContainerName);
            await SetStringAsync(UserLogin_Ssk, user.LogIn);
            await SetStringAsync(UserPswd_Ssk, user.Password);
            await SetStringAsync(UserName_Ssk, user.Name);
            await SetStringAsync(UserCompany_Ssk, user.Company);
            await SetStringAsync(UserSite_Ssk, user.Site);
            await SetStringAsync(UserPosition_Ssk, user.Position);
            await SetStringAsync(UserEmail_Ssk, user.Email);
            await SetIntAsync(UserAccessLevel_Ssk, user.AccessLevel);
            await SetStringAsync(UserPartitionKey_Ssk, user.PartitionKey);
            await SetStringAsync(UserRowKey_Ssk, user.RowKey);
            await SetStringAsync(UserETag_Ssk, user.ETag);
        }

        /// <summary>
        /// Runs synchronously. Each removal catches its own error, so one failing key does not stop
        /// the rest.
        /// </summary>
        public void DestroyUserCache()
        {
            DeleteValue(UserId_Ssk);
            DeleteValue(UserLicense_Ssk);
            DeleteValue(UserContainerName_Ssk);
            DeleteValue(UserLogin_Ssk);
            DeleteValue(UserPswd_Ssk);
            DeleteValue(UserName_Ssk);
            DeleteValue(UserCompany_Ssk);
            DeleteValue(UserSite_Ssk);
            DeleteValue(UserPosition_Ssk);
            DeleteValue(UserEmail_Ssk);
            DeleteValue(UserAccessLevel_Ssk);
            DeleteValue(UserPartitionKey_Ssk);
            DeleteValue(UserRowKey_Ssk);
            DeleteValue(UserETag_Ssk);
        }
    }
}
