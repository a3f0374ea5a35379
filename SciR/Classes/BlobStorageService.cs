/*
 * Loads a customer's application models from Azure Blob storage into the local application store,
 * and uploads the customer's local database file to the cloud. GetCustomerApplications parses a
 * connection string and lists the top level of a container. Each virtual directory becomes one
 * application, and each blob inside it is a JSON model of that application. Pages of results are
 * followed with continuation tokens. UploadCustomerBlob decrypts the customer's license into a
 * connection string and copies a database file from the documents folder to a "-databases"
 * container.
 */
using Microsoft.WindowsAzure.Storage.Blob;
using Newtonsoft.Json;
using ScirEngine;
using SciR.SqliteDatabase.LocalDatasource;
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Xamarin.Forms;
using static SciR.Services.TableStorageService;

namespace SciR.Classes
{
    public class BlobStorageService
    {
        //methods
        public async Task GetCustomerApplications(string customerLicense, string customerContainer)
        {
            // If the connection string does not parse, the method returns without doing anything
            // or reporting it. Any exception from the listing is handed to App.TrackException and
            // is not rethrown.
            try
            {
                if (Microsoft.WindowsAzure.Storage.CloudStorageAccount.TryParse(customerLicense,
                                                          out Microsoft.WindowsAzure.Storage.CloudStorageAccount storageAccount))
                {
                    var cloudBlobClient = storageAccount.CreateCloudBlobClient();

                    await ListApplicationFoldersAsync(cloudBlobClient.GetContainerReference(customerContainer), cloudBlobClient).ConfigureAwait(false);
                }

            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }

        private static async System.Threading.Tasks.Task ListApplicationFoldersAsync(CloudBlobContainer container, CloudBlobClient cloudBlobClient)
        {
            BlobContinuationToken continuationToken = null;
            try
            {
                do
                {
                    // A non-flat listing with a null prefix returns the container's top-level
                    // blobs and virtual directories only, one page per call.
                    BlobResultSegment resultSegment = await container.ListBlobsSegmentedAsync(null, false, BlobListingDetails.Metadata, null, continuationToken, null, null).ConfigureAwait(false);
                    foreach (IListBlobItem item in resultSegment.Results)
                    {
                        if (item is CloudBlobDirectory)
                        {
                            CloudBlobDirectory directory = (CloudBlobDirectory)item;

                            Console.WriteLine("Virtual directory prefix: {0}", directory.Prefix);
                            // Directories are handled one at a time, each awaited before the next
                            // item, so applications are saved in listing order.
                            await ListApplicationParametersAsync(container, directory.Prefix, cloudBlobClient );
                        }
                        else
                        {
                            CloudBlob blob = (CloudBlob)item;
                            Console.WriteLine("Blob name: {0}", blob.Name);
                        }

                        Console.WriteLine();
                    }

                    // A null token means the last page was read and ends the loop.
                    continuationToken = resultSegment.ContinuationToken;

                } while (continuationToken != null);

            }
            catch (Microsoft.WindowsAzure.Storage.StorageException e)
            {
                Console.WriteLine(e.Message);
                // Passed on, so GetCustomerApplications reports that no application was loaded.
                throw;
            }
        }
        /// <summary>
        /// Builds one application from a directory prefix and saves it locally. The name is the
        /// prefix upper-cased with slashes removed: "wheat/" becomes "WHEAT".
        /// </summary>
        private static async System.Threading.Tasks.Task ListApplicationParametersAsync(CloudBlobContainer container, string prefix, CloudBlobClient cloudBlobClient)
        {
            BlobContinuationToken continuationToken = null;
            try
            {
                List<UniversalApplication> customerApplications = new List<UniversalApplication>();
                UniversalApplication app = new UniversalApplication();
                app.Models = new List<UniversalModel>();
                app.Name = prefix.ToUpper().Replace("/", "");

                do
                {
                    BlobResultSegment resultSegment = await container.ListBlobsSegmentedAsync(prefix, false, BlobListingDetails.Metadata, null, continuationToken, null, null).ConfigureAwait(false);
                    foreach (IListBlobItem item in resultSegment.Results)
                    {
                        // Nested sub-directories are not CloudBlob instances, so they are skipped
                        // here.
                        CloudBlob blob = item as CloudBlob;
                        if (blob != null)
                        {
                            CloudBlockBlob cloudBlockBlob = new CloudBlockBlob(new Uri(blob.Uri.ToString()), cloudBlobClient.Credentials);
                            var json = await container.GetBlockBlobReference(blob.Name).DownloadTextAsync().ConfigureAwait(false) ;
                            UniversalModel model = JsonConvert.DeserializeObject<UniversalModel>(json);
                            // The model name is the blob name without the prefix and ".json",
                            // upper-cased: "wheat/protein.json" becomes "PROTEIN".
                            model.ApplicationName = blob.Name.Replace(prefix, "").Replace(".json", "").ToUpper();
                            
                            app.Models.Add(model);
                        }

                    }
                    continuationToken = resultSegment.ContinuationToken;

                } while (continuationToken != null);
                // The app is added once, with the models of every result page.
                customerApplications.Add(app);
                // Saving also needs loggedInCustomer, from TableStorageService, to have a
                // non-empty ContainerName.
                if(customerApplications.Count > 0 && loggedInCustomer.ContainerName.Length != 0)
                {
                    
                    for (int i = 0; i < customerApplications.Count; i++)
                    {
                        // The store is resolved through the Xamarin.Forms DependencyService as a
                        // global instance.
                        await DependencyService.Get<IApplicationLocalDatasource>(DependencyFetchTarget.GlobalInstance).SaveAsync(customerApplications[i]).ConfigureAwait(false);


                    }
                }

            }
            catch (Microsoft.WindowsAzure.Storage.StorageException e)
            {
                // A storage error is written to the console and swallowed, so nothing from this
                // directory is saved. Other errors, such as a JSON failure, reach the caller.
                Console.WriteLine(e.Message);
            }
        }
        public static async Task UploadCustomerBlob(CustomerEntity customer)
        {
            try
            {
                Aes256 enc = new Aes256();

                // The license is stored encrypted and is decrypted into the connection string
                // before parsing.
                if (Microsoft.WindowsAzure.Storage.CloudStorageAccount.TryParse(enc.Decrip(customer.License),
                                                          out Microsoft.WindowsAzure.Storage.CloudStorageAccount storageAccount))
                {
                    var cloudBlobClient = storageAccount.CreateCloudBlobClient();
                    // Blob container names must be lowercase, so "Acme" becomes "acme-databases".
                    string newContainer = (customer.ContainerName + "-databases").ToLower();
                    Microsoft.WindowsAzure.Storage.Blob.CloudBlobContainer container = cloudBlobClient.GetContainerReference(newContainer);
                    await container.CreateIfNotExistsAsync().ConfigureAwait(false);
                    // This blocks the calling thread for 30 seconds before the upload starts.
                    System.Threading.Thread.Sleep(30000);
                    string localDatabaseFolder = Environment.GetFolderPath(Environment.SpecialFolder.MyDocuments);
                    // For Company "Acme" and PartitionKey "42", the file is "Acme-42-database.db".
                    string localDatabaseName = customer.Company + "-" + customer.PartitionKey;
                    string localFile = System.IO.Path.Combine(localDatabaseFolder, localDatabaseName + "-database.db");

                    // The blob is named after the database file; the full local path is the source.
                    await container.GetBlockBlobReference(System.IO.Path.GetFileName(localFile)).UploadFromFileAsync(localFile).ConfigureAwait(false);

                }

            }
            catch (Exception ex)
            {
                App.TrackException(ex);
            }
        }


    }
}
