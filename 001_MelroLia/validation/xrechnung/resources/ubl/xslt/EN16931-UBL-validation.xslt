<?xml version="1.0" encoding="UTF-8"?>
<!--
  EN 16931 business rules for OASIS UBL 2.1 (Invoice and CreditNote, XRechnung UBL), a selection of the core
  rules of the CEN validation artefacts, written as XSLT 1.0. Output: SVRL (ISO Schematron report).
-->
<xsl:stylesheet version="1.0"
    xmlns:xsl="http://www.w3.org/1999/XSL/Transform"
    xmlns:svrl="http://purl.oclc.org/dsdl/svrl"
    xmlns:ubl="urn:oasis:names:specification:ubl:schema:xsd:Invoice-2"
    xmlns:cn="urn:oasis:names:specification:ubl:schema:xsd:CreditNote-2"
    xmlns:cac="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"
    xmlns:cbc="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"
    exclude-result-prefixes="ubl cn cac cbc">

  <xsl:output method="xml" indent="yes" encoding="UTF-8"/>

  <xsl:template match="/">
    <svrl:schematron-output title="EN16931 model bound to UBL" schemaVersion="iso">
      <svrl:ns-prefix-in-attribute-values prefix="cac" uri="urn:oasis:names:specification:ubl:schema:xsd:CommonAggregateComponents-2"/>
      <svrl:ns-prefix-in-attribute-values prefix="cbc" uri="urn:oasis:names:specification:ubl:schema:xsd:CommonBasicComponents-2"/>
      <svrl:active-pattern id="EN16931-UBL-Model" name="EN16931-UBL-Model"/>
      <xsl:apply-templates select="ubl:Invoice | cn:CreditNote" mode="invoice"/>
      <xsl:apply-templates select="*/cac:AccountingSupplierParty/cac:Party/cac:PostalAddress" mode="seller"/>
      <xsl:apply-templates select="*/cac:AccountingCustomerParty/cac:Party/cac:PostalAddress" mode="buyer"/>
      <xsl:apply-templates select="*/cac:LegalMonetaryTotal" mode="totals"/>
    </svrl:schematron-output>
  </xsl:template>

  <xsl:template match="ubl:Invoice | cn:CreditNote" mode="invoice">
    <svrl:fired-rule context="/ubl:Invoice | /cn:CreditNote"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-01'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:CustomizationID) != ''"/>
      <xsl:with-param name="test" select="'cbc:CustomizationID != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-01]-An Invoice shall have a Specification identifier (BT-24).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-02'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:ID) != ''"/>
      <xsl:with-param name="test" select="'cbc:ID != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-02]-An Invoice shall have an Invoice number (BT-1).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-03'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:IssueDate) != ''"/>
      <xsl:with-param name="test" select="'cbc:IssueDate != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-03]-An Invoice shall have an Invoice issue date (BT-2).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-04'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:InvoiceTypeCode | cbc:CreditNoteTypeCode) != ''"/>
      <xsl:with-param name="test" select="'(cbc:InvoiceTypeCode | cbc:CreditNoteTypeCode) != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-04]-An Invoice shall have an Invoice type code (BT-3).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-05'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:DocumentCurrencyCode) != ''"/>
      <xsl:with-param name="test" select="'cbc:DocumentCurrencyCode != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-05]-An Invoice shall have an Invoice currency code (BT-5).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-06'"/>
      <xsl:with-param name="ok" select="normalize-space(cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName) != ''"/>
      <xsl:with-param name="test" select="'cac:AccountingSupplierParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-06]-An Invoice shall contain the Seller name (BT-27).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-07'"/>
      <xsl:with-param name="ok" select="normalize-space(cac:AccountingCustomerParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName) != ''"/>
      <xsl:with-param name="test" select="'cac:AccountingCustomerParty/cac:Party/cac:PartyLegalEntity/cbc:RegistrationName != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-07]-An Invoice shall contain the Buyer name (BT-44).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-08'"/>
      <xsl:with-param name="ok" select="count(cac:AccountingSupplierParty/cac:Party/cac:PostalAddress) = 1"/>
      <xsl:with-param name="test" select="'cac:AccountingSupplierParty/cac:Party/cac:PostalAddress'"/>
      <xsl:with-param name="text" select="'[BR-08]-An Invoice shall contain the Seller postal address (BG-5).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-10'"/>
      <xsl:with-param name="ok" select="count(cac:AccountingCustomerParty/cac:Party/cac:PostalAddress) = 1"/>
      <xsl:with-param name="test" select="'cac:AccountingCustomerParty/cac:Party/cac:PostalAddress'"/>
      <xsl:with-param name="text" select="'[BR-10]-An Invoice shall contain the Buyer postal address (BG-8).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-16'"/>
      <xsl:with-param name="ok" select="count(cac:InvoiceLine | cac:CreditNoteLine) &gt; 0"/>
      <xsl:with-param name="test" select="'cac:InvoiceLine | cac:CreditNoteLine'"/>
      <xsl:with-param name="text" select="'[BR-16]-An Invoice shall have at least one Invoice line (BG-25)'"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="cac:PostalAddress" mode="seller">
    <svrl:fired-rule context="cac:AccountingSupplierParty/cac:Party/cac:PostalAddress"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-09'"/>
      <xsl:with-param name="ok" select="normalize-space(cac:Country/cbc:IdentificationCode) != ''"/>
      <xsl:with-param name="test" select="'cac:Country/cbc:IdentificationCode != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-09]-The Seller postal address (BG-5) shall contain a Seller country code (BT-40).'"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="cac:PostalAddress" mode="buyer">
    <svrl:fired-rule context="cac:AccountingCustomerParty/cac:Party/cac:PostalAddress"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-11'"/>
      <xsl:with-param name="ok" select="normalize-space(cac:Country/cbc:IdentificationCode) != ''"/>
      <xsl:with-param name="test" select="'cac:Country/cbc:IdentificationCode != &quot;&quot;'"/>
      <xsl:with-param name="text" select="'[BR-11]-The Buyer postal address shall contain a Buyer country code (BT-55).'"/>
    </xsl:call-template>
  </xsl:template>

  <xsl:template match="cac:LegalMonetaryTotal" mode="totals">
    <svrl:fired-rule context="cac:LegalMonetaryTotal"/>
    <xsl:variable name="lines" select="../cac:InvoiceLine/cbc:LineExtensionAmount | ../cac:CreditNoteLine/cbc:LineExtensionAmount"/>
    <xsl:variable name="currency" select="normalize-space(../cbc:DocumentCurrencyCode)"/>
    <xsl:variable name="vat" select="sum(../cac:TaxTotal/cbc:TaxAmount[@currencyID = $currency])"/>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-12'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:LineExtensionAmount) != ''"/>
      <xsl:with-param name="test" select="'cbc:LineExtensionAmount'"/>
      <xsl:with-param name="text" select="'[BR-12]-An Invoice shall have the Sum of Invoice line net amount (BT-106).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-13'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:TaxExclusiveAmount) != ''"/>
      <xsl:with-param name="test" select="'cbc:TaxExclusiveAmount'"/>
      <xsl:with-param name="text" select="'[BR-13]-An Invoice shall have the Invoice total amount without VAT (BT-109).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-14'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:TaxInclusiveAmount) != ''"/>
      <xsl:with-param name="test" select="'cbc:TaxInclusiveAmount'"/>
      <xsl:with-param name="text" select="'[BR-14]-An Invoice shall have the Invoice total amount with VAT (BT-112).'"/>
    </xsl:call-template>
    <xsl:call-template name="assert">
      <xsl:with-param name="id" select="'BR-15'"/>
      <xsl:with-param name="ok" select="normalize-space(cbc:PayableAmount) != ''"/>
      <xsl:with-param name="test" select="'cbc:PayableAmount'"/>
      <xsl:with-param name="text" select="'[BR-15]-An Invoice shall have the Amount due for payment (BT-115).'"/>
    </xsl:call-template>
    <xsl:if test="cbc:LineExtensionAmount and $lines">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-10'"/>
        <xsl:with-param name="ok" select="round(cbc:LineExtensionAmount * 100) = round(sum($lines) * 100)"/>
        <xsl:with-param name="test" select="'cbc:LineExtensionAmount = sum(cac:InvoiceLine/cbc:LineExtensionAmount)'"/>
        <xsl:with-param name="text" select="'[BR-CO-10]-Sum of Invoice line net amount (BT-106) = Σ Invoice line net amount (BT-131).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="cbc:TaxExclusiveAmount and $lines">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-13'"/>
        <xsl:with-param name="ok" select="round(cbc:TaxExclusiveAmount * 100) = round((sum($lines) - sum(cbc:AllowanceTotalAmount) + sum(cbc:ChargeTotalAmount)) * 100)"/>
        <xsl:with-param name="test" select="'cbc:TaxExclusiveAmount = sum(line net amounts) - cbc:AllowanceTotalAmount + cbc:ChargeTotalAmount'"/>
        <xsl:with-param name="text" select="'[BR-CO-13]-Invoice total amount without VAT (BT-109) = Σ Invoice line net amount (BT-131) - Sum of allowances on document level (BT-107) + Sum of charges on document level (BT-108).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="cbc:TaxInclusiveAmount and cbc:TaxExclusiveAmount">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-15'"/>
        <xsl:with-param name="ok" select="round(cbc:TaxInclusiveAmount * 100) = round((cbc:TaxExclusiveAmount + $vat) * 100)"/>
        <xsl:with-param name="test" select="'cbc:TaxInclusiveAmount = cbc:TaxExclusiveAmount + cac:TaxTotal/cbc:TaxAmount[@currencyID = cbc:DocumentCurrencyCode]'"/>
        <xsl:with-param name="text" select="'[BR-CO-15]-Invoice total amount with VAT (BT-112) = Invoice total amount without VAT (BT-109) + Invoice total VAT amount (BT-110).'"/>
      </xsl:call-template>
    </xsl:if>
    <xsl:if test="cbc:PayableAmount and cbc:TaxInclusiveAmount">
      <xsl:call-template name="assert">
        <xsl:with-param name="id" select="'BR-CO-16'"/>
        <xsl:with-param name="ok" select="round(cbc:PayableAmount * 100) = round((cbc:TaxInclusiveAmount - sum(cbc:PrepaidAmount) + sum(cbc:PayableRoundingAmount)) * 100)"/>
        <xsl:with-param name="test" select="'cbc:PayableAmount = cbc:TaxInclusiveAmount - cbc:PrepaidAmount + cbc:PayableRoundingAmount'"/>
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
