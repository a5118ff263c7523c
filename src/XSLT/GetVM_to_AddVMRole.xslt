<?xml version="1.0" encoding="utf-8"?>
<!--turns the _VM file into the body of an add role request: the first role of its role list-->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:azure="http://schemas.microsoft.com/windowsazure" exclude-result-prefixes="azure">
  <xsl:template match="/">
    <PersistentVMRole xmlns="http://schemas.microsoft.com/windowsazure">
      <xsl:copy-of select="azure:Deployment/azure:RoleList/azure:Role[1]/*"/>
    </PersistentVMRole>
  </xsl:template>
</xsl:stylesheet>
