<?xml version="1.0" encoding="utf-8"?>
<!-- Takes the rules out of a full SLD document; nothing when it has no rules. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="yes"/>
  <xsl:template match="/">
    <xsl:if test="//Rule">
      <FeatureTypeStyle>
        <xsl:copy-of select="//Rule"/>
      </FeatureTypeStyle>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
