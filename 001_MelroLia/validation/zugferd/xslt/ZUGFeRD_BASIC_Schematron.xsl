<?xml version="1.0" encoding="UTF-8"?>
<!-- ZUGFeRD 2.x / Factur-X profile BASIC: the EN 16931 core rules for CII (SVRL output). -->
<xsl:stylesheet version="1.0" xmlns:xsl="http://www.w3.org/1999/XSL/Transform">
  <xsl:import href="../../xrechnung/resources/cii/xslt/EN16931-CII-validation.xslt"/>
</xsl:stylesheet>
