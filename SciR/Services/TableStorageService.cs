/*
 * Connects the signed-in customer to a remote web API and to Azure Table storage. Credentials are
 * posted as JSON to fetch the customer record and the customer's application models, which are
 * grouped into applications and saved to the local datasource. Local readings are pushed into a
 * 'readings' table in a storage account whose connection string comes from passing the customer's
 * License through Aes256.Decrip. Readings the service accepts are deleted locally, and failures
 * are recorded in a 'logReadingsTable' in the same account. Errors go to App.TrackException and
 * mostly become null results rather than exceptions.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Threading.Tasks;
using Microsoft.Azure.Cosmos.Table;
using Newtonsoft.Json;
using SciR.Classes;
using SciR.Models;
using ScirEngine;
using SciR.SqliteDatabase.LocalDatasource;
using Xamarin.Forms;
using System.IO;

namespace SciR.Services
{
    public class TableStorageService
    {
        public static CustomerEntity loggedInCustomer { get; set; }

        /// <summary>
        /// Returns AuthCustomer's result unchanged. Null means either a failed call or a body that
        /// deserialized to null.
        /// </summary>
        public async Task<CustomerEntity> GetUser(string customerLogin, string customerPass)
        {
            try
            {
                CustomerEntity customerModel = await AuthCustomer(customerLogin, customerPass).ConfigureAwait(false);

                if (customerModel != null)
                {
                    return customerModel;
                }
                return null;
            }
            catch(Exception ex)
            {
                App.TrackException(ex);
                return null;
            }
        }

        /// <summary>
        /// Posts the credentials as UTF-8 JSON to /api/clientAuth, under the base address in the
        /// SCIR_API_URL environment variable or a fixed fallback, and deserializes the whole
        /// response body into a CustomerEntity. The request and response calls are synchronous, so
        /// the returned task is already finished and the calling thread waits out the round trip. A
        /// non-success status makes GetResponse throw a WebException, so it also yields null.
        /// </summary>
        public async Task<CustomerEntity> AuthCustomer(string user, string pass)
        {
            try
            {
                CustomerEntity auth = new CustomerEntity();

                // Guest's property names set the wire format, so the body looks like {"name": ...,
                // "pass": ...}.
                var guest = new Guest { name = user, pass = pass };
                string json = JsonConvert.SerializeObject(guest);

                var httpWebRequest = (HttpWebRequest)WebRequest.Create((Environment.GetEnvironmentVariable("SCIR_API_URL") ?? "https://mobile-api.example") + "/api/clientAuth");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";

                var streamWriter = httpWebRequest.GetRequestStream();
                var dataBytes = System.Text.Encoding.UTF8.GetBytes(json);
                streamWriter.Write(dataBytes, 0, dataBytes.Length);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var encoding = System.Text.Encoding.UTF8;

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), encoding))
                {
                    auth = JsonConvert.DeserializeObject<CustomerEntity>(streamReader.ReadToEnd());
                }

                return auth;
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                return null;
            }
        }

        private class Guest
        {
            public string name { get; set; }
            public string pass { get; set; }
        }

        /// <summary>
        /// Customer record as the API returns it and as CostumerSecStor caches it. As a TableEntity
        /// it also carries PartitionKey, RowKey, Timestamp and ETag.
        /// </summary>
        public class CustomerEntity : TableEntity
        {
            //Constructors
            public CustomerEntity()
            {
                PartitionKey = LogIn;
                RowKey = Password;
            }
            public int id { get; set; }
            public string License { get; set; }
            public string ContainerName { get; set; }
            // The keys are the login and the password, kept in step as they are set.
            public string LogIn { get { return PartitionKey; } set { PartitionKey = value; } }
            public string Password { get { return RowKey; } set { RowKey = value; } }
            public string Name { get; set; }
            public string Company { get; set; }
            public string Site { get; set; }
            public string Position { get; set; }
            public string Email { get; set; }
            public int AccessLevel { get; set; }
        }

        /// <summary>
        /// Posts the same credentials to /api/getCustomerApplications, converts each returned
        /// entity to a UniversalModel and groups the models by ApplicationName into
        /// UniversalApplication objects. Each application is saved through the registered
        /// IApplicationLocalDatasource before the list is returned. Any failure, a save included,
        /// yields null, while applications saved before it stay saved.
        /// </summary>
        public async Task<List<UniversalApplication>> GetCustomerCloudApplications(string UserName, string Pass)
        {
            try
            {
                List<UniversalModelEntity> applications= new List<UniversalModelEntity>();
                var guest = new Guest { name = UserName, pass = Pass };
                string json = JsonConvert.SerializeObject(guest);

                var httpWebRequest = (HttpWebRequest)WebRequest.Create((Environment.GetEnvironmentVariable("SCIR_API_URL") ?? "https://mobile-api.example") + "/api/getCustomerApplications?code=YOUR_FUNCTION_KEY");
                httpWebRequest.Method = "POST";
                httpWebRequest.ContentType = "application/json";

                var streamWriter = httpWebRequest.GetRequestStream();
                var dataBytes = System.Text.Encoding.UTF8.GetBytes(json);
                streamWriter.Write(dataBytes, 0, dataBytes.Length);

                var httpResponse = (HttpWebResponse)httpWebRequest.GetResponse();
                var encoding = System.Text.Encoding.UTF8;

                using (var streamReader = new StreamReader(httpResponse.GetResponseStream(), encoding))
                {
                    var result = streamReader.ReadToEnd(); //Convert stream into a string
                    // If the body is the JSON literal null, applications is null and the Count
                    // read below throws, so the method returns null.
                    applications = JsonConvert.DeserializeObject<List<UniversalModelEntity>>(result);
                    List<UniversalApplication> scirApps = new List<UniversalApplication>();

                    var converter = new UniversalConverters(); //Converters from JSON entity to model
                    var scirApp = new UniversalApplication();
                    for (int i = 0; i < applications.Count; i++)
                    {
                        UniversalModel model;

                        model = converter.jsonModelToUniversalModel(applications[i]);

                        // Grouping example: entities for apps A, B, A give two applications, with
                        // A holding two models in arrival order and B holding one.
                        if (scirApps.Any(item => item.Name == applications[i].ApplicationName))
                        {
                            scirApps.First(item => item.Name == applications[i].ApplicationName).Models.Add(model);
                        }
                        else
                        {
                            scirApp = new UniversalApplication();
                            // A fresh random Guid is made on every call, so the same application
                            // fetched twice gets two different Ids.
                            scirApp.Id = Guid.NewGuid();
                            scirApp.Name = applications[i].ApplicationName;
                            scirApp.Models = new List<UniversalModel>();
                            scirApp.Models.Add(model);
                            scirApps.Add(scirApp);
                        }
                    }

                    for (int i = 0; i < scirApps.Count; i++)
                    {
                        await DependencyService.Get<IApplicationLocalDatasource>().SaveAsync(scirApps[i]).ConfigureAwait(false);
                    }

                    return scirApps;
                }
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                return null;
            }
        }

        /// <summary>
        /// Uploads each local reading with InsertOrMerge into the customer's 'readings' table,
        /// creating the table first if needed. Nothing happens unless there is a customer with a
        /// non-empty License and at least one reading. Readings are sent one at a time, and an
        /// error on one is caught inside the loop, so the rest are still tried.
        /// </summary>
        public static async Task insertReadings(CustomerEntity customer, List<SampleData> localReadings)
        {
            try
            {
                Aes256 customerLic = new Aes256();
                if (customer != null && customer.License.Length != 0 && localReadings != null && localReadings.Count > 0)
                {
                    CloudStorageAccount csa = CloudStorageAccount.Parse(customerLic.Decrip(customer.License));
                    CloudTableClient tablesClient = csa.CreateCloudTableClient();
                    CloudTable readingsTable = tablesClient.GetTableReference("readings");
                    await readingsTable.CreateIfNotExistsAsync().ConfigureAwait(false);

                    foreach (var item in localReadings)
                    {
                        //No name, push default name
                        try
                        {
                            if (item.Name == null)
                            {
                                // An unnamed reading is named from its timestamp and saved locally
                                // with cloudSync false before upload, so the new name is kept even
                                // if the upload then fails.
                                item.Name = "SampleName " + item.DateTime;
                                item.cloudSync = false;
                                await DependencyService.Get<ISampleLocalDatasource>().UpdateAsync(item);
                            }

                            //Upload
                            UniversalConverters converters = new UniversalConverters();
                            TableOperation insertOperation = TableOperation.InsertOrMerge(converters.sampleDataToUniversalSampleData(customer, item));
                            TableResult tableResult = readingsTable.Execute(insertOperation);
                            bool response = tableResult.HttpStatusCode == (int)HttpStatusCode.NoContent;
                            // The cast works only if the result object is a UniversalSampleData.
                            // Any other type throws, and the per-reading catch logs the error and
                            // keeps the reading.
                            UniversalSampleData result = (UniversalSampleData)tableResult.Result;

                            //Needs correct ETag to confirm is Update
                            if (result != null && result.ETag != null)
                            {
                                if (response)
                                {
                                    // The local copy is deleted only after a 204 No Content and a
                                    // result with an ETag, so a reading is kept whenever the
                                    // outcome is unclear. Sending it again merges onto any stored
                                    // entity with the same keys instead of failing.
                                    await DependencyService.Get<ISampleLocalDatasource>().DeleteAsync(item);
                                }

                            }

                        }
                        catch (Exception ex)
                        {
                            //Error with this particular reading; it is kept locally and logged
                            insertLog(customer, item, ex);
                            App.TrackException(ex);
                        }
                    }
                }
                customerLic.Dispose();
            }
            catch (Exception ex)
            {
                App.TrackException(ex);
                // A failure outside the per-reading loop, such as parsing the connection string or
                // creating the table, is logged against a placeholder reading that carries only
                // this name.
                var ex_item = new SampleData();
                ex_item.Name = "insertReadings() exception";
                insertLog(customer, ex_item, ex);
            }
        }

        /// <summary>
        /// Builds a log entity from the customer's PartitionKey and Email, the local time, the
        /// exception's message, stack trace and source, and the reading as JSON. It then
        /// InsertOrMerges that entity into 'logReadingsTable' in the account used for readings. Its
        /// own failures are caught and only reported.
        /// </summary>
        private static async Task insertLog(CustomerEntity customer, SampleData item, Exception exc)
        {
            try
            {
                //Upload log to Cloud Readings Table
                ScirEngine.Aes256 customerLic = new ScirEngine.Aes256();
                UniversalLogEntity clog = new UniversalLogEntity();
                // PartitionKey is the same value LogIn returns, since LogIn reads it.
                clog.user = customer.PartitionKey;
                clog.info = customer.Email;
                // DateTime.Now.ToString() follows the device's time zone and culture, so the date
                // text differs between devices.
                clog.date = DateTime.Now.ToString();
                clog.log = exc.Message + " stacktrace: " + exc.StackTrace + " source: " + exc.Source;
                clog.item = Newtonsoft.Json.JsonConvert.SerializeObject(item);

                CloudStorageAccount csa = CloudStorageAccount.Parse(customerLic.Decrip(customer.License));
                CloudTableClient tablesClient = csa.CreateCloudTableClient();
                CloudTable log_readingsTable = tablesClient.GetTableReference("logReadingsTable");
                log_readingsTable.CreateIfNotExists();

                TableOperation insertOperation = TableOperation.InsertOrMerge(clog);

                log_readingsTable.Execute(insertOperation);

            }
            catch (Exception innerExc)
            {
                App.TrackException(innerExc);
            }

        }
    }
}
