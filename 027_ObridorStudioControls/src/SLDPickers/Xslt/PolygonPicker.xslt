<?xml version="1.0" encoding="utf-8"?>
<!-- Builds the polygon style rule from the picker's parameters; fill, stroke and label are SLD fragments. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
  <xsl:param name="min-scale-denom"/>
  <xsl:param name="max-scale-denom"/>
  <xsl:param name="style-name"/>
  <xsl:param name="fill"/>
  <xsl:param name="stroke"/>
  <xsl:param name="label"/>
  <xsl:template match="/">
    <FeatureTypeStyle>
      <Rule>
        <Name>
          <xsl:choose>
            <xsl:when test="string($style-name) != ''"><xsl:value-of select="$style-name"/></xsl:when>
            <xsl:otherwise>.</xsl:otherwise>
          </xsl:choose>
        </Name>
        <xsl:if test="string($min-scale-denom) != ''"><MinScaleDenominator><xsl:value-of select="$min-scale-denom"/></MinScaleDenominator></xsl:if>
        <xsl:if test="string($max-scale-denom) != ''"><MaxScaleDenominator><xsl:value-of select="$max-scale-denom"/></MaxScaleDenominator></xsl:if>
        <PolygonSymbolizer>
          <xsl:value-of select="$fill" disable-output-escaping="yes"/>
          <xsl:value-of select="$stroke" disable-output-escaping="yes"/>
        </PolygonSymbolizer>
        <xsl:value-of select="$label" disable-output-escaping="yes"/>
      </Rule>
    </FeatureTypeStyle>
  </xsl:template>
</xsl:stylesheet>
