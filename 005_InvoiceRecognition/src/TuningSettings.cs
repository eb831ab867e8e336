/// <summary>
/// Holds a fixed set of numeric and on/off tuning values, each kept in a private field with a
/// default initializer and exposed through a matching Get/Set pair that reads or overwrites that
/// field directly. No method validates, clamps or combines values, so whatever a caller stores is
/// exactly what every later reader gets. The alias methods at the end read the same backing fields
/// under other names, so one setter call can change what several getters return. Beyond these
/// fields and the options value, an instance carries no other state.
/// </summary>
internal sealed class TuningSettings
{
    /// <summary>
    /// This field has no initializer, so it holds the default of RecognitionOptions until
    /// SetOptions stores a value. It is the only field here that is neither a number nor a flag.
    /// </summary>
    private RecognitionOptions _options;
    /// <summary>
    /// Defaults are applied once by these field initializers when an instance is created. No method
    /// in the class restores them, so a value changed through a setter stays for the lifetime of
    /// that instance.
    /// </summary>
    private double _wordGapRatio = 0.45;
    private double _suffixGapRatio = 0.30;
    private double _numberJoinGapRatio = 0.90;
    /// <summary>
    /// _blockGapRatio and _ratio08 both start at 2.0 but are separate fields. Changing one through
    /// its setter leaves the other at its own value, and the same holds for every other pair of
    /// fields that share a default.
    /// </summary>
    private double _blockGapRatio = 2.0;
    private double _ratio05 = 0.60;
    private double _ratio06 = 0.70;
    private double _ratio07 = 0.35;
    private double _ratio08 = 2.0;
    private double _ratio09 = 0.30;
    /// <summary>
    /// Count fields are int, so they hold whole numbers only. Their setters accept zero or negative
    /// values unchanged, because no setter checks a range.
    /// </summary>
    private int _count01 = 3;
    private int _count02 = 5;
    private double _ratio10 = 2.5;
    private double _ratio11 = 0.05;
    private double _ratio12 = 0.20;
    private double _ratio13 = 0.25;
    private double _ratio14 = 0.50;
    private int _count03 = 20;
    private double _ratio15 = 0.25;
    private double _ratio16 = 0.50;
    private int _count04 = 3;
    /// <summary>
    /// All seven bool fields in the class default to true, so each flag reads true unless a caller
    /// switches it off with the matching setter.
    /// </summary>
    private bool _decodeRecodedFonts = true;
    private bool _extractFormFields = true;
    private bool _extractCheckboxes = true;
    private double _ratio17 = 5.0;
    /// <summary>
    /// _ratio18 and _ratio19 both default to 16.0 but are set and read independently.
    /// </summary>
    private double _ratio18 = 16.0;
    private double _ratio19 = 16.0;
    private int _count05 = 4;
    private double _ratio20 = 20.0;
    private int _count06 = 2;
    private int _count07 = 3;
    private bool _detectBlockClusters = true;
    private int _count08 = 60;
    /// <summary>
    /// This double is initialized from the integer literal 100, which converts to 100.0. It backs
    /// GetRatio21, GetMaxGridSize and GetBaseWidth.
    /// </summary>
    private double _ratio21 = 100;
    private double _ratio22 = 60;
    private double _ratio23 = 0.30;
    private double _ratio24 = 0.25;
    /// <summary>
    /// The two render scales, 3.0 here and 4.0 in _repairRenderScale, are independent fields, and
    /// setting one does not move the other.
    /// </summary>
    private double _recognitionRenderScale = 3.0;
    private int _maxLettersForFullRecognition = 10;
    /// <summary>
    /// The two ink ratios differ tenfold by default (0.001 here, 0.01 in _minSupplementInkRatio)
    /// and are changed separately.
    /// </summary>
    private double _minInkRatio = 0.001;
    /// <summary>
    /// _minReadingWeight (0.30) and _repairMinReadingWeight (0.85) are distinct thresholds with
    /// separate setters.
    /// </summary>
    private double _minReadingWeight = 0.30;
    private double _garbledCharacterRatio = 0.30;
    private int _minCharactersForGarbledCheck = 100;
    private bool _repairSplitWords = true;
    private double _repairRenderScale = 4.0;
    private double _repairMinReadingWeight = 0.85;
    private int _maxLettersForSupplement = 100;
    private double _minSupplementInkRatio = 0.01;
    private bool _detectRotation = true;
    private int _count12 = 8;
    private double _ratio32 = 2.0;
    private double _ratio33 = 0.80;
    private double _ratio34 = 2.5;
    private double _ratio35 = 1.8;
    private double _ratio36 = 1.0;
    private double _baselineToleranceRatio = 0.35;
    private double _minRowOverlapRatio = 0.60;
    private double _maxRowHeightRatio = 4.0;
    private double _ratio40 = 4.0;
    private double _digitGroupGapRatio = 0.15;
    private double _ratio42 = 0.85;
    private double _ratio43 = 0.30;
    private double _ratio44 = 1.7;
    private double _ratio45 = 1.25;
    private double _headingSizeTolerance = 0.02;
    private int _count13 = 3;
    private int _count14 = 5;
    private double _ratio47 = 0.12;
    private double _ratio48 = 0.25;
    private int _count15 = 3;
    private int _count16 = 5;
    private double _ratio49 = 8.0;
    private bool _detectTables = true;
    private double _ratio50 = 0.90;
    private double _ratio51 = 0.80;
    private double _ratio52 = 3.0;
    private int _count17 = 2;
    private int _count18 = 2;
    private int _count19 = 8;
    private double _ratio53 = 0.20;
    private double _ratio54 = 5.0;
    private int _count20 = 5;
    private double _ratio55 = 4.0;
    private double _ratio56 = 0.6;
    private double _ratio57 = 0.6;
    private double _ratio58 = 0.30;
    private double _ratio59 = 0.34;
    private double _ratio60 = 0.50;
    private double _ratio61 = 2.0;
    private double _ratio62 = 6.0;
    private double _ratio63 = 24.0;
    private double _ratio64 = 2.0;
    private double _ratio65 = 4.0;
    private double _ratio66 = 0.85;
    /// <summary>
    /// Unlike most counts here, which are single digits, this one defaults to 1500. It is still an
    /// int, so it is stored and returned without any scaling.
    /// </summary>
    private int _count21 = 1500;
    private double _ratio67 = 3.0;
    private int _count22 = 5;
    private double _ratio68 = 0.8;
    private double _ratio69 = 1.5;
    /// <summary>
    /// Like every other count, this value is returned exactly as stored. GetCount23 is its only
    /// reader in this class.
    /// </summary>
    private int _count23 = 9999;

    /// <summary>
    /// Every pair below follows one pattern: the getter returns the field and the setter overwrites
    /// it without a check, so NaN, infinity or negative doubles are stored and returned as given.
    /// For example, SetWordGapRatio(-1) followed by GetWordGapRatio() yields -1.
    /// </summary>
    public double GetWordGapRatio() { return _wordGapRatio; }
    public void SetWordGapRatio(double value) { _wordGapRatio = value; }
    public double GetSuffixGapRatio() { return _suffixGapRatio; }
    public void SetSuffixGapRatio(double value) { _suffixGapRatio = value; }
    public double GetNumberJoinGapRatio() { return _numberJoinGapRatio; }
    public void SetNumberJoinGapRatio(double value) { _numberJoinGapRatio = value; }
    public double GetBlockGapRatio() { return _blockGapRatio; }
    public void SetBlockGapRatio(double value) { _blockGapRatio = value; }
    public double GetRatio05() { return _ratio05; }
    public void SetRatio05(double value) { _ratio05 = value; }
    public double GetRatio06() { return _ratio06; }
    public void SetRatio06(double value) { _ratio06 = value; }
    public double GetRatio07() { return _ratio07; }
    public void SetRatio07(double value) { _ratio07 = value; }
    public double GetRatio08() { return _ratio08; }
    public void SetRatio08(double value) { _ratio08 = value; }
    public double GetRatio09() { return _ratio09; }
    public void SetRatio09(double value) { _ratio09 = value; }
    public int GetCount01() { return _count01; }
    public void SetCount01(int value) { _count01 = value; }
    public int GetCount02() { return _count02; }
    public void SetCount02(int value) { _count02 = value; }
    public double GetRatio10() { return _ratio10; }
    public void SetRatio10(double value) { _ratio10 = value; }
    public double GetRatio11() { return _ratio11; }
    public void SetRatio11(double value) { _ratio11 = value; }
    public double GetRatio12() { return _ratio12; }
    public void SetRatio12(double value) { _ratio12 = value; }
    public double GetRatio13() { return _ratio13; }
    public void SetRatio13(double value) { _ratio13 = value; }
    public double GetRatio14() { return _ratio14; }
    public void SetRatio14(double value) { _ratio14 = value; }
    public int GetCount03() { return _count03; }
    public void SetCount03(int value) { _count03 = value; }
    public double GetRatio15() { return _ratio15; }
    public void SetRatio15(double value) { _ratio15 = value; }
    public double GetRatio16() { return _ratio16; }
    public void SetRatio16(double value) { _ratio16 = value; }
    public int GetCount04() { return _count04; }
    public void SetCount04(int value) { _count04 = value; }
    /// <summary>
    /// Flag pairs behave like the numeric ones: the last value set wins, and there is no toggle or
    /// reset method.
    /// </summary>
    public bool GetDecodeRecodedFonts() { return _decodeRecodedFonts; }
    public void SetDecodeRecodedFonts(bool value) { _decodeRecodedFonts = value; }
    public bool GetExtractFormFields() { return _extractFormFields; }
    public void SetExtractFormFields(bool value) { _extractFormFields = value; }
    public bool GetExtractCheckboxes() { return _extractCheckboxes; }
    public void SetExtractCheckboxes(bool value) { _extractCheckboxes = value; }
    public double GetRatio17() { return _ratio17; }
    public void SetRatio17(double value) { _ratio17 = value; }
    public double GetRatio18() { return _ratio18; }
    public void SetRatio18(double value) { _ratio18 = value; }
    public double GetRatio19() { return _ratio19; }
    public void SetRatio19(double value) { _ratio19 = value; }
    public int GetCount05() { return _count05; }
    public void SetCount05(int value) { _count05 = value; }
    public double GetRatio20() { return _ratio20; }
    public void SetRatio20(double value) { _ratio20 = value; }
    public int GetCount06() { return _count06; }
    public void SetCount06(int value) { _count06 = value; }
    public int GetCount07() { return _count07; }
    public void SetCount07(int value) { _count07 = value; }
    public bool GetDetectBlockClusters() { return _detectBlockClusters; }
    public void SetDetectBlockClusters(bool value) { _detectBlockClusters = value; }
    public int GetCount08() { return _count08; }
    public void SetCount08(int value) { _count08 = value; }
    /// <summary>
    /// This setter also changes what GetMaxGridSize and GetBaseWidth return, because all three read
    /// _ratio21.
    /// </summary>
    public double GetRatio21() { return _ratio21; }
    public void SetRatio21(double value) { _ratio21 = value; }
    public double GetRatio22() { return _ratio22; }
    public void SetRatio22(double value) { _ratio22 = value; }
    public double GetRatio23() { return _ratio23; }
    public void SetRatio23(double value) { _ratio23 = value; }
    public double GetRatio24() { return _ratio24; }
    public void SetRatio24(double value) { _ratio24 = value; }

    /// <summary>
    /// GetOptions returns whatever SetOptions last stored, or the type's default if SetOptions was
    /// never called.
    /// </summary>
    public RecognitionOptions GetOptions() { return _options; }
    public void SetOptions(RecognitionOptions value) { _options = value; }
    public double GetRecognitionRenderScale() { return _recognitionRenderScale; }
    public void SetRecognitionRenderScale(double value) { _recognitionRenderScale = value; }
    public int GetMaxLettersForFullRecognition() { return _maxLettersForFullRecognition; }
    public void SetMaxLettersForFullRecognition(int value) { _maxLettersForFullRecognition = value; }
    public double GetMinInkRatio() { return _minInkRatio; }
    public void SetMinInkRatio(double value) { _minInkRatio = value; }
    public double GetMinReadingWeight() { return _minReadingWeight; }
    public void SetMinReadingWeight(double value) { _minReadingWeight = value; }
    public double GetGarbledCharacterRatio() { return _garbledCharacterRatio; }
    public void SetGarbledCharacterRatio(double value) { _garbledCharacterRatio = value; }
    public int GetMinCharactersForGarbledCheck() { return _minCharactersForGarbledCheck; }
    public void SetMinCharactersForGarbledCheck(int value) { _minCharactersForGarbledCheck = value; }
    /// <summary>
    /// GetRepairSplitWordsFlag reads the same field, so SetRepairSplitWords(false) makes both
    /// getters return false.
    /// </summary>
    public bool GetRepairSplitWords() { return _repairSplitWords; }
    public void SetRepairSplitWords(bool value) { _repairSplitWords = value; }
    public double GetRepairRenderScale() { return _repairRenderScale; }
    public void SetRepairRenderScale(double value) { _repairRenderScale = value; }
    public double GetRepairMinReadingWeight() { return _repairMinReadingWeight; }
    public void SetRepairMinReadingWeight(double value) { _repairMinReadingWeight = value; }
    public int GetMaxLettersForSupplement() { return _maxLettersForSupplement; }
    public void SetMaxLettersForSupplement(int value) { _maxLettersForSupplement = value; }
    public double GetMinSupplementInkRatio() { return _minSupplementInkRatio; }
    public void SetMinSupplementInkRatio(double value) { _minSupplementInkRatio = value; }
    public bool GetDetectRotation() { return _detectRotation; }
    public void SetDetectRotation(bool value) { _detectRotation = value; }
    public int GetCount12() { return _count12; }
    public void SetCount12(int value) { _count12 = value; }
    public double GetRatio32() { return _ratio32; }
    public void SetRatio32(double value) { _ratio32 = value; }
    public double GetRatio33() { return _ratio33; }
    public void SetRatio33(double value) { _ratio33 = value; }
    public double GetRatio34() { return _ratio34; }
    public void SetRatio34(double value) { _ratio34 = value; }
    public double GetRatio35() { return _ratio35; }
    public void SetRatio35(double value) { _ratio35 = value; }
    public double GetRatio36() { return _ratio36; }
    public void SetRatio36(double value) { _ratio36 = value; }
    public double GetBaselineToleranceRatio() { return _baselineToleranceRatio; }
    public void SetBaselineToleranceRatio(double value) { _baselineToleranceRatio = value; }
    public double GetMinRowOverlapRatio() { return _minRowOverlapRatio; }
    public void SetMinRowOverlapRatio(double value) { _minRowOverlapRatio = value; }
    public double GetMaxRowHeightRatio() { return _maxRowHeightRatio; }
    public void SetMaxRowHeightRatio(double value) { _maxRowHeightRatio = value; }
    public double GetRatio40() { return _ratio40; }
    public void SetRatio40(double value) { _ratio40 = value; }
    public double GetDigitGroupGapRatio() { return _digitGroupGapRatio; }
    public void SetDigitGroupGapRatio(double value) { _digitGroupGapRatio = value; }
    public double GetRatio42() { return _ratio42; }
    public void SetRatio42(double value) { _ratio42 = value; }
    public double GetRatio43() { return _ratio43; }
    public void SetRatio43(double value) { _ratio43 = value; }
    public double GetRatio44() { return _ratio44; }
    public void SetRatio44(double value) { _ratio44 = value; }
    public double GetRatio45() { return _ratio45; }
    public void SetRatio45(double value) { _ratio45 = value; }
    public double GetHeadingSizeTolerance() { return _headingSizeTolerance; }
    public void SetHeadingSizeTolerance(double value) { _headingSizeTolerance = value; }
    /// <summary>
    /// Five alias methods read _count13, so setting it here changes all of them together.
    /// </summary>
    public int GetCount13() { return _count13; }
    public void SetCount13(int value) { _count13 = value; }
    public int GetCount14() { return _count14; }
    public void SetCount14(int value) { _count14 = value; }
    public double GetRatio47() { return _ratio47; }
    public void SetRatio47(double value) { _ratio47 = value; }
    public double GetRatio48() { return _ratio48; }
    public void SetRatio48(double value) { _ratio48 = value; }
    public int GetCount15() { return _count15; }
    public void SetCount15(int value) { _count15 = value; }
    public int GetCount16() { return _count16; }
    public void SetCount16(int value) { _count16 = value; }
    public double GetRatio49() { return _ratio49; }
    public void SetRatio49(double value) { _ratio49 = value; }
    public bool GetDetectTables() { return _detectTables; }
    public void SetDetectTables(bool value) { _detectTables = value; }
    public double GetRatio50() { return _ratio50; }
    public void SetRatio50(double value) { _ratio50 = value; }
    public double GetRatio51() { return _ratio51; }
    public void SetRatio51(double value) { _ratio51 = value; }
    public double GetRatio52() { return _ratio52; }
    public void SetRatio52(double value) { _ratio52 = value; }
    /// <summary>
    /// GetMinColumns, GetMinimumEntryCount and DataPositionsCount all read _count17. _count18 also
    /// defaults to 2 but is a different field that none of them read.
    /// </summary>
    public int GetCount17() { return _count17; }
    public void SetCount17(int value) { _count17 = value; }
    public int GetCount18() { return _count18; }
    public void SetCount18(int value) { _count18 = value; }
    public int GetCount19() { return _count19; }
    public void SetCount19(int value) { _count19 = value; }
    public double GetRatio53() { return _ratio53; }
    public void SetRatio53(double value) { _ratio53 = value; }
    public double GetRatio54() { return _ratio54; }
    public void SetRatio54(double value) { _ratio54 = value; }
    public int GetCount20() { return _count20; }
    public void SetCount20(int value) { _count20 = value; }
    public double GetRatio55() { return _ratio55; }
    public void SetRatio55(double value) { _ratio55 = value; }
    public double GetRatio56() { return _ratio56; }
    public void SetRatio56(double value) { _ratio56 = value; }
    public double GetRatio57() { return _ratio57; }
    public void SetRatio57(double value) { _ratio57 = value; }
    public double GetRatio58() { return _ratio58; }
    public void SetRatio58(double value) { _ratio58 = value; }
    public double GetRatio59() { return _ratio59; }
    public void SetRatio59(double value) { _ratio59 = value; }
    /// <summary>
    /// GetMinFillRatio, GetMinCoverageRatio and GetMaxGapsPerColumn all return this field, so one
    /// SetRatio60 call moves all three.
    /// </summary>
    public double GetRatio60() { return _ratio60; }
    public void SetRatio60(double value) { _ratio60 = value; }
    public double GetRatio61() { return _ratio61; }
    public void SetRatio61(double value) { _ratio61 = value; }
    /// <summary>
    /// _ratio62 also backs GetMinimumWidth and GetMaxGap.
    /// </summary>
    public double GetRatio62() { return _ratio62; }
    public void SetRatio62(double value) { _ratio62 = value; }
    public double GetRatio63() { return _ratio63; }
    public void SetRatio63(double value) { _ratio63 = value; }
    public double GetRatio64() { return _ratio64; }
    public void SetRatio64(double value) { _ratio64 = value; }
    public double GetRatio65() { return _ratio65; }
    public void SetRatio65(double value) { _ratio65 = value; }
    public double GetRatio66() { return _ratio66; }
    public void SetRatio66(double value) { _ratio66 = value; }
    public int GetCount21() { return _count21; }
    public void SetCount21(int value) { _count21 = value; }
    public double GetRatio67() { return _ratio67; }
    public void SetRatio67(double value) { _ratio67 = value; }
    public int GetCount22() { return _count22; }
    public void SetCount22(int value) { _count22 = value; }
    public double GetRatio68() { return _ratio68; }
    public void SetRatio68(double value) { _ratio68 = value; }
    public double GetRatio69() { return _ratio69; }
    public void SetRatio69(double value) { _ratio69 = value; }
    /// <summary>
    /// Counts are returned as int with no conversion, unlike the ratio getters, which return
    /// double.
    /// </summary>
    public int GetCount23() { return _count23; }
    public void SetCount23(int value) { _count23 = value; }

    // The settings above under the names their callers read them by.
    public int MinimumRowCount() { return _count13; }
    /// <summary>
    /// The aliases have no setters of their own. To change what they return, call the numbered
    /// setter of the field they read. For example, SetCount13(4) makes this method,
    /// MinimumRowCount, GetMinRows, GetMinTableLineCount and MinimumBandCount all return 4 instead
    /// of the default 3.
    /// </summary>
    public int GetMinRowCount() { return _count13; }
    public int GetMinRows() { return _count13; }
    public int GetMinTableLineCount() { return _count13; }
    public int MinimumBandCount() { return _count13; }
    /// <summary>
    /// These three read _count17, which defaults to 2 and is changed only through SetCount17.
    /// </summary>
    public int GetMinColumns() { return _count17; }
    public int GetMinimumEntryCount() { return _count17; }
    public int DataPositionsCount() { return _count17; }
    /// <summary>
    /// Both of these return _ratio21, which defaults to 100.0.
    /// </summary>
    public double GetMaxGridSize() { return _ratio21; }
    public double GetBaseWidth() { return _ratio21; }
    /// <summary>
    /// This reads _ratio09 (0.30). Other fields with the same default, such as _ratio58 and
    /// _garbledCharacterRatio, are not consulted.
    /// </summary>
    public double GetSparseRatio() { return _ratio09; }
    /// <summary>
    /// All three aliases return _ratio60, default 0.50. GetMaxGapsPerColumn returns that same
    /// double, not a separate count.
    /// </summary>
    public double GetMinFillRatio() { return _ratio60; }
    public double GetMinCoverageRatio() { return _ratio60; }
    public double GetMaxGapsPerColumn() { return _ratio60; }
    /// <summary>
    /// These three aliases share _ratio36, default 1.0, so a change made for one of them affects
    /// the other two.
    /// </summary>
    public double GetHeightFactor() { return _ratio36; }
    public double GetHeightWeightRatio() { return _ratio36; }
    public double GetUnitScale() { return _ratio36; }
    /// <summary>
    /// This reads _ratio57. _ratio56 has the same 0.6 default but is a separate field this alias
    /// ignores.
    /// </summary>
    public double GetMinimumOverlapRatio() { return _ratio57; }
    public double GetCharWordDistance() { return _ratio23; }
    public double GetElementOverlapRatio() { return _ratio33; }
    /// <summary>
    /// GetMinimumWidth and GetMaxGap both return _ratio62, default 6.0.
    /// </summary>
    public double GetMinimumWidth() { return _ratio62; }
    public double GetMaxGap() { return _ratio62; }
    /// <summary>
    /// This returns _ratio63, which defaults to 24.0.
    /// </summary>
    public double GetMaxMedianLength() { return _ratio63; }
    /// <summary>
    /// This is a second name for GetRepairSplitWords and returns the same stored flag.
    /// </summary>
    public bool GetRepairSplitWordsFlag() { return _repairSplitWords; }
    public double GetExcludedShare() { return _ratio59; }
    /// <summary>
    /// This returns _ratio69, default 1.5, and has no relation to _maxRowHeightRatio.
    /// </summary>
    public double GetMaxGapToHeightRatio() { return _ratio69; }
    /// <summary>
    /// This returns _ratio67, default 3.0.
    /// </summary>
    public double GetMergeGapFactor() { return _ratio67; }
    public double GetGapRatio() { return _ratio43; }
    /// <summary>
    /// Like MinimumRowCount, this alias lacks the Get prefix. All aliases are ordinary methods, not
    /// properties, so callers invoke them with parentheses.
    /// </summary>
    public double GapFactor() { return _ratio35; }
    /// <summary>
    /// This reads _ratio64 (2.0), not _baselineToleranceRatio or _headingSizeTolerance, despite the
    /// shared word in their names.
    /// </summary>
    public double GetTolerance() { return _ratio64; }
    /// <summary>
    /// This returns _ratio66, default 0.85. _repairMinReadingWeight and _ratio42 have the same
    /// default but are independent fields.
    /// </summary>
    public double GetMaxAreaRatio() { return _ratio66; }
}
