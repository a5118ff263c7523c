<?xml version="1.0" encoding="utf-8"?>
<!--removes unused nodes: turns a get deployment reply into the body of a create virtual machine deployment request-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:azure="http://schemas.microsoft.com/windowsazure">
  <xsl:template match="azure:Deployment">
    <xsl:copy>
      <xsl:copy-of select="@*"/>
      <xsl:apply-templates select="azure:Name|azure:DeploymentSlot|azure:Label|azure:RoleList|azure:VirtualNetworkName|azure:Dns"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="azure:RoleList">
    <xsl:copy>
      <xsl:copy-of select="@*"/>
      <xsl:apply-templates select="azure:Role"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="azure:Role">
    <xsl:copy>
      <xsl:copy-of select="@*"/>
      <xsl:apply-templates select="azure:RoleName|azure:RoleType|azure:ConfigurationSets|azure:AvailabilitySetName|azure:DataVirtualHardDisks|azure:OSVirtualHardDisk|azure:RoleSize"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="*">
    <xsl:copy-of select="."/>
  </xsl:template>
</xsl:stylesheet>
