<?xml version="1.0" encoding="utf-8"?>
<!-- The TextSymbolizer of a label; no field (or "None") gives no label. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform" xmlns:ogc="http://www.opengis.net/ogc">
  <xsl:output method="xml" omit-xml-declaration="yes" indent="no"/>
  <xsl:param name="field"/>
  <xsl:param name="font-family"/>
  <xsl:param name="font-size"/>
  <xsl:param name="font-fill"/>
  <xsl:param name="font-rotation"/>
  <xsl:param name="halo-size"/>
  <xsl:param name="halo-colour"/>
  <xsl:param name="anchor-point-x"/>
  <xsl:param name="anchor-point-y"/>
  <xsl:param name="displacement-x"/>
  <xsl:param name="displacement-y"/>
  <xsl:template match="/">
    <xsl:if test="string($field) != '' and translate($field, 'NOE', 'noe') != 'none'">
      <TextSymbolizer>
        <Label><ogc:PropertyName><xsl:value-of select="$field"/></ogc:PropertyName></Label>
        <Font>
          <xsl:if test="string($font-family) != ''"><CssParameter name="font-family"><xsl:value-of select="$font-family"/></CssParameter></xsl:if>
          <CssParameter name="font-size"><xsl:value-of select="$font-size"/></CssParameter>
        </Font>
        <LabelPlacement>
          <PointPlacement>
            <AnchorPoint>
              <AnchorPointX><xsl:value-of select="$anchor-point-x"/></AnchorPointX>
              <AnchorPointY><xsl:value-of select="$anchor-point-y"/></AnchorPointY>
            </AnchorPoint>
            <Displacement>
              <DisplacementX><xsl:value-of select="$displacement-x"/></DisplacementX>
              <DisplacementY><xsl:value-of select="$displacement-y"/></DisplacementY>
            </Displacement>
            <Rotation><xsl:value-of select="$font-rotation"/></Rotation>
          </PointPlacement>
        </LabelPlacement>
        <xsl:if test="$halo-size &gt; 0 and string($halo-colour) != ''">
          <Halo>
            <Radius><xsl:value-of select="$halo-size"/></Radius>
            <Fill><CssParameter name="fill"><xsl:value-of select="$halo-colour"/></CssParameter></Fill>
          </Halo>
        </xsl:if>
        <xsl:if test="string($font-fill) != ''">
          <Fill><CssParameter name="fill"><xsl:value-of select="$font-fill"/></CssParameter></Fill>
        </xsl:if>
      </TextSymbolizer>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
