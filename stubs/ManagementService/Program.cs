//stand-in for the Windows Azure Service Management REST API (x-ms-version 2012-03-01), which cannot be had here.
//it answers the calls that RestAPI.ProcessRestAPI makes, over plain http on the loopback prefix given as its argument,
//keeps each hosted service's deployment and the ids of the operations it accepted in memory, and ignores the client certificate.
using System;
using System.Collections.Generic;
using System.Net;
using System.Security;
using System.Text;
using System.Xml;

namespace ManagementService
{
    /// <summary>
    /// Main serves one request at a time on a single thread. AnswerRequest picks a branch by HTTP
    /// method, segment count and path words, answers any unmatched request with a 404
    /// ResourceNotFound error, and any exception, such as a body that fails to load as XML, becomes
    /// a 400. The stored deployment is the posted body plus PrivateID, Status and Url elements, and
    /// get deployment returns that document. Unlike the real service, which reports an operation as
    /// InProgress until it ends, this one reports Succeeded for any accepted id at once.
    /// </summary>
    static class Program
    {
        private const string azureNamespace = "http://schemas.microsoft.com/windowsazure";
        private static Dictionary<string, XmlDocument> deploymentByServiceName = new Dictionary<string, XmlDocument>();
        private static HashSet<string> acceptedOperationIds = new HashSet<string>();
        private static int lastOperationNumber = 0;

        static void Main(string[] args)
        {
            HttpListener managementListener = new HttpListener();
            managementListener.Prefixes.Add(args[0]);
            managementListener.Start();
            Console.WriteLine("Listening on " + args[0]);
            while (true)
            {
                HttpListenerContext managementContext = managementListener.GetContext();
                try
                {
                    AnswerRequest(managementContext.Request, managementContext.Response);
                }
                catch (Exception ex)
                {
                    //a body that is not the xml expected
                    WriteXmlReply(managementContext.Response, 400, ErrorXml("BadRequest", ex.Message));
                }
            }
        }

        //paths are /{subscription}/services/hostedservices/{service}/... and /{subscription}/operations/{id}
        private static void AnswerRequest(HttpListenerRequest managementRequest, HttpListenerResponse managementResponse)
        {
            string[] pathParts = managementRequest.Url.AbsolutePath.Trim('/').Split('/');
            XmlDocument serviceDeployment = null;
            if (pathParts.Length >= 5 && pathParts[1] == "services" && pathParts[2] == "hostedservices")
            {
                deploymentByServiceName.TryGetValue(pathParts[3], out serviceDeployment);
            }

            if (managementRequest.HttpMethod == "POST" && pathParts.Length == 5 && pathParts[4] == "deployments")
            {
                //create virtual machine deployment, with what get deployment carries beyond the body
                XmlDocument newDeployment = new XmlDocument();
                newDeployment.Load(managementRequest.InputStream);
                string operationId = AcceptOperation();
                AppendAzureElement(newDeployment.DocumentElement, "PrivateID", operationId);
                AppendAzureElement(newDeployment.DocumentElement, "Status", "Running");
                AppendAzureElement(newDeployment.DocumentElement, "Url", "http://" + pathParts[3] + ".cloudapp.net/");
                // A second create for the same service silently replaces the stored deployment
                // here, where the real service refuses a deployment into an occupied slot with a
                // conflict error.
                deploymentByServiceName[pathParts[3]] = newDeployment;
                WriteAccepted(managementResponse, operationId);
            }
            else if (managementRequest.HttpMethod == "POST" && pathParts.Length == 7 && pathParts[4] == "deployments" && pathParts[6] == "roles" && HasChildText(serviceDeployment, "Name", pathParts[5]))
            {
                //add role: the persistent vm role's children become one more role of the deployment
                XmlDocument newRole = new XmlDocument();
                newRole.Load(managementRequest.InputStream);
                XmlElement deploymentRole = serviceDeployment.CreateElement("Role", azureNamespace);
                foreach (XmlNode roleChild in newRole.DocumentElement.ChildNodes)
                {
                    deploymentRole.AppendChild(serviceDeployment.ImportNode(roleChild, true));
                }
                serviceDeployment.DocumentElement["RoleList", azureNamespace].AppendChild(deploymentRole);
                WriteAccepted(managementResponse, AcceptOperation());
            }
            else if (managementRequest.HttpMethod == "GET" && pathParts.Length == 6 && ((pathParts[4] == "deploymentslots" && HasChildText(serviceDeployment, "DeploymentSlot", pathParts[5])) || (pathParts[4] == "deployments" && HasChildText(serviceDeployment, "Name", pathParts[5]))))
            {
                //get deployment
                WriteXmlReply(managementResponse, 200, serviceDeployment.OuterXml);
            }
            else if (managementRequest.HttpMethod == "GET" && pathParts.Length == 3 && pathParts[1] == "operations" && acceptedOperationIds.Contains(pathParts[2]))
            {
                //get operation status: every accepted operation has succeeded
                WriteXmlReply(managementResponse, 200, "<Operation xmlns=\"" + azureNamespace + "\"><ID>" + pathParts[2] + "</ID><Status>Succeeded</Status><HttpStatusCode>200</HttpStatusCode></Operation>");
            }
            else
            {
                WriteXmlReply(managementResponse, 404, ErrorXml("ResourceNotFound", "The resource " + managementRequest.Url.AbsolutePath + " does not exist."));
            }
        }

        private static string AcceptOperation()
        {
            lastOperationNumber++;
            string operationId = lastOperationNumber.ToString();
            acceptedOperationIds.Add(operationId);
            return operationId;
        }

        private static bool HasChildText(XmlDocument serviceDeployment, string childName, string childText)
        {
            return serviceDeployment != null && serviceDeployment.DocumentElement[childName, azureNamespace] != null && string.Equals(serviceDeployment.DocumentElement[childName, azureNamespace].InnerText, childText, StringComparison.OrdinalIgnoreCase);
        }

        private static void AppendAzureElement(XmlElement parentElement, string elementName, string elementText)
        {
            XmlElement newElement = parentElement.OwnerDocument.CreateElement(elementName, azureNamespace);
            newElement.InnerText = elementText;
            parentElement.AppendChild(newElement);
        }

        private static string ErrorXml(string errorCode, string errorMessage)
        {
            return "<Error xmlns=\"" + azureNamespace + "\"><Code>" + errorCode + "</Code><Message>" + SecurityElement.Escape(errorMessage) + "</Message></Error>";
        }

        private static void WriteAccepted(HttpListenerResponse managementResponse, string operationId)
        {
            managementResponse.StatusCode = 202;
            managementResponse.AddHeader("x-ms-request-id", operationId);
            managementResponse.ContentLength64 = 0;
            managementResponse.Close();
        }

        private static void WriteXmlReply(HttpListenerResponse managementResponse, int statusCode, string replyXml)
        {
            byte[] replyBytes = Encoding.UTF8.GetBytes(replyXml);
            managementResponse.StatusCode = statusCode;
            managementResponse.ContentType = "application/xml; charset=utf-8";
            managementResponse.ContentLength64 = replyBytes.Length;
            managementResponse.OutputStream.Write(replyBytes, 0, replyBytes.Length);
            managementResponse.Close();
        }
    }
}
