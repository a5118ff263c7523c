/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/windowsazure")]
[System.Xml.Serialization.XmlRootAttribute(Namespace="http://schemas.microsoft.com/windowsazure", IsNullable=false)]
public partial class Disks {
    
    private DisksDisk[] itemsField;
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("Disk")]
    public DisksDisk[] Items {
        get {
            return this.itemsField;
        }
        set {
            this.itemsField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/windowsazure")]
public partial class DisksDisk {
    
    private string affinityGroupField;
    
    private string hasOperatingSystemField;
    
    private string isCorruptedField;
    
    private string locationField;
    
    private string logicalSizeInGBField;
    
    private string labelField;
    
    private string mediaLinkField;
    
    private string nameField;
    
    private string oSField;
    
    private string sourceImageNameField;
    
    private string logicalDiskSizeInGBField;
    
    private DisksDiskAttachedTo[] attachedToField;
    
    /// <remarks/>
    public string AffinityGroup {
        get {
            return this.affinityGroupField;
        }
        set {
            this.affinityGroupField = value;
        }
    }
    
    /// <remarks/>
    public string HasOperatingSystem {
        get {
            return this.hasOperatingSystemField;
        }
        set {
            this.hasOperatingSystemField = value;
        }
    }
    
    /// <remarks/>
    public string IsCorrupted {
        get {
            return this.isCorruptedField;
        }
        set {
            this.isCorruptedField = value;
        }
    }
    
    /// <remarks/>
    public string Location {
        get {
            return this.locationField;
        }
        set {
            this.locationField = value;
        }
    }
    
    /// <remarks/>
    public string LogicalSizeInGB {
        get {
            return this.logicalSizeInGBField;
        }
        set {
            this.logicalSizeInGBField = value;
        }
    }
    
    /// <remarks/>
    public string Label {
        get {
            return this.labelField;
        }
        set {
            this.labelField = value;
        }
    }
    
    /// <remarks/>
    public string MediaLink {
        get {
            return this.mediaLinkField;
        }
        set {
            this.mediaLinkField = value;
        }
    }
    
    /// <remarks/>
    public string Name {
        get {
            return this.nameField;
        }
        set {
            this.nameField = value;
        }
    }
    
    /// <remarks/>
    public string OS {
        get {
            return this.oSField;
        }
        set {
            this.oSField = value;
        }
    }
    
    /// <remarks/>
    public string SourceImageName {
        get {
            return this.sourceImageNameField;
        }
        set {
            this.sourceImageNameField = value;
        }
    }
    
    /// <remarks/>
    public string LogicalDiskSizeInGB {
        get {
            return this.logicalDiskSizeInGBField;
        }
        set {
            this.logicalDiskSizeInGBField = value;
        }
    }
    
    /// <remarks/>
    [System.Xml.Serialization.XmlElementAttribute("AttachedTo")]
    public DisksDiskAttachedTo[] AttachedTo {
        get {
            return this.attachedToField;
        }
        set {
            this.attachedToField = value;
        }
    }
}

/// <remarks/>
[System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
[System.SerializableAttribute()]
[System.Diagnostics.DebuggerStepThroughAttribute()]
[System.ComponentModel.DesignerCategoryAttribute("code")]
[System.Xml.Serialization.XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/windowsazure")]
public partial class DisksDiskAttachedTo {
    
    private string hostedServiceNameField;
    
    private string deploymentNameField;
    
    private string roleNameField;
    
    /// <remarks/>
    public string HostedServiceName {
        get {
            return this.hostedServiceNameField;
        }
        set {
            this.hostedServiceNameField = value;
        }
    }
    
    /// <remarks/>
    public string DeploymentName {
        get {
            return this.deploymentNameField;
        }
        set {
            this.deploymentNameField = value;
        }
    }
    
    /// <remarks/>
    public string RoleName {
        get {
            return this.roleNameField;
        }
        set {
            this.roleNameField = value;
        }
    }
}
