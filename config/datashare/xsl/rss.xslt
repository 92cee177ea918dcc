<?xml version="1.0" encoding="utf-8"?>
<!-- Turns an RSS 2.0 feed into one flat table of items (the shape the DataShare sync loads). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml" indent="yes" />
  <xsl:template match="/">
    <items>
      <xsl:for-each select="rss/channel/item">
        <item>
          <title><xsl:value-of select="title" /></title>
          <link><xsl:value-of select="link" /></link>
          <description><xsl:value-of select="description" /></description>
          <published><xsl:value-of select="pubDate" /></published>
        </item>
      </xsl:for-each>
    </items>
  </xsl:template>
</xsl:stylesheet>
