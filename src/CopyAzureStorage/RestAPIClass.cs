/*
 * Sends one certificate-authenticated Azure Service Management REST call described by a
 * RestAPICallRequest and returns a RestAPICallResponse that summarises the outcome. ProcessRestAPI
 * builds the HTTP request from the request's URL, verb, certificate path and optional XML body,
 * then picks how to handle the reply by the APIMethod name. The export branch saves the deployment
 * XML and runs it through three XSLT passes to produce VM and role configuration files. The import
 * branch only counts roles, and the default branch reads an operation status. Failures become
 * HasError and the Error fields instead of exceptions, and NiceFormatXml indents an XML error body
 * for ErrorText.
 */
using System;
using System.Linq;
using System.Text;
using System.Net;
using System.IO;
using System.Xml;
using System.Xml.Xsl;
using System.Security.Cryptography.X509Certificates;
using Microsoft.WindowsAzure;
using Microsoft.WindowsAzure.StorageClient;

namespace CopyAzureStorage
{
    /// <summary>
    /// Input for one ProcessRestAPI call. ClientID, SubscriptionID, RowPosition and
    /// VirtualMachineID are copied unchanged into the response, and the remaining fields drive the
    /// request and the file output.
    /// </summary>
    public class RestAPICallRequest
    {
        //global properties
        public string ClientID { get; set; }
        public string SubscriptionID { get; set; }

        //single row properties
        public string VirtualMachineID { get; set; }
        /// <summary>
        /// Full request URI. A URL containing "/operations/" is treated as an operation status
        /// query: the default branch reads its Status, and async tracking is skipped for it.
        /// </summary>
        public string APIURL { get; set; }
        /// <summary>
        /// Sent as the HTTP verb unchanged. Only the exact, case-sensitive string "POST" causes
        /// APIPostText to be written as a body; any other value sends no body.
        /// </summary>
        public string APIOperation { get; set; }
        /// <summary>
        /// Compared after ToUpper, so "GetVMDetailsExport" and "GETVMDETAILSEXPORT" take the same
        /// branch. Any name other than the two GETVMDETAILS values uses the default branch.
        /// </summary>
        public string APIMethod { get; set; }
        public string APIPostText { get; set; }
        /// <summary>
        /// Path of a certificate file, loaded again on every call and attached as the client
        /// certificate. A missing or unreadable file throws and is reported through the error
        /// fields.
        /// </summary>
        public string APICertificatePath { get; set; }
        public int RowPosition { get; set; }
        public string ServiceName { get; set; }
        /// <summary>
        /// Chooses which role survives the export filter, by an exact upper-case RoleName match. It
        /// also appears in every file name the export branch writes.
        /// </summary>
        public string VMName { get; set; }
        public string Deployment { get; set; }
        public string Location { get; set; }
        public string Size { get; set; }
        public int VMRoleCount { get; set; }
        /// <summary>
        /// Concatenated directly in front of each file name without adding a separator, so it must
        /// end with its own path separator. For example, "C:\out" would produce "C:\outsvc_..."
        /// rather than a file inside that folder.
        /// </summary>
        public string VMStoragePath { get; set; }
        public string FileLocationVM { get; set; }
        public string FileLocationRole { get; set; }
        public string Status { get; set; }
        public bool HasError { get; set; }
    }

    /// <summary>
    /// Outcome of one call. VMRoleCount is set only by the two GETVMDETAILS branches and otherwise
    /// stays at the int default of 0. Status is set only for operation URLs whose reply has a body.
    /// </summary>
    public class RestAPICallResponse
    {
        //global properties
        public string ClientID { get; set; }
        public string SubscriptionID { get; set; }

        //output properties
        public string VirtualMachineID { get; set; }
        public int RowPosition { get; set; }
        public int VMRoleCount { get; set; }
        public string Status { get; set; }
        /// <summary>
        /// True only when the URL is not an operation status query and the service answered 202
        /// Accepted.
        /// </summary>
        public bool HasAsync { get; set; }
        /// <summary>
        /// Value of the x-ms-request-id response header. It is null when the header is absent,
        /// because Headers.Get returns null for a missing name.
        /// </summary>
        public string ASyncId { get; set; }
        public bool HasError { get; set; }
        /// <summary>
        /// Begins with the exception message. For web errors, the indented XML error body follows,
        /// or a fixed fallback sentence when that body is empty or not XML.
        /// </summary>
        public string ErrorText { get; set; }
        public string ErrorURL { get; set; }
        public string ErrorOperation { get; set; }
    }

    public class RestAPI
    {
        private string globalAzureSourceAccountID = string.Empty;
        private string certificatePath = string.Empty;
        private string postBodyString = string.Empty;
        /// <summary>
        /// Sent as the x-ms-version header on every request. The Service Management API requires
        /// this header and uses it to choose the request and response schema.
        /// </summary>
        private string apiVersion = "2012-03-01";

        /// <summary>
        /// Exceptions raised inside the try block are turned into HasError and the Error fields
        /// rather than propagated. The finally closes whichever response was obtained, whether a
        /// success or an error response.
        /// </summary>
        internal RestAPICallResponse ProcessRestAPI(RestAPICallRequest singleRestCallDetails)
        {
            //setup output object
            RestAPICallResponse singleRestCallOutput = new RestAPICallResponse();
            singleRestCallOutput.HasError = false;
            singleRestCallOutput.HasAsync = false;
            singleRestCallOutput.ClientID = singleRestCallDetails.ClientID;
            singleRestCallOutput.RowPosition = singleRestCallDetails.RowPosition;
            singleRestCallOutput.SubscriptionID = singleRestCallDetails.SubscriptionID;
            singleRestCallOutput.VirtualMachineID = singleRestCallDetails.VirtualMachineID;

            // Declared outside the try so that the finally can close it, and so the WebException
            // handler can store the error response in it.
            HttpWebResponse cspmResponse = null;
            try
            {    
                //setup rest request and assign certificate
                Uri cspmURI = new System.Uri(singleRestCallDetails.APIURL);
                HttpWebRequest cspmRequest = (HttpWebRequest)HttpWebRequest.Create(cspmURI);
                cspmRequest.Headers.Add("x-ms-version", apiVersion);
                cspmRequest.Method = singleRestCallDetails.APIOperation;
                cspmRequest.ContentType = "application/xml";
                X509Certificate2 cert = new System.Security.Cryptography.X509Certificates.X509Certificate2(singleRestCallDetails.APICertificatePath);
                cspmRequest.ClientCertificates.Add(cert);
                // For non-POST verbs, nothing is written to the request stream before GetResponse.
                if (singleRestCallDetails.APIOperation == "POST")
                {
                    //xml content
                    var cspmPostContent = new System.Xml.XmlDocument();
                    // LoadXml rejects malformed text with an XmlException before anything is sent.
                    // The general catch then reports it as an error.
                    cspmPostContent.LoadXml(singleRestCallDetails.APIPostText);

                    //write to rest request
                    var stream = cspmRequest.GetRequestStream();
                    var streamWriter = new StreamWriter(stream, System.Text.Encoding.UTF8);
                    cspmPostContent.Save(streamWriter);
                    // The writer must be closed before GetResponse so that the whole body is
                    // flushed to the request stream.
                    streamWriter.Close();
                    stream.Close();
                }

                //start request and get response
                cspmResponse = (HttpWebResponse)cspmRequest.GetResponse();
                var cspmStatus = cspmResponse.StatusCode;

                //handle api method
                switch (singleRestCallDetails.APIMethod.ToUpper())
                {
                    case "GETVMDETAILSEXPORT":
                        // ContentLength is -1 when the server gives no length, for example on a
                        // chunked reply. Such replies are skipped here just like empty ones, so
                        // nothing is saved or counted.
                        if (cspmResponse.ContentLength > 0)
                        {

                            //parse xml reply
                            Stream receiveStream = cspmResponse.GetResponseStream();
                            StreamReader readStream = new StreamReader(receiveStream);
                            XmlDocument cspmReplyContent = new XmlDocument();
                            cspmReplyContent.Load(readStream);

                            //save xml response
                            cspmReplyContent.Save(singleRestCallDetails.VMStoragePath + singleRestCallDetails.ServiceName + "_" + singleRestCallDetails.VMName + "_" + singleRestCallDetails.Location + "_BACKUP.xml");


                            //check for role count;
                            XmlNodeList roles = cspmReplyContent.SelectNodes(@"/*[local-name()='Deployment' and namespace-uri()='http://schemas.microsoft.com/windowsazure']/*[local-name()='RoleList' and namespace-uri()='http://schemas.microsoft.com/windowsazure']/*[local-name()='Role' and namespace-uri()='http://schemas.microsoft.com/windowsazure']");

                            singleRestCallOutput.VMRoleCount = roles.Count;
                            if (singleRestCallOutput.VMRoleCount == 0)
                            {
                                // Thrown inside the try, so the general catch reports it as
                                // HasError with this message, and no configuration files are
                                // written.
                                throw new Exception("BE101 - No Roles found in Service Export.");
                            }
                            else
                            {
                                //Grab VM and Role name to use as unique ID
                                string vmName = cspmReplyContent.GetElementsByTagName("Name")[0].InnerText;
                                string vmSize = cspmReplyContent.GetElementsByTagName("RoleSize")[0].InnerText;

                                // The three paths differ only in their suffix. For example, with
                                // D:\out\, svc, dep, web1, loc and Small, this gives
                                // D:\out\svc_dep_web1_loc_Small_VM.xml, and the other two end in
                                // _ROLE.xml and _TEMP.xml.
                                string vmConfigFile = singleRestCallDetails.VMStoragePath + singleRestCallDetails.ServiceName + "_" + vmName + "_" + singleRestCallDetails.VMName + "_" + singleRestCallDetails.Location + "_" + vmSize + "_VM.xml";
                                string vmRoleConfigFile = singleRestCallDetails.VMStoragePath + singleRestCallDetails.ServiceName + "_" + vmName + "_" + singleRestCallDetails.VMName + "_" + singleRestCallDetails.Location + "_" + vmSize + "_ROLE.xml";
                                string vmTempFile = singleRestCallDetails.VMStoragePath + singleRestCallDetails.ServiceName + "_" + vmName + "_" + singleRestCallDetails.VMName + "_" + singleRestCallDetails.Location + "_" + vmSize + "_TEMP.xml";

                                //remove additonal roles role from xml string in c# if multiple roles exist
                                foreach (XmlNode role in roles)
                                {
                                    // A role is kept only if its inner XML contains the VM name
                                    // between the end of an opening RoleName tag and its closing
                                    // tag, compared in upper case, so a VM named "WEB" does not
                                    // keep a role named "MYWEB". Removing
                                    // nodes while iterating works here because SelectNodes
                                    // returned a snapshot list, not a live one.
                                    if (role.InnerXml.ToUpper().Contains(">" + singleRestCallDetails.VMName.ToUpper() + "</ROLENAME>") == false)
                                    {
                                        role.ParentNode.RemoveChild(role);
                                    }
                                }

                                //Update xml with xslt, removes unused nodes
                                XmlWriter cspmVMWriter = XmlWriter.Create(vmTempFile);
                                XsltSettings settings = new XsltSettings();
                                // Lets the stylesheets contain embedded script blocks. The same
                                // settings object is reused for all three transforms.
                                settings.EnableScript = true;
                                XslCompiledTransform cspmVMCompiledTransform = new XslCompiledTransform();
                                // Relative paths such as this one are resolved against the
                                // process's current directory, not the executable's folder.
                                cspmVMCompiledTransform.Load("XSLT\\GetVM_to_CreateVM.xslt", settings, null);
                                // The transform reads the in-memory document after role filtering,
                                // so only the matching role reaches the temp file.
                                cspmVMCompiledTransform.Transform(cspmReplyContent, cspmVMWriter);
                                cspmVMWriter.Flush();
                                // The writer must be closed before the temp file is loaded below;
                                // otherwise the file could be incomplete or still locked.
                                cspmVMWriter.Close();
                                cspmVMWriter = null;


                                //Update xml with xslt, removes empty nodes
                                XmlWriter cspmRemoveEmptyNodesWriter = XmlWriter.Create(vmConfigFile);
                                XmlDocument cspmRemoveEmptyNodesReader = new XmlDocument();
                                cspmRemoveEmptyNodesReader.Load(vmTempFile);

                                XslCompiledTransform cspmRemoveEmptyNodesCompiledTransform = new XslCompiledTransform();
                                cspmRemoveEmptyNodesCompiledTransform.Load("XSLT\\RemoveEmptyNodes.xslt", settings, null);
                                cspmRemoveEmptyNodesCompiledTransform.Transform(cspmRemoveEmptyNodesReader, cspmRemoveEmptyNodesWriter);
                                cspmRemoveEmptyNodesWriter.Flush();
                                cspmRemoveEmptyNodesWriter.Close();
                                cspmRemoveEmptyNodesReader = null;

                                //delete temp file
                                System.IO.File.Delete(vmTempFile);

                                //Update xml with xslt, removes unused nodes
                                XmlWriter cspmAddVMRoleWriter = XmlWriter.Create(vmRoleConfigFile);
                                XmlDocument cspmAddVMRoleReader = new XmlDocument();
                                cspmAddVMRoleReader.Load(vmConfigFile);

                                XslCompiledTransform cspmAddVMRoleCompiledTransform = new XslCompiledTransform();
                                cspmAddVMRoleCompiledTransform.Load("XSLT\\GetVM_to_AddVMRole.xslt", settings, null);
                                cspmAddVMRoleCompiledTransform.Transform(cspmAddVMRoleReader, cspmAddVMRoleWriter);
                                cspmAddVMRoleWriter.Flush();
                                cspmAddVMRoleWriter.Close();


                                //close reader
                                receiveStream.Close();
                                readStream.Close();
                            }

                        }
                        break;

                    case "GETVMDETAILSIMPORT":

                        // On success, the role count is the number of Role elements in the reply,
                        // with no filtering by VMName and no files written.
                        if (cspmStatus == System.Net.HttpStatusCode.NotFound)
                        {
                            //this is not an error per se, this just means that service's vm and or role does not exist so we should create these items.
                            singleRestCallOutput.VMRoleCount = 0;
                        }
                        else
                        {
                            //otherwise count the roles in the reply
                            if (cspmResponse.ContentLength > 0)
                            {
                                //parse xml reply
                                Stream receiveStream = cspmResponse.GetResponseStream();
                                StreamReader readStream = new StreamReader(receiveStream);
                                XmlDocument cspmReplyContent = new XmlDocument();
                                cspmReplyContent.Load(readStream);

                                //check for role count;
                                XmlNodeList roles = cspmReplyContent.SelectNodes(@"/*[local-name()='Deployment' and namespace-uri()='http://schemas.microsoft.com/windowsazure']/*[local-name()='RoleList' and namespace-uri()='http://schemas.microsoft.com/windowsazure']/*[local-name()='Role' and namespace-uri()='http://schemas.microsoft.com/windowsazure']");
                                singleRestCallOutput.VMRoleCount = roles.Count;
                            }
                        }
                        break;

                    default:
                        // For other method names, the reply body is parsed only when a positive
                        // length is given. A parse failure is reported as an error.
                        if (cspmResponse.ContentLength > 0)
                        {
                            //parse xml reply
                            Stream receiveStream = cspmResponse.GetResponseStream();
                            StreamReader readStream = new StreamReader(receiveStream);
                            XmlDocument cspmReplyContent = new XmlDocument();
                            cspmReplyContent.Load(readStream);

                            //check if this is an operation status request and parse status
                            if (singleRestCallDetails.APIURL.Contains("/operations/"))
                            {
                                // If the reply has no Operation/Status element, SelectSingleNode
                                // returns null and InnerXml throws, which is reported as an error.
                                singleRestCallOutput.Status = cspmReplyContent.SelectSingleNode(@"/*[local-name()='Operation' and namespace-uri()='http://schemas.microsoft.com/windowsazure']/*[local-name()='Status' and namespace-uri()='http://schemas.microsoft.com/windowsazure']").InnerXml;
                            }
                            receiveStream.Close();
                            readStream.Close();
                        }
                        break;
                }

                //note the async request id
                if ((singleRestCallDetails.APIURL.Contains("/operations/") == false) && (cspmStatus == HttpStatusCode.Accepted))
                {
                    singleRestCallOutput.HasAsync = true;
                    singleRestCallOutput.ASyncId = cspmResponse.Headers.Get("x-ms-request-id");
                }
            }
            catch (WebException wex)
            {
                string webErrorContent = "Unable to parse the response content.  It is likely zero bytes.";
                // Error bodies are read only when a length is known and positive. A non-XML error
                // body keeps the message above.
                if (wex.Response != null && wex.Response.ContentLength > 0)
                {
                    //Get response
                    Stream receiveStream = wex.Response.GetResponseStream();

                    // Pipes the stream to a higher level stream reader with the required encoding format. 
                    StreamReader readStream = new StreamReader(receiveStream);

                    // load in xml result
                    XmlDocument cspmReplyContent = new XmlDocument();
                    try
                    {
                        cspmReplyContent.Load(readStream);

                        // nice string out
                        webErrorContent = NiceFormatXml(cspmReplyContent);
                    }
                    catch (XmlException)
                    {
                    }

                    // clean up
                    receiveStream.Close();
                    readStream.Close();
                }
                //the finally closes the error response too
                cspmResponse = (HttpWebResponse)wex.Response;

                //handle error
                if (singleRestCallDetails.APIMethod.ToUpper() == "GETVMDETAILSIMPORT")
                {
                    //this is not an error per se, this just means that service's vm and or role does not exist so we should create these items.
                    singleRestCallOutput.VMRoleCount = 0;
                }
                else
                {
                    //return error
                    singleRestCallOutput.HasError = true;
                    singleRestCallOutput.ErrorURL = singleRestCallDetails.APIURL;
                    singleRestCallOutput.ErrorOperation = singleRestCallDetails.APIOperation;
                    // For example: "Web Error making REST API call.  The error message is:
                    // <message>.  The response is:" followed by the indented XML error body or the
                    // fallback sentence.
                    singleRestCallOutput.ErrorText = "Web Error making REST API call.  The error message is: " + wex.Message + ".  The response is:" + webErrorContent;
                }
            }
            catch (Exception ex)
            {
                //return error
                singleRestCallOutput.HasError = true;
                singleRestCallOutput.ErrorURL = singleRestCallDetails.APIURL;
                singleRestCallOutput.ErrorOperation = singleRestCallDetails.APIOperation;
                singleRestCallOutput.ErrorText = "Error making REST API call.  The error message is: " + ex.Message;
            }
            finally
            {
                //close rest response, also when an exception left the try block
                if (cspmResponse != null)
                {
                    cspmResponse.Close();
                }
            }
            return singleRestCallOutput;
        }

        //helper function
        private string NiceFormatXml(XmlDocument xDoc)
        {
            var sb = new StringBuilder();
            var sw = new StringWriter(sb);
            var xtw = new System.Xml.XmlTextWriter(sw);
            xtw.Formatting = System.Xml.Formatting.Indented;
            xDoc.WriteTo(xtw);
            xtw.Close();
            sw.Close();
            return sb.ToString();
        }
    }

}
