using System;
using System.Collections.Generic;
using System.Xml.Serialization;
using System.Xml;
using System.Windows.Forms;

namespace CopyAzureStorage
{
    public class CreateDisk : Form
    {
        public string selectedSourceDisk;
        public string selectedDiskName;
        public string selectedOS;
        public string selectedHasOS;

        private System.Windows.Forms.Button btnContinue;
        private System.Windows.Forms.Button btnClose;
        private System.Windows.Forms.Label labelHasOS;
        private System.Windows.Forms.Label labelOS;
        private System.Windows.Forms.Label labelName;
        private System.Windows.Forms.TextBox txtDiskName;
        private System.Windows.Forms.ComboBox comboBoxHasOS;
        private System.Windows.Forms.ComboBox comboBoxOS;
        private System.ComponentModel.IContainer components = null;

        public CreateDisk()
        {
            InitializeComponent();
        }

        private void btnClose_Click(object sender, EventArgs e)
        {
            Close();
        }

        private void comboBoxHasOS_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (comboBoxHasOS.SelectedItem.ToString().ToLower() == "true")
            {
                labelOS.Enabled = true;
                comboBoxOS.Enabled = true;
            }
            else
            {
                labelOS.Enabled = false;
                comboBoxOS.Enabled = false;
            }
        }

        private void CreateDisk_Load(object sender, EventArgs e)
        {
            this.Text = "Create Disk - " + selectedSourceDisk;
            txtDiskName.Text = selectedSourceDisk;
        }

        private void btnContinue_Click(object sender, EventArgs e)
        {
            //stay open until has operating system, and the operating system where it is true, are picked
            if (comboBoxHasOS.SelectedItem == null || (comboBoxHasOS.SelectedItem.ToString().ToUpper() == "TRUE" && comboBoxOS.SelectedItem == null))
                return;

            selectedHasOS = comboBoxHasOS.SelectedItem.ToString();
            if (selectedHasOS.ToUpper() == "TRUE")
                selectedOS = comboBoxOS.SelectedItem.ToString();

            selectedDiskName = txtDiskName.Text;

            Close();
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.btnContinue = new System.Windows.Forms.Button();
            this.btnClose = new System.Windows.Forms.Button();
            this.labelHasOS = new System.Windows.Forms.Label();
            this.labelOS = new System.Windows.Forms.Label();
            this.labelName = new System.Windows.Forms.Label();
            this.txtDiskName = new System.Windows.Forms.TextBox();
            this.comboBoxHasOS = new System.Windows.Forms.ComboBox();
            this.comboBoxOS = new System.Windows.Forms.ComboBox();
            this.SuspendLayout();
            // 
            // btnContinue
            // 
            this.btnContinue.Location = new System.Drawing.Point(17, 122);
            this.btnContinue.Name = "btnContinue";
            this.btnContinue.Size = new System.Drawing.Size(75, 23);
            this.btnContinue.TabIndex = 0;
            this.btnContinue.Text = "Continue";
            this.btnContinue.UseVisualStyleBackColor = true;
            this.btnContinue.Click += new System.EventHandler(this.btnContinue_Click);
            // 
            // btnClose
            // 
            this.btnClose.Location = new System.Drawing.Point(205, 122);
            this.btnClose.Name = "btnClose";
            this.btnClose.Size = new System.Drawing.Size(75, 23);
            this.btnClose.TabIndex = 1;
            this.btnClose.Text = "Close";
            this.btnClose.UseVisualStyleBackColor = true;
            this.btnClose.Click += new System.EventHandler(this.btnClose_Click);
            // 
            // labelHasOS
            // 
            this.labelHasOS.AutoSize = true;
            this.labelHasOS.Location = new System.Drawing.Point(14, 13);
            this.labelHasOS.Name = "labelHasOS";
            this.labelHasOS.Size = new System.Drawing.Size(118, 13);
            this.labelHasOS.TabIndex = 2;
            this.labelHasOS.Text = "Has Operating System?";
            // 
            // labelOS
            // 
            this.labelOS.AutoSize = true;
            this.labelOS.Enabled = false;
            this.labelOS.Location = new System.Drawing.Point(14, 44);
            this.labelOS.Name = "labelOS";
            this.labelOS.Size = new System.Drawing.Size(93, 13);
            this.labelOS.TabIndex = 3;
            this.labelOS.Text = "Operating System:";
            // 
            // labelName
            // 
            this.labelName.AutoSize = true;
            this.labelName.Location = new System.Drawing.Point(14, 70);
            this.labelName.Name = "labelName";
            this.labelName.Size = new System.Drawing.Size(62, 13);
            this.labelName.TabIndex = 4;
            this.labelName.Text = "Disk Name:";
            // 
            // txtDiskName
            // 
            this.txtDiskName.Location = new System.Drawing.Point(17, 87);
            this.txtDiskName.Name = "txtDiskName";
            this.txtDiskName.Size = new System.Drawing.Size(263, 20);
            this.txtDiskName.TabIndex = 5;
            // 
            // comboBoxHasOS
            // 
            this.comboBoxHasOS.FormattingEnabled = true;
            this.comboBoxHasOS.Items.AddRange(new object[] {
            "True",
            "False"});
            this.comboBoxHasOS.Location = new System.Drawing.Point(139, 13);
            this.comboBoxHasOS.Name = "comboBoxHasOS";
            this.comboBoxHasOS.Size = new System.Drawing.Size(141, 21);
            this.comboBoxHasOS.TabIndex = 6;
            this.comboBoxHasOS.Text = "Select One";
            this.comboBoxHasOS.SelectedIndexChanged += new System.EventHandler(this.comboBoxHasOS_SelectedIndexChanged);
            // 
            // comboBoxOS
            // 
            this.comboBoxOS.Enabled = false;
            this.comboBoxOS.FormattingEnabled = true;
            this.comboBoxOS.Items.AddRange(new object[] {
            "Windows",
            "Linux"});
            this.comboBoxOS.Location = new System.Drawing.Point(113, 41);
            this.comboBoxOS.Name = "comboBoxOS";
            this.comboBoxOS.Size = new System.Drawing.Size(167, 21);
            this.comboBoxOS.TabIndex = 7;
            this.comboBoxOS.Text = "Select One";
            // 
            // CreateDisk
            // 
            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(295, 160);
            this.Controls.Add(this.comboBoxOS);
            this.Controls.Add(this.comboBoxHasOS);
            this.Controls.Add(this.txtDiskName);
            this.Controls.Add(this.labelName);
            this.Controls.Add(this.labelOS);
            this.Controls.Add(this.labelHasOS);
            this.Controls.Add(this.btnClose);
            this.Controls.Add(this.btnContinue);
            this.Name = "CreateDisk";
            this.Text = "Create Azure Disk";
            this.Load += new System.EventHandler(this.CreateDisk_Load);
            this.ResumeLayout(false);
            this.PerformLayout();

        }
    }

    static class Program
    {
        //createdisk SOURCEDISK opens the Create Disk dialog, any other argument names an xml file of rest api call rows
        [STAThread]
        static void Main(string[] args)
        {
            if (args[0] == "createdisk")
            {
                CreateDisk createDiskForm = new CreateDisk();
                createDiskForm.selectedSourceDisk = args[1];
                Application.Run(createDiskForm);
                Console.WriteLine(createDiskForm.selectedHasOS);
                Console.WriteLine(createDiskForm.selectedOS);
                Console.WriteLine(createDiskForm.selectedDiskName);
            }
            else
            {
                //run the rows in order and write their responses
                List<RestAPICallRequest> restCallRequests;
                using (XmlReader restCallRequestsReader = XmlReader.Create(args[0]))
                {
                    restCallRequests = (List<RestAPICallRequest>)new XmlSerializer(typeof(List<RestAPICallRequest>)).Deserialize(restCallRequestsReader);
                }
                RestAPI restAPI = new RestAPI();
                List<RestAPICallResponse> restCallResponses = new List<RestAPICallResponse>();
                foreach (RestAPICallRequest restCallRequest in restCallRequests)
                {
                    restCallResponses.Add(restAPI.ProcessRestAPI(restCallRequest));
                }
                new XmlSerializer(typeof(List<RestAPICallResponse>)).Serialize(Console.Out, restCallResponses);
            }
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windowsazure")]
[System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/windowsazure", IsNullable = false)]
public class Images
{

    private ImagesOSImage[] itemsField;

    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("OSImage")]
    public ImagesOSImage[] Items
    {
        get
        {
            return this.itemsField;
        }
        set
        {
            this.itemsField = value;
        }
    }
}

[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/windowsazure")]
public class ImagesOSImage
{

    private string affinityGroupField;

    private string categoryField;

    private string locationField;

    private string logicalSizeInGBField;

    private string labelField;

    private string mediaLinkField;

    private string nameField;

    private string osField;

    private string eulaField;

    private string descriptionField;

    /// <remarks/>
    public string AffinityGroup
    {
        get
        {
            return this.affinityGroupField;
        }
        set
        {
            this.affinityGroupField = value;
        }
    }

    /// <remarks/>
    public string Category
    {
        get
        {
            return this.categoryField;
        }
        set
        {
            this.categoryField = value;
        }
    }

    /// <remarks/>
    public string Location
    {
        get
        {
            return this.locationField;
        }
        set
        {
            this.locationField = value;
        }
    }

    /// <remarks/>
    public string LogicalSizeInGB
    {
        get
        {
            return this.logicalSizeInGBField;
        }
        set
        {
            this.logicalSizeInGBField = value;
        }
    }

    /// <remarks/>
    public string Label
    {
        get
        {
            return this.labelField;
        }
        set
        {
            this.labelField = value;
        }
    }

    /// <remarks/>
    public string MediaLink
    {
        get
        {
            return this.mediaLinkField;
        }
        set
        {
            this.mediaLinkField = value;
        }
    }

    /// <remarks/>
    public string Name
    {
        get
        {
            return this.nameField;
        }
        set
        {
            this.nameField = value;
        }
    }

    /// <remarks/>
    public string OS
    {
        get
        {
            return this.osField;
        }
        set
        {
            this.osField = value;
        }
    }

    /// <remarks/>
    public string Eula
    {
        get
        {
            return this.eulaField;
        }
        set
        {
            this.eulaField = value;
        }
    }

    /// <remarks/>
    public string Description
    {
        get
        {
            return this.descriptionField;
        }
        set
        {
            this.descriptionField = value;
        }
    }
}
