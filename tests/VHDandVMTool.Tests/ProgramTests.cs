/*
 * Checks two parts of the CopyAzureStorage program without any service: the CreateDisk form, and
 * the Disks and Images types that XmlSerializer reads from reply XML. The form tests show a real
 * form and look up its child controls by name. They set combo box items and click btnContinue with
 * PerformClick, then read the selected fields the form fills. The serializer test feeds replies in
 * the Azure namespace with repeated elements, so it checks that repeats become arrays in document
 * order.
 */
using System.IO;
using System.Windows.Forms;
using System.Xml.Serialization;
using CopyAzureStorage;
using Xunit;

namespace VHDandVMTool.Tests
{
    public class ProgramTests
    {
        /// <summary>
        /// selectedSourceDisk is set before Show, so whatever the form does on showing already has
        /// the source disk; the first test finds it in the title and in txtDiskName.
        /// </summary>
        private static CreateDisk ShowCreateDisk(string sourceDisk)
        {
            CreateDisk createDiskForm = new CreateDisk();
            createDiskForm.selectedSourceDisk = sourceDisk;
            createDiskForm.Show();
            return createDiskForm;
        }

        [Fact]
        public void CreateDiskWithAnOperatingSystemFillsThePicksAndCloses()
        {
            CreateDisk createDiskForm = ShowCreateDisk("mydisk.vhd");
            Assert.Equal("Create Disk - mydisk.vhd", createDiskForm.Text);
            // Controls[name] searches only controls placed directly on the form, so moving one
            // into a panel or group box makes these lookups give null and the casts that follow
            // fail.
            Assert.Equal("mydisk.vhd", createDiskForm.Controls["txtDiskName"].Text);
            ((ComboBox)createDiskForm.Controls["comboBoxHasOS"]).SelectedItem = "True";
            ComboBox comboBoxOS = (ComboBox)createDiskForm.Controls["comboBoxOS"];
            // Picking "True" for has operating system enables comboBoxOS; the second test checks
            // that "False" disables it.
            Assert.True(comboBoxOS.Enabled);
            //continue waits for the operating system
            ((Button)createDiskForm.Controls["btnContinue"]).PerformClick();
            // With no operating system picked, the click leaves the form visible and selectedHasOS
            // null, so the form fills its fields only once every needed pick is made.
            Assert.True(createDiskForm.Visible);
            Assert.Null(createDiskForm.selectedHasOS);
            comboBoxOS.SelectedItem = "Linux";
            ((Button)createDiskForm.Controls["btnContinue"]).PerformClick();
            Assert.Equal("True", createDiskForm.selectedHasOS);
            Assert.Equal("Linux", createDiskForm.selectedOS);
            Assert.Equal("mydisk.vhd", createDiskForm.selectedDiskName);
            // Once the picks are complete, the click hides the form.
            Assert.False(createDiskForm.Visible);
        }

        [Fact]
        public void CreateDiskWithoutAnOperatingSystemLeavesTheOSUnset()
        {
            CreateDisk createDiskForm = ShowCreateDisk("data.vhd");
            //continue waits for has operating system
            ((Button)createDiskForm.Controls["btnContinue"]).PerformClick();
            // With nothing picked at all, the click also leaves the form open.
            Assert.True(createDiskForm.Visible);
            ((ComboBox)createDiskForm.Controls["comboBoxHasOS"]).SelectedItem = "False";
            Assert.False(createDiskForm.Controls["comboBoxOS"].Enabled);
            ((Button)createDiskForm.Controls["btnContinue"]).PerformClick();
            Assert.Equal("False", createDiskForm.selectedHasOS);
            // With "False", no operating system is ever picked, and selectedOS must stay null.
            Assert.Null(createDiskForm.selectedOS);
            Assert.Equal("data.vhd", createDiskForm.selectedDiskName);
        }

        [Fact]
        public void ListDisksAndListOSImagesRepliesDeserialize()
        {
            string listDisksReply = "<Disks xmlns=\"http://schemas.microsoft.com/windowsazure\"><Disk><HasOperatingSystem>true</HasOperatingSystem><Location>West Europe</Location><MediaLink>http://store.blob.core.windows.net/vhds/web.vhd</MediaLink><Name>web-disk</Name><OS>Linux</OS>"
                + "<AttachedTo><HostedServiceName>svc</HostedServiceName><DeploymentName>dep1</DeploymentName><RoleName>web</RoleName></AttachedTo><AttachedTo><HostedServiceName>svc2</HostedServiceName><RoleName>db</RoleName></AttachedTo></Disk></Disks>";
            Disks disks = (Disks)new XmlSerializer(typeof(Disks)).Deserialize(new StringReader(listDisksReply));
            DisksDisk disk = Assert.Single(disks.Items);
            Assert.Equal("web-disk", disk.Name);
            Assert.Equal("Linux", disk.OS);
            Assert.Equal("http://store.blob.core.windows.net/vhds/web.vhd", disk.MediaLink);
            // The two AttachedTo elements become a two-item array in document order, and the
            // second has no DeploymentName, so that element must be optional.
            Assert.Equal(2, disk.AttachedTo.Length);
            Assert.Equal("dep1", disk.AttachedTo[0].DeploymentName);
            Assert.Equal("db", disk.AttachedTo[1].RoleName);

            string listOSImagesReply = "<Images xmlns=\"http://schemas.microsoft.com/windowsazure\"><OSImage><Category>Microsoft</Category><LogicalSizeInGB>30</LogicalSizeInGB><Name>win2008</Name><OS>Windows</OS></OSImage>"
                + "<OSImage><Label>Ubuntu</Label><Name>ubuntu-12</Name><OS>Linux</OS><Eula>http://eula</Eula></OSImage></Images>";
            Images images = (Images)new XmlSerializer(typeof(Images)).Deserialize(new StringReader(listOSImagesReply));
            Assert.Equal(2, images.Items.Length);
            // LogicalSizeInGB is read as the string "30", not as a number.
            Assert.Equal("30", images.Items[0].LogicalSizeInGB);
            Assert.Equal("Windows", images.Items[0].OS);
            Assert.Equal("ubuntu-12", images.Items[1].Name);
            // The two images carry different optional elements, Category and LogicalSizeInGB in
            // one and Label and Eula in the other, so each must deserialize when absent.
            Assert.Equal("http://eula", images.Items[1].Eula);
        }
    }
}
