<?xml version="1.0" encoding="utf-8"?>
<!-- The Stroke element of a line or polygon; no colour gives no stroke. Opacity comes as a percentage. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
  <xsl:param name="well-known-name"/>
  <xsl:param name="colour"/>
  <xsl:param name="width"/>
  <xsl:param name="size"/>
  <xsl:param name="opacity"/>
  <xsl:param name="dash-array"/>
  <xsl:template match="/">
    <xsl:if test="string($colour) != ''">
      <Stroke>
        <CssParameter name="stroke"><xsl:value-of select="$colour"/></CssParameter>
        <CssParameter name="stroke-width"><xsl:value-of select="$width"/></CssParameter>
        <CssParameter name="stroke-opacity"><xsl:value-of select="$opacity div 100"/></CssParameter>
        <xsl:if test="string($dash-array) != ''"><CssParameter name="stroke-dasharray"><xsl:value-of select="$dash-array"/></CssParameter></xsl:if>
      </Stroke>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
