// Stands in for the app's sign-in and applications web API (POST /api/clientAuth, /api/getCustomerApplications).
using System.Security.Cryptography;
using System.Text.Json.Nodes;
using Microsoft.WindowsAzure.Storage;
using ScirEngine;

if (args[0] == "--encrypt")
{
    // Makes a License: base64 of a random IV followed by the AES-256 ciphertext, as Aes256.Decrip reads it.
    using var aes = Aes.Create();
    aes.Key = Aes256.Key;
    Console.WriteLine(Convert.ToBase64String(aes.IV.Concat(aes.EncryptCbc(System.Text.Encoding.UTF8.GetBytes(args[1]), aes.IV)).ToArray()));
    return;
}

var customers = JsonNode.Parse(File.ReadAllText(Path.Combine(AppContext.BaseDirectory, "customers.json")), null, new() { CommentHandling = System.Text.Json.JsonCommentHandling.Skip }).AsArray();

// Uploads each customer's model blobs, <ContainerName>/<application>/<model>.json, into its container.
foreach (var customer in customers)
{
    var folder = Path.Combine(AppContext.BaseDirectory, (string)customer["ContainerName"]);
    using var lic = new Aes256();
    var container = CloudStorageAccount.Parse(lic.Decrip((string)customer["License"])).CreateCloudBlobClient().GetContainerReference((string)customer["ContainerName"]);
    await container.CreateIfNotExistsAsync();
    foreach (var file in Directory.GetFiles(folder, "*.json", SearchOption.AllDirectories))
        await container.GetBlockBlobReference(Path.GetRelativePath(folder, file).Replace('\\', '/')).UploadFromFileAsync(file);
}

var builder = WebApplication.CreateBuilder();
builder.WebHost.UseUrls("http://127.0.0.1:" + args[0]);
builder.Logging.SetMinimumLevel(Microsoft.Extensions.Logging.LogLevel.Warning);
var app = builder.Build();

JsonObject Find(Guest g) => customers.FirstOrDefault(c => (string)c["LogIn"] == g.name && (string)c["Password"] == g.pass)?.AsObject();

// The customer as its table row (PartitionKey LogIn, RowKey Password), without its applications; null when none matches.
app.MapPost("/api/clientAuth", (Guest g) =>
{
    var c = (JsonObject)Find(g)?.DeepClone();
    c?.Remove("Applications");
    if (c != null) { c["PartitionKey"] = g.name; c["RowKey"] = g.pass; }
    return Results.Content(c?.ToJsonString() ?? "null", "application/json");
});
app.MapPost("/api/getCustomerApplications", (Guest g) => Results.Content(Find(g)?["Applications"]?.ToJsonString() ?? "[]", "application/json"));

app.Run();

record Guest(string name, string pass);
