//stand-in for the Windows Azure SDK 1.x storage client library, which no registry serves.
//RestAPIClass.cs names its namespaces and calls none of its members, so only the namespace is declared here.
namespace Microsoft.WindowsAzure.StorageClient
{
}
