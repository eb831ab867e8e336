namespace MelroLia {
    /// <summary>
    ///   Stark typisierte Ressourcenklasse zum Suchen von lokalisierten Zeichenfolgen usw.
    /// </summary>
    // Diese Klasse wurde von der StronglyTypedResourceBuilder automatisch generiert
    // -Klasse über ein Tool wie ResGen oder Visual Studio automatisch generiert.
    // Um einen Member hinzuzufügen oder zu entfernen, bearbeiten Sie die .ResX-Datei und führen Sie dann ResGen
    // mit der /str-Option erneut aus, oder Sie erstellen Ihr VS-Projekt neu.
    public partial class SharedGlobalStrings {
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die An unknown mode of legal notice registration keys found. ähnelt.
        /// </summary>
        internal static string AnUnknownModeOfLegalNoticeRegistrationKeysFound() {
            return ResourceManager.GetString("AnUnknownModeOfLegalNoticeRegistrationKeysFound", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CR-LF-LF found in Toml. ähnelt.
        /// </summary>
        internal static string CRLFLFFoundInToml() {
            return ResourceManager.GetString("CRLFLFFoundInToml", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die CR-LF-LF found in TOML table element ähnelt.
        /// </summary>
        internal static string CRLFLFFoundInTomlTableElement() {
            return ResourceManager.GetString("CRLFLFFoundInTomlTableElement", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date field must begin with %º or %§ ähnelt.
        /// </summary>
        internal static string DateFieldMustBeginWithAnFlacOrSimplePARAGRAPH() {
            return ResourceManager.GetString("DateFieldMustBeginWithAnFlacOrSimplePARAGRAPH", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date field must contain  ähnelt.
        /// </summary>
        internal static string DateFieldMustContain() {
            return ResourceManager.GetString("DateFieldMustContain", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Date field must not be enclosed in % ähnelt.
        /// </summary>
        internal static string DateFieldMustNotBeEnclosedInPERCENTSIGN() {
            return ResourceManager.GetString("DateFieldMustNotBeEnclosedInPERCENTSIGN", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enter a connection string ähnelt.
        /// </summary>
        internal static string EnterAConnectionString() {
            return ResourceManager.GetString("EnterAConnectionString", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Enter a connection string for the R/1® code generator. ähnelt.
        /// </summary>
        internal static string EnterAConnectionStringForTheRIcode1GeneratorDotColon() {
            return ResourceManager.GetString("EnterAConnectionStringForTheRIcode1GeneratorDotColon", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Error in the document including file ähnelt.
        /// </summary>
        internal static string ErrorInTheDocumentIncludingFile() {
            return ResourceManager.GetString("ErrorInTheDocumentIncludingFile", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Facetten overlap the end of the key name ähnelt.
        /// </summary>
        internal static string FacettenOverlapTheEndOfTheKeyName() {
            return ResourceManager.GetString("FacettenOverlapTheEndOfTheKeyName", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Failed while parsing section mapping( in Toml. ähnelt.
        /// </summary>
        internal static string FailedWhileParsingSectionMappingInToml() {
            return ResourceManager.GetString("FailedWhileParsingSectionMappingInToml", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die I did not  find the file ähnelt.
        /// </summary>
        internal static string IDidNotFindTheFile() {
            return ResourceManager.GetString("IDidNotFindTheFile", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;aml&gt; did not find the file  ähnelt.
        /// </summary>
        internal static string IDidNotFindTheFileDotColon() {
            return ResourceManager.GetString("IDidNotFindTheFileDotColon", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die I did not understand the form of the legal notice registration keys: ähnelt.
        /// </summary>
        internal static string IDidNotUnderstandTheFormOfTheLegalNoticeRegistrationKeys() {
            return ResourceManager.GetString("IDidNotUnderstandTheFormOfTheLegalNoticeRegistrationKeys", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;base&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound() {
            return ResourceManager.GetString("IsNotFound", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;check&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound1() {
            return ResourceManager.GetString("IsNotFound1", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;data&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound2() {
            return ResourceManager.GetString("IsNotFound2", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;doc&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound3() {
            return ResourceManager.GetString("IsNotFound3", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;docg&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound4() {
            return ResourceManager.GetString("IsNotFound4", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;font&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound5() {
            return ResourceManager.GetString("IsNotFound5", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;rfe&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound6() {
            return ResourceManager.GetString("IsNotFound6", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;sec&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound7() {
            return ResourceManager.GetString("IsNotFound7", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;seg&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound8() {
            return ResourceManager.GetString("IsNotFound8", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die &lt;sology&gt; is not found ähnelt.
        /// </summary>
        internal static string IsNotFound9() {
            return ResourceManager.GetString("IsNotFound9", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a form type. ähnelt.
        /// </summary>
        internal static string PleaseSelectAFormType() {
            return ResourceManager.GetString("PleaseSelectAFormType", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a group. ähnelt.
        /// </summary>
        internal static string PleaseSelectAGroup() {
            return ResourceManager.GetString("PleaseSelectAGroup", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a list or table. ähnelt.
        /// </summary>
        internal static string PleaseSelectAListOrATable() {
            return ResourceManager.GetString("PleaseSelectAListOrATable", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select at least one other column other than the key column. ähnelt.
        /// </summary>
        internal static string PleaseSelectAtLeastOneOtherFieldOtherThanTheKeyField() {
            return ResourceManager.GetString("PleaseSelectAtLeastOneOtherFieldOtherThanTheKeyField", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Please select a table ähnelt.
        /// </summary>
        internal static string PleaseSelectATable() {
            return ResourceManager.GetString("PleaseSelectATable", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Public Address ähnelt.
        /// </summary>
        internal static string PublicAddress() {
            return ResourceManager.GetString("PublicAddress", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Path &quot;{0}&quot; for sub-&lt;dat&gt; unknown! ähnelt.
        /// </summary>
        internal static string PathForSubDatUnknown() {
            return ResourceManager.GetString("Q4MZA7P9EAJDHRD6A2DK6A4GRJ7C6Q2EXZUA493JXTYZAAAAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Path &quot;docnummer&quot; for sub-&lt;dat&gt; unknown! ähnelt.
        /// </summary>
        internal static string PathDocnummerForSubDatUnknown() {
            return ResourceManager.GetString("Q4MZA7P9EAJDHRD6A2DK6A4GRJ7C6Q2EXZUA493JXTYZBAAAAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die property &quot;store_retrieved_decisions_from_jdoc_cache&quot; has been added to:  &quot;GENERAL_OPTIONS.asd.asd&quot; ähnelt.
        /// </summary>
        internal static string StoreRetrievedDecisionsPropertyAdded() {
            return ResourceManager.GetString("QG9D8PU6RCCSNDNB7LP75ZA4BSLPQPDE9RCU399A9ZTH49LQL9LT3PA534BQJ8DHC8F9CP6", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} has no rows ähnelt.
        /// </summary>
        internal static string TheTable0HasNoRows() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZAAAAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} does not have more than 1 column ähnelt.
        /// </summary>
        internal static string TheTable0DoesNotHaveMoreThanOneColumn() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZAAAAAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} has no rows and the table {1} no columns.
        ///Unfortunately, I do not understand the structure of the list/table. ähnelt.
        /// </summary>
        internal static string TheTable0HasNoRowsAndTheTable1NoColumns() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZALAYZAAAAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} has no rows ähnelt.
        /// </summary>
        internal static string TheTable0HasNoRows1() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZAAAAAI", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} has no columns ähnelt.
        /// </summary>
        internal static string TheTable0HasNoColumns() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZAAAAAN", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The table {0} has no rows that{1}could be understood as valid table data. ähnelt.
        /// </summary>
        internal static string TheTable0HasNoValidTableRows() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZAANKGWGF1KFX0J38SMTPHHPQD1XP_ejd", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The named group{0}Rcode {1} &lt;data/&gt;{0}can not be found in the passed file. ähnelt.
        /// </summary>
        internal static string TheNamedGroupCannotBeFoundInThePassedFile() {
            return ResourceManager.GetString("QR54LGZEZUX6J2CA5Q2EXZUA493JXTYZANKGWGF1KFX0J38SMTPHHPQD1XW_ejd", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The property {0} is already filled. Are you sure you want to overwrite it? ähnelt.
        /// </summary>
        internal static string ThePropertyIsAlreadyFilledOverwrite() {
            return ResourceManager.GetString("QTCJ3KQ6D4QJ9X0A7BMU29KPMAH0Y38J8D38V60X1CPK_ejd", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Query in OTHER_FORM_ELEMENTS; the element with the name {0} is not present. ähnelt.
        /// </summary>
        internal static string OtherFormElementNotPresent() {
            return ResourceManager.GetString("QYKSJW3JB5F2VLGKRCVSXHHKKQZWSC6J2V3HYCCRZJSMGLAA", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Query in OTHER_FORM_ELEMENTS; the element with the name {0} is not present or does not have a &quot;selected&quot; attribute. ähnelt.
        /// </summary>
        internal static string OtherFormElementWithoutSelectedAttribute() {
            return ResourceManager.GetString("QYKSJW3JB5F2VLGKRCVSXHHKKQZWSC6J2V3HYCCRZJSMGLAB", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Query in OTHER_FORM_ELEMENTS; the element with the name {0} is not present or does not have an attribute named &quot;{1}&quot;. ähnelt.
        /// </summary>
        internal static string OtherFormElementWithoutNamedAttribute() {
            return ResourceManager.GetString("QYKSJW3JB5F2VLGKRCVSXHHKKQZWSC6J2V3HYCCRZJSMGLAD", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The specified russian character {0} was not found. Please correct {1}. ähnelt.
        /// </summary>
        internal static string TheSpecifiedCharacterWasNotFound() {
            return ResourceManager.GetString("QYWJZCV5CR0PBEU6F0BCHSV273AH9Z4P6UXZSDW49LN2QL16R7QT_ejd", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Recently opened files. ähnelt.
        /// </summary>
        internal static string RecentlyOpenedFiles() {
            return ResourceManager.GetString("RecentlyOpenedFiles", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The file is not a valid file ähnelt.
        /// </summary>
        internal static string TheFileIsNotAValidFile0() {
            return ResourceManager.GetString("TheFileIsNotAValidFile0", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The group &lt;data&gt; ähnelt.
        /// </summary>
        internal static string TheGroupData() {
            return ResourceManager.GetString("TheGroupData", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die the form name ähnelt.
        /// </summary>
        internal static string TheFormName() {
            return ResourceManager.GetString("TheFormName", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Read an registry key: {0} with value {1} ähnelt.
        /// </summary>
        internal static string TheFormat0RegistryKey1WithValue2() {
            return ResourceManager.GetString("TheFormat0RegistryKey1WithValue2", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The folder does not contain any recognizable R/1® codes. ähnelt.
        /// </summary>
        internal static string TheFolderDoesNotContainAnyRecognizableRIcode1Codes() {
            return ResourceManager.GetString("TheFolderDoesNotContainAnyRecognizableRIcode1Codes", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The form does not contain any recognizable R/1® codes. ähnelt.
        /// </summary>
        internal static string TheFormDoesNotContainAnyRecognizableRIcode1Codes() {
            return ResourceManager.GetString("TheFormDoesNotContainAnyRecognizableRIcode1Codes", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The form does not have an alternative source so two forms cannot be compared ähnelt.
        /// </summary>
        internal static string TheFormDoesNotHaveAnAlternativeSourceSoTwoFormsCannotBeCompared() {
            return ResourceManager.GetString("TheFormDoesNotHaveAnAlternativeSourceSoTwoFormsCannotBeCompared", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die the form is corrupted! ähnelt.
        /// </summary>
        internal static string TheFormIsCorrupted() {
            return ResourceManager.GetString("TheFormIsCorrupted", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die the group ähnelt.
        /// </summary>
        internal static string TheGroup() {
            return ResourceManager.GetString("TheGroup", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The key column cannot take a higher slot number than the number of columns in this list. ähnelt.
        /// </summary>
        internal static string TheKeyFieldCannotTakeAHigherSlotNumberThanTheNumberOfColumnsInThisList() {
            return ResourceManager.GetString("TheKeyFieldCannotTakeAHigherSlotNumberThanTheNumberOfColumnsInThisList", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The selection is outside the bounds of the key name ähnelt.
        /// </summary>
        internal static string TheSelectionIsOutsideTheBoundsOfTheKeyName() {
            return ResourceManager.GetString("TheSelectionIsOutsideTheBoundsOfTheKeyName", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die The values of this column should be saved under the key name (X). ähnelt.
        /// </summary>
        internal static string TheValuesOfThisColumnShouldBeSavedUnderTheKeyNameX() {
            return ResourceManager.GetString("TheValuesOfThisColumnShouldBeSavedUnderTheKeyNameX", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This file cannot be opened because it seems to be encrypted. ähnelt.
        /// </summary>
        internal static string ThisFileCannotBeOpenedBecauseItSeemsToBeEncrypted() {
            return ResourceManager.GetString("ThisFileCannotBeOpenedBecauseItSeemsToBeEncrypted", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This form has no subforms elements ähnelt.
        /// </summary>
        internal static string ThisFormHasNoSubformsElements() {
            return ResourceManager.GetString("ThisFormHasNoSubformsElements", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This is not an archive. ähnelt.
        /// </summary>
        internal static string ThisIsNotAnArchive() {
            return ResourceManager.GetString("ThisIsNotAnArchive", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This is not an archive. Unpacking is therefore not possible. ähnelt.
        /// </summary>
        internal static string ThisIsNotAnArchiveUnpackingIsTherefore() {
            return ResourceManager.GetString("ThisIsNotAnArchiveUnpackingIsTherefore", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die This view is not supported. ähnelt.
        /// </summary>
        internal static string ThisViewIsNotSupported() {
            return ResourceManager.GetString("ThisViewIsNotSupported", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die Unable to open grammar file: &apos;{0}&apos;. PCG parsing aborted ähnelt.
        /// </summary>
        internal static string UnableToOpenGrammarFile0PcgParsingAborted() {
            return ResourceManager.GetString("UnableToOpenGrammarFile0PcgParsingAborted", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        /// <summary>
        ///   Sucht eine lokalisierte Zeichenfolge, die You can either change a form type or a form by double-clicking them. ähnelt.
        /// </summary>
        internal static string YouCanEitherChangeAFormTypeOrAFormByDoubleClickingThem() {
            return ResourceManager.GetString("YouCanEitherChangeAFormTypeOrAFormByDoubleClickingThem", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ResourceString67() {
            return ResourceManager.GetString("ResourceString67", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ResourceString68() {
            return ResourceManager.GetString("ResourceString68", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ResourceString69() {
            return ResourceManager.GetString("ResourceString69", dje_zVXSZNXNT7YBFN3A_ejd);
        }
        
        internal static string ResourceString70() {
            return ResourceManager.GetString("ResourceString70", dje_zVXSZNXNT7YBFN3A_ejd);
        }
    }
}
