<?xml version="1.0" encoding="utf-8"?>
<!-- Lays a language override file (parameter overrideFile) over the base keys: each base key takes the
     override's text when the override has a key of the same id. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:param name="overrideFile" />
  <xsl:variable name="override" select="document($overrideFile)/root" />
  <xsl:template match="/root">
    <root>
      <xsl:for-each select="key">
        <xsl:variable name="id" select="@id" />
        <key id="{$id}">
          <xsl:choose>
            <xsl:when test="$override/key[@id = $id]">
              <xsl:copy-of select="$override/key[@id = $id]/node()" />
            </xsl:when>
            <xsl:otherwise>
              <xsl:copy-of select="node()" />
            </xsl:otherwise>
          </xsl:choose>
        </key>
      </xsl:for-each>
    </root>
  </xsl:template>
</xsl:stylesheet>
