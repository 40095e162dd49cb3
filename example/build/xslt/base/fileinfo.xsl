<?xml version="1.0" encoding="utf-8"?>
<!-- Name munging: the IntelliSense name of the member that a topic's api element documents, or nothing. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="text"/>
  <xsl:template match="/">
    <xsl:apply-templates select="topic/api"/>
  </xsl:template>
  <xsl:template match="api">
    <xsl:value-of select="concat(@kind, ':', @type)"/>
    <xsl:if test="@member">
      <xsl:value-of select="concat('.', @member)"/>
    </xsl:if>
    <xsl:if test="arg">
      <xsl:text>(</xsl:text>
      <xsl:for-each select="arg">
        <xsl:if test="position() &gt; 1">,</xsl:if>
        <xsl:value-of select="@type"/>
      </xsl:for-each>
      <xsl:text>)</xsl:text>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
