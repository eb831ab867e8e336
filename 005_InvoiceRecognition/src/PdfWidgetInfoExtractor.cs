/*
 * Declares field-kind and column-alignment enums, where FieldKind and AnnotationKind list the same
 * eight names in order, plus an interface splitting a bitmap into readings.
 */
using System.Collections.Generic;
using InvoiceRecognition.Services.Intelligence;

internal enum FieldKind
{
    Unknown,
    Text,
    Checkbox,
    RadioButton,
    ComboBox,
    ListBox,
    PushButton,
    Signature
}

internal enum ColumnAlignment
{
    Left,
    Right,
    Center,
    Mixed
}

internal enum AnnotationKind
{
    Unknown,
    Text,
    Checkbox,
    RadioButton,
    ComboBox,
    ListBox,
    PushButton,
    Signature
}

internal interface ILineSplitter
{
    IReadOnlyList<SensorReading> SplitLines(PageBitmap element);
}
