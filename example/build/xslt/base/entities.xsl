<?xml version="1.0" encoding="utf-8"?>
<!-- Entities: the topic as it is, with each entity element written out as its text. -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:output method="xml"/>
  <xsl:template match="@*|node()">
    <xsl:copy>
      <xsl:apply-templates select="@*|node()"/>
    </xsl:copy>
  </xsl:template>
  <xsl:template match="entity[@name='xanx']">XANX Framework</xsl:template>
</xsl:stylesheet>
