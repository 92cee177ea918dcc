<?xml version="1.0" encoding="utf-8"?>
<!-- Copies the style, leaving out elements MapServer does not process (vendor options). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
  <xsl:template match="@*|node()">
    <xsl:copy><xsl:apply-templates select="@*|node()"/></xsl:copy>
  </xsl:template>
  <xsl:template match="*[local-name() = 'VendorOption']"/>
</xsl:stylesheet>
