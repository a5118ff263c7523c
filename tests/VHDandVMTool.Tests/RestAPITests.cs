using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Xml;
using CopyAzureStorage;
using Xunit;

namespace VHDandVMTool.Tests
{
    //starts the management service stand-in on a free loopback port, from the test output folder where the program's XSLT folder and the test certificate lie
    public class ManagementServiceStandIn : IDisposable
    {
        public string ManagementURL;
        private Process managementProcess;

        public ManagementServiceStandIn()
        {
            // Makes the output folder the process-wide current directory, so the relative names
            // ManagementService.exe and management.pem resolve there.
            Environment.CurrentDirectory = AppDomain.CurrentDomain.BaseDirectory;
            TcpListener freePortListener = new TcpListener(IPAddress.Loopback, 0);
            freePortListener.Start();
            ManagementURL = "http://127.0.0.1:" + ((IPEndPoint)freePortListener.LocalEndpoint).Port + "/";
            freePortListener.Stop();
            // UseShellExecute must be false for RedirectStandardOutput to work.
            managementProcess = Process.Start(new ProcessStartInfo("mono", "ManagementService.exe " + ManagementURL) { UseShellExecute = false, RedirectStandardOutput = true });
            managementProcess.StandardOutput.ReadLine();
        }

        public void Dispose()
        {
            managementProcess.Kill();
        }
    }

    public class RestAPITests : IClassFixture<ManagementServiceStandIn>
    {
        private const string azureNamespace = "http://schemas.microsoft.com/windowsazure";
        private ManagementServiceStandIn managementService;

        public RestAPITests(ManagementServiceStandIn managementService)
        {
            this.managementService = managementService;
        }

        private RestAPICallRequest NewRequest(string apiOperation, string apiMethod, string apiPath, string apiPostText)
        {
            // Callers pass the HTTP verb first, which lands in APIOperation, and the action name
            // second, which lands in APIMethod.
            return new RestAPICallRequest { APIURL = managementService.ManagementURL + "subscription" + apiPath, APIOperation = apiOperation, APIMethod = apiMethod, APIPostText = apiPostText, APICertificatePath = "management.pem" };
        }

        private RestAPICallResponse CreateDeployment(string serviceName, string roles)
        {
            // The deployment name is the service name plus "dep", for example "importsvcdep",
            // which the add-role and by-name paths use. The Production slot serves the
            // deploymentslots paths. The i prefix is declared here so the i:type attribute in
            // RoleXml resolves.
            string deploymentXml = "<Deployment xmlns=\"" + azureNamespace + "\" xmlns:i=\"http://www.w3.org/2001/XMLSchema-instance\"><Name>" + serviceName + "dep</Name><DeploymentSlot>Production</DeploymentSlot><Label>" + serviceName + "</Label><RoleList>" + roles + "</RoleList></Deployment>";
            return new RestAPI().ProcessRestAPI(NewRequest("POST", "CREATEDEPLOYMENT", "/services/hostedservices/" + serviceName + "/deployments", deploymentXml));
        }

        private static string RoleXml(string roleName, string roleChildren)
        {
            // roleChildren goes between RoleType and OSVirtualHardDisk. RoleSize is always Small,
            // which the export file names pick up. The i prefix is bound only inside
            // CreateDeployment's document.
            return "<Role i:type=\"PersistentVMRole\"><RoleName>" + roleName + "</RoleName><OsVersion>2</OsVersion><RoleType>PersistentVMRole</RoleType>" + roleChildren + "<OSVirtualHardDisk><MediaLink>http://store.blob.core.windows.net/vhds/" + roleName + ".vhd</MediaLink></OSVirtualHardDisk><RoleSize>Small</RoleSize></Role>";
        }

        [Fact]
        public void CreatedDeploymentIsAsyncAndItsOperationSucceeds()
        {
            RestAPICallResponse createResponse = CreateDeployment("asyncsvc", RoleXml("web", ""));
            Assert.False(createResponse.HasError, createResponse.ErrorText);
            Assert.True(createResponse.HasAsync);
            RestAPICallResponse statusResponse = new RestAPI().ProcessRestAPI(NewRequest("GET", "GETOPERATIONSTATUS", "/operations/" + createResponse.ASyncId, null));
            Assert.Equal("Succeeded", statusResponse.Status);
            Assert.False(statusResponse.HasAsync);
        }

        [Fact]
        public void ImportCountsTheRolesAndZeroWhereThereIsNoDeployment()
        {
            CreateDeployment("importsvc", RoleXml("web", ""));
            Assert.Equal(1, new RestAPI().ProcessRestAPI(NewRequest("GET", "GETVMDETAILSIMPORT", "/services/hostedservices/importsvc/deploymentslots/Production", null)).VMRoleCount);
            RestAPICallResponse addRoleResponse = new RestAPI().ProcessRestAPI(NewRequest("POST", "ADDROLE", "/services/hostedservices/importsvc/deployments/importsvcdep/roles", "<PersistentVMRole xmlns=\"" + azureNamespace + "\"><RoleName>db</RoleName><RoleSize>Small</RoleSize></PersistentVMRole>"));
            Assert.True(addRoleResponse.HasAsync);
            Assert.Equal(2, new RestAPI().ProcessRestAPI(NewRequest("GET", "GETVMDETAILSIMPORT", "/services/hostedservices/importsvc/deployments/importsvcdep", null)).VMRoleCount);
            RestAPICallResponse missingResponse = new RestAPI().ProcessRestAPI(NewRequest("GET", "GetVMDetailsImport", "/services/hostedservices/missingsvc/deploymentslots/Production", null));
            Assert.Equal(0, missingResponse.VMRoleCount);
            Assert.False(missingResponse.HasError);
        }

        [Fact]
        public void FailedCallsReturnTheirError()
        {
            RestAPICallRequest unknownOperationRequest = NewRequest("GET", "GETOPERATIONSTATUS", "/operations/neverissued", null);
            RestAPICallResponse unknownOperationResponse = new RestAPI().ProcessRestAPI(unknownOperationRequest);
            Assert.True(unknownOperationResponse.HasError);
            Assert.Equal(unknownOperationRequest.APIURL, unknownOperationResponse.ErrorURL);
            Assert.Equal("GET", unknownOperationResponse.ErrorOperation);
            Assert.Contains("The resource /subscription/operations/neverissued does not exist.", unknownOperationResponse.ErrorText);

            Assert.True(new RestAPI().ProcessRestAPI(NewRequest("POST", "CREATEDEPLOYMENT", "/services/hostedservices/badsvc/deployments", "not xml")).HasError);
        }

        [Fact]
        public void ExportWritesTheBackupVMAndRoleFilesOfOneVM()
        {
            // Two roles, where web carries an empty DataVirtualHardDisks element that the VM file
            // is later expected to drop.
            CreateDeployment("exportsvc", RoleXml("web", "<DataVirtualHardDisks/>") + RoleXml("db", ""));
            // The unique folder keeps runs apart, and the trailing separator is needed because
            // file paths below are built by plain concatenation.
            string exportFolder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N")) + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(exportFolder);
            RestAPICallRequest exportRequest = NewRequest("GET", "GETVMDETAILSEXPORT", "/services/hostedservices/exportsvc/deploymentslots/Production", null);
            exportRequest.ServiceName = "exportsvc";
            exportRequest.VMName = "web";
            exportRequest.Location = "West";
            exportRequest.VMStoragePath = exportFolder;
            RestAPICallResponse exportResponse = new RestAPI().ProcessRestAPI(exportRequest);
            Assert.False(exportResponse.HasError, exportResponse.ErrorText);
            Assert.Equal(2, exportResponse.VMRoleCount);
            string[] exportedFiles = Array.ConvertAll(Directory.GetFiles(exportFolder), Path.GetFileName);
            Array.Sort(exportedFiles, StringComparer.Ordinal);
            // Traced from the inputs: service exportsvc, deployment exportsvcdep, VM web, location
            // West and size Small give the ROLE and VM names, and the BACKUP name drops the
            // deployment and size. Sorting is ordinal, so the order is fixed.
            Assert.Equal(new[] { "exportsvc_exportsvcdep_web_West_Small_ROLE.xml", "exportsvc_exportsvcdep_web_West_Small_VM.xml", "exportsvc_web_West_BACKUP.xml" }, exportedFiles);

            XmlNamespaceManager azureNamespaces = new XmlNamespaceManager(new NameTable());
            azureNamespaces.AddNamespace("azure", azureNamespace);
            XmlDocument backupFile = new XmlDocument();
            backupFile.Load(exportFolder + "exportsvc_web_West_BACKUP.xml");
            // The backup keeps the whole deployment, both roles included.
            Assert.Equal(2, backupFile.SelectNodes("/azure:Deployment/azure:RoleList/azure:Role", azureNamespaces).Count);
            XmlDocument vmFile = new XmlDocument();
            vmFile.Load(exportFolder + "exportsvc_exportsvcdep_web_West_Small_VM.xml");
            Assert.Equal("web", vmFile.SelectSingleNode("/azure:Deployment/azure:RoleList/azure:Role/azure:RoleName", azureNamespaces).InnerText);
            Assert.Equal(1, vmFile.SelectNodes("//azure:Role", azureNamespaces).Count);
            Assert.Null(vmFile.SelectSingleNode("//azure:PrivateID|//azure:Status|//azure:Url|//azure:OsVersion|//azure:DataVirtualHardDisks", azureNamespaces));
            Assert.NotNull(vmFile.SelectSingleNode("/azure:Deployment/azure:Label", azureNamespaces));
            XmlDocument roleFile = new XmlDocument();
            roleFile.Load(exportFolder + "exportsvc_exportsvcdep_web_West_Small_ROLE.xml");
            // The role file's root is PersistentVMRole, the shape that add role takes.
            Assert.Equal("web", roleFile.SelectSingleNode("/azure:PersistentVMRole/azure:RoleName", azureNamespaces).InnerText);
        }

        [Fact]
        public void ExportOfADeploymentWithoutRolesFails()
        {
            // An empty RoleList, so the deployment has no role named web to export.
            CreateDeployment("emptysvc", "");
            RestAPICallRequest exportRequest = NewRequest("GET", "GETVMDETAILSEXPORT", "/services/hostedservices/emptysvc/deploymentslots/Production", null);
            exportRequest.ServiceName = "emptysvc";
            exportRequest.VMName = "web";
            exportRequest.VMStoragePath = Path.GetTempPath();
            //more failed exports than the two connections a host gets, so each must release its connection
            for (int exportNumber = 0; exportNumber < 3; exportNumber++)
            {
                // The same request object is sent each time, so all three attempts get identical
                // input and must fail the same way.
                RestAPICallResponse exportResponse = new RestAPI().ProcessRestAPI(exportRequest);
                Assert.True(exportResponse.HasError);
                Assert.Contains("BE101", exportResponse.ErrorText);
            }
        }
    }
}
