<?xml version="1.0" encoding="UTF-8"?>
<!--
  EN 16931 business rules for UN/CEFACT CII D16B (ZUGFeRD 2.x / Factur-X / XRechnung CII), a selection of the
  core rules of the CEN validation artefacts, written as XSLT 1.0. Output: SVRL (ISO Schematron report).
-->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:svrl="http://purl.oclc.org/dsdl/svrl"
    xmlns:rsm="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100"
    xmlns:ram="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100"
    xmlns:udt="urn:un:unece:uncefact:data:standard:UnqualifiedDataType:100"
    exclude-result-prefixes="rsm ram udt">

  <xsl:output method="xml" indent="yes" encoding="UTF-8"/>

  <xsl:template match="/">
    <svrl:schematron-output title="EN16931 model bound to CII" schemaVersion="iso">
      <svrl:ns-prefix-in-attribute-values prefix="rsm" uri="urn:un:unece:uncefact:data:standard:CrossIndustryInvoice:100"/>
      <svrl:ns-prefix-in-attribute-values prefix="ram" uri="urn:un:unece:uncefact:data:standard:ReusableAggregateBusinessInformationEntity:100"/>
      <svrl:active-pattern id="EN16931-CII-Model" name="EN16931-CII-Model"/>
      <xsl:apply-templates select="rsm:CrossIndustryInvoice" mode="invoice"/>
      <xsl:apply-templates select="rsm:CrossIndustryInvoice/rsm:SupplyChainTradeTransaction/ram:ApplicableHeaderTradeAgreement/ram:SellerTradeParty" mode="seller"/>
      <xsl:apply-templates select="rsm:CrossIndustryInvoice/rsm:SupplyChainTradeTransaction/ram:ApplicableHeaderTradeAgreement/ram:BuyerTradeParty" mode="buyer"/>
      <xsl:apply-templates select="rsm:CrossIndustryInvoice/rsm:SupplyChainTradeTransaction/ram:ApplicableHeaderTradeSettlement/ram:SpecifiedTradeSettlementHeaderMonetarySummation" mode="totals"/>
    </svrl:schematron-output>
  </xsl:template>

  <xsl:template match="rsm:CrossIndustryInvoice" mode="invoice">
    <svrl:fired-rule context="/rsm:CrossIndustryInvoice"/>
    <xsl:variable name="settlement" select="rsm:SupplyChainTradeTransaction/ram:ApplicableHeaderTradeSettlement"/>
    <xsl:variable name="agreement" select="rsm:SupplyChainTradeTransaction/ram:ApplicableHeaderTradeAgreement"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-01'"/>
      <xsl:with-param name="ok" select="normalize-space(rsm:ExchangedDocumentContext/ram:GuidelineSpecifiedDocumentContextParameter/ram:ID) != ''"/>
      <xsl:with-param name="test" select="'rsm:ExchangedDocumentContext/ram:GuidelineSpecifiedDocumentContextParameter/ram:ID != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-01]-An Invoice shall have a Specification identifier (BT-24).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-02'"/>
      <xsl:with-param name="ok" select="normalize-space(rsm:ExchangedDocument/ram:ID) != ''"/>
      <xsl:with-param name="test" select="'rsm:ExchangedDocument/ram:ID != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-02]-An Invoice shall have an Invoice number (BT-1).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-03'"/>
      <xsl:with-param name="ok" select="normalize-space(rsm:ExchangedDocument/ram:IssueDateTime/udt:DateTimeString[@format = '102']) != ''"/>
      <xsl:with-param name="test" select="'rsm:ExchangedDocument/ram:IssueDateTime/udt:DateTimeString[@format = &quot;102&quot;] != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-03]-An Invoice shall have an Invoice issue date (BT-2).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-04'"/>
      <xsl:with-param name="ok" select="normalize-space(rsm:ExchangedDocument/ram:TypeCode) != ''"/>
      <xsl:with-param name="test" select="'rsm:ExchangedDocument/ram:TypeCode != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-04]-An Invoice shall have an Invoice type code (BT-3).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-05'"/>
      <xsl:with-param name="ok" select="normalize-space($settlement/ram:InvoiceCurrencyCode) != ''"/>
      <xsl:with-param name="test" select="'ram:ApplicableHeaderTradeSettlement/ram:InvoiceCurrencyCode != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-05]-An Invoice shall have an Invoice currency code (BT-5).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-06'"/>
      <xsl:with-param name="ok" select="normalize-space($agreement/ram:SellerTradeParty/ram:Name) != ''"/>
      <xsl:with-param name="test" select="'ram:SellerTradeParty/ram:Name != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-06]-An Invoice shall contain the Seller name (BT-27).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-07'"/>
      <xsl:with-param name="ok" select="normalize-space($agreement/ram:BuyerTradeParty/ram:Name) != ''"/>
      <xsl:with-param name="test" select="'ram:BuyerTradeParty/ram:Name != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-07]-An Invoice shall contain the Buyer name (BT-44).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-08'"/>
      <xsl:with-param name="ok" select="count($agreement/ram:SellerTradeParty/ram:PostalTradeAddress) = 1"/>
      <xsl:with-param name="test" select="'ram:SellerTradeParty/ram:PostalTradeAddress'"/>
      <xsl:with-param name="text" select="'[BR-08]-An Invoice shall contain the Seller postal address (BG-5).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-10'"/>
      <xsl:with-param name="ok" select="count($agreement/ram:BuyerTradeParty/ram:PostalTradeAddress) = 1"/>
      <xsl:with-param name="test" select="'ram:BuyerTradeParty/ram:PostalTradeAddress'"/>
      <xsl:with-param name="text" select="'[BR-10]-An Invoice shall contain the Buyer postal address (BG-8).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-16'"/>
      <xsl:with-param name="ok" select="count(rsm:SupplyChainTradeTransaction/ram:IncludedSupplyChainTradeLineItem) &gt; 0"/>
      <xsl:with-param name="test" select="'rsm:SupplyChainTradeTransaction/ram:IncludedSupplyChainTradeLineItem'"/>
      <xsl:with-param name="text" select="'[BR-16]-An Invoice shall have at least one Invoice line (BG-25)'"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="ram:SellerTradeParty" mode="seller">
    <svrl:fired-rule context="ram:SellerTradeParty"/>
    <xsl:if test="ram:PostalTradeAddress">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-09'"/>
        <xsl:with-param name="ok" select="normalize-space(ram:PostalTradeAddress/ram:CountryID) != ''"/>
        <xsl:with-param name="test" select="'ram:PostalTradeAddress/ram:CountryID != &quot;&quot;'"/>
        <xsl:with-param name="text" select="'[BR-09]-The Seller postal address (BG-5) shall contain a Seller country code (BT-40).'"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template match="ram:BuyerTradeParty" mode="buyer">
    <svrl:fired-rule context="ram:BuyerTradeParty"/>
    <xsl:if test="ram:PostalTradeAddress">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-11'"/>
        <xsl:with-param name="ok" select="normalize-space(ram:PostalTradeAddress/ram:CountryID) != ''"/>
        <xsl:with-param name="test" select="'ram:PostalTradeAddress/ram:CountryID != &quot;&quot;'"/>
        <xsl:with-param name="text" select="'[BR-11]-The Buyer postal address shall contain a Buyer country code (BT-55).'"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <xsl:template match="ram:SpecifiedTradeSettlementHeaderMonetarySummation" mode="totals">
    <svrl:fired-rule context="ram:SpecifiedTradeSettlementHeaderMonetarySummation"/>
    <xsl:variable name="lines" select="../../ram:IncludedSupplyChainTradeLineItem/ram:SpecifiedLineTradeSettlement/ram:SpecifiedTradeSettlementLineMonetarySummation/ram:LineTotalAmount"/>
    <xsl:variable name="currency" select="normalize-space(../ram:InvoiceCurrencyCode)"/>
    <xsl:variable name="vat" select="sum(ram:TaxTotalAmount[not(@currencyID) or @currencyID = $currency])"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-12'"/>
      <xsl:with-param name="ok" select="normalize-space(ram:LineTotalAmount) != ''"/>
      <xsl:with-param name="test" select="'ram:LineTotalAmount'"/>
      <xsl:with-param name="text" select="'[BR-12]-An Invoice shall have the Sum of Invoice line net amount (BT-106).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-13'"/>
      <xsl:with-param name="ok" select="normalize-space(ram:TaxBasisTotalAmount) != ''"/>
      <xsl:with-param name="test" select="'ram:TaxBasisTotalAmount'"/>
      <xsl:with-param name="text" select="'[BR-13]-An Invoice shall have the Invoice total amount without VAT (BT-109).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-14'"/>
      <xsl:with-param name="ok" select="normalize-space(ram:GrandTotalAmount) != ''"/>
      <xsl:with-param name="test" select="'ram:GrandTotalAmount'"/>
      <xsl:with-param name="text" select="'[BR-14]-An Invoice shall have the Invoice total amount with VAT (BT-112).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-15'"/>
      <xsl:with-param name="ok" select="normalize-space(ram:DuePayableAmount) != ''"/>
      <xsl:with-param name="test" select="'ram:DuePayableAmount'"/>
      <xsl:with-param name="text" select="'[BR-15]-An Invoice shall have the Amount due for payment (BT-115).'"/>
    </xsl:call-template>
    <xsl:if test="ram:LineTotalAmount and $lines">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-10'"/>
        <xsl:with-param name="ok" select="round(ram:LineTotalAmount * 100) = round(sum($lines) * 100)"/>
        <xsl:with-param name="test" select="'ram:LineTotalAmount = sum(ram:IncludedSupplyChainTradeLineItem/ram:SpecifiedLineTradeSettlement/ram:SpecifiedTradeSettlementLineMonetarySummation/ram:LineTotalAmount)'"/>
        <xsl:with-param name="text" select="'[BR-CO-10]-Sum of Invoice line net amount (BT-106) = Σ Invoice line net amount (BT-131).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="ram:TaxBasisTotalAmount and $lines">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-13'"/>
        <xsl:with-param name="ok" select="round(ram:TaxBasisTotalAmount * 100) = round((sum($lines) - sum(ram:AllowanceTotalAmount) + sum(ram:ChargeTotalAmount)) * 100)"/>
        <xsl:with-param name="test" select="'ram:TaxBasisTotalAmount = sum(line net amounts) - ram:AllowanceTotalAmount + ram:ChargeTotalAmount'"/>
        <xsl:with-param name="text" select="'[BR-CO-13]-Invoice total amount without VAT (BT-109) = Σ Invoice line net amount (BT-131) - Sum of allowances on document level (BT-107) + Sum of charges on document level (BT-108).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="ram:GrandTotalAmount and ram:TaxBasisTotalAmount">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-15'"/>
        <xsl:with-param name="ok" select="round(ram:GrandTotalAmount * 100) = round((ram:TaxBasisTotalAmount + $vat) * 100)"/>
        <xsl:with-param name="test" select="'ram:GrandTotalAmount = ram:TaxBasisTotalAmount + ram:TaxTotalAmount[@currencyID = ../ram:InvoiceCurrencyCode]'"/>
        <xsl:with-param name="text" select="'[BR-CO-15]-Invoice total amount with VAT (BT-112) = Invoice total amount without VAT (BT-109) + Invoice total VAT amount (BT-110).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="ram:DuePayableAmount and ram:GrandTotalAmount">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-16'"/>
        <xsl:with-param name="ok" select="round(ram:DuePayableAmount * 100) = round((ram:GrandTotalAmount - sum(ram:TotalPrepaidAmount) + sum(ram:RoundingAmount)) * 100)"/>
        <xsl:with-param name="test" select="'ram:DuePayableAmount = ram:GrandTotalAmount - ram:TotalPrepaidAmount + ram:RoundingAmount'"/>
        <xsl:with-param name="text" select="'[BR-CO-16]-Amount due for payment (BT-115) = Invoice total amount with VAT (BT-112) -Paid amount (BT-113) +Rounding amount (BT-114).'"/>
      </xsl:call-template>
    </xsl:if>
  </xsl:template>

  <!-- A failed assertion as SVRL, located at the current node. -->
  <xsl:template name="assert">
    <xsl:param name="id"/>
    <xsl:param name="ok"/>
    <xsl:param name="test"/>
    <xsl:param name="text"/>
    <xsl:param name="flag" select="'fatal'"/>
    <xsl:if test="not($ok)">
      <svrl:failed-assert id="{$id}" flag="{$flag}" test="{$test}">
        <xsl:attribute name="location">
          <xsl:for-each select="ancestor-or-self::*">/<xsl:value-of select="name()"/></xsl:for-each>
        </xsl:attribute>
        <svrl:text><xsl:value-of select="$text"/></svrl:text>
      </svrl:failed-assert>
    </xsl:if>
  </xsl:template>
</xsl:stylesheet>
