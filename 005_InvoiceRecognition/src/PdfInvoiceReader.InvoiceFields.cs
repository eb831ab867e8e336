/*
 * Holds the values read from one invoice page, and one column heading with its page position, as
 * small value objects nested in PdfInvoiceReader. Both types compare by content: Equals, the ==
 * and != operators and GetHashCode go through the same fields, so two instances built from the
 * same text and positions count as equal. InvoiceFields also has a copy constructor behind Clone,
 * a Deconstruct in constructor order and a ToString that puts text from StringTable before each
 * field value. Values change through setter methods, except Reference and Description, which can
 * only be set during construction or an object initializer.
 */
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Text;

namespace InvoiceRecognition;

public sealed partial class PdfInvoiceReader
{
 /// <summary>Fields read from one invoice page.</summary>
 private sealed partial class InvoiceFields : IEquatable<InvoiceFields>
 {
   /// <summary>
   /// Several arguments land in fields with different names: Vendor goes to taxText, Customer to
   /// currencyText, Reference to noteText, Description to paymentTerms, Page to lineNumber, Label
   /// to headerText and Source to footerText. Label and Source default to null when they are not
   /// passed.
   /// </summary>
   public InvoiceFields(
    string Number,
    string Date,
    string DueDate,
    string Currency,
    string Vendor,
    string Customer,
    string Total,
    string Reference,
    string Description,
    int Page,
    PdfParserLibrary.DocumentModel.Rect? Bounds,
    string? Label = null,
    string? Source = null)
   {
     number = Number;
     dateText = Date;
     dueDate = DueDate;
     currency = Currency;
     taxText = Vendor;
     currencyText = Customer;
     total = Total;
     noteText = Reference;
     paymentTerms = Description;
     lineNumber = Page;
     boundingBox = Bounds;
     headerText = Label;
     footerText = Source;
   }

   /// <summary>
   /// Copies every field one by one and is reached only through Clone, so a new field must be added
   /// here as well or clones will lose it.
   /// </summary>
   private InvoiceFields(InvoiceFields original)
   {
     number = original.number;
     dateText = original.dateText;
     dueDate = original.dueDate;
     currency = original.currency;
     taxText = original.taxText;
     currencyText = original.currencyText;
     total = original.total;
     noteText = original.noteText;
     paymentTerms = original.paymentTerms;
     lineNumber = original.lineNumber;
     boundingBox = original.boundingBox;
     headerText = original.headerText;
     footerText = original.footerText;
   }

   /// <summary>
   /// Always typeof(InvoiceFields) because the class is sealed; Equals and GetHashCode include it
   /// so the check matches the one in ColumnLabel.
   /// </summary>
   private Type EqualityContract
   {
     get
     {
       return typeof(InvoiceFields);
     }
   }

   public string GetNumber()
   {
     return number;
   }

   public void SetNumber(string value)
   {
     number = value;
   }

   public string GetDate()
   {
     return dateText;
   }

   public void SetDate(string value)
   {
     dateText = value;
   }

   public string GetDueDate()
   {
     return dueDate;
   }

   public void SetDueDate(string value)
   {
     dueDate = value;
   }

   public string GetCurrency()
   {
     return currency;
   }

   public void SetCurrency(string value)
   {
     currency = value;
   }

   /// <summary>
   /// The vendor name lives in the taxText field, so code that reads the field directly must use
   /// that name.
   /// </summary>
   public string GetVendor()
   {
     return taxText;
   }

   public void SetVendor(string value)
   {
     taxText = value;
   }

   /// <summary>
   /// The customer name lives in the currencyText field, not in the separate currency field behind
   /// GetCurrency.
   /// </summary>
   public string GetCustomer()
   {
     return currencyText;
   }

   public void SetCustomer(string value)
   {
     currencyText = value;
   }

   public string GetTotal()
   {
     return total;
   }

   public void SetTotal(string value)
   {
     total = value;
   }

   /// <summary>
   /// Init-only, unlike the other values, so once the object exists it can only be changed by
   /// building a new instance.
   /// </summary>
   public string Reference
   {
     get
     {
       return noteText;
     }
     init
     {
       noteText = value;
     }
   }

   public string Description
   {
     get
     {
       return paymentTerms;
     }
     init
     {
       paymentTerms = value;
     }
   }

   /// <summary>
   /// The page number is stored in lineNumber.
   /// </summary>
   public int GetPage()
   {
     return lineNumber;
   }

   public void SetPage(int value)
   {
     lineNumber = value;
   }

   public PdfParserLibrary.DocumentModel.Rect? GetBounds()
   {
     return boundingBox;
   }

   public void SetBounds(PdfParserLibrary.DocumentModel.Rect? value)
   {
     boundingBox = value;
   }

   /// <summary>
   /// Returns null when the constructor was called without a Label argument; GetSource behaves the
   /// same way for Source.
   /// </summary>
   public string GetLabel()
   {
     return headerText;
   }

   public void SetLabel(string value)
   {
     headerText = value;
   }

   public string GetSource()
   {
     return footerText;
   }

   public void SetSource(string value)
   {
     footerText = value;
   }

   /// <summary>
   /// Starts from two StringTable pieces, adds every member through PrintMembers, then a space
   /// (PrintMembers always returns true) and a closing brace.
   /// </summary>
   public override string ToString()
   {
     StringBuilder builder = new StringBuilder(StringTable.Decode(-430503151));
     builder.Append(StringTable.Decode(-430503722));

     if (PrintMembers(builder))
     {
       builder.Append(' ');
     }

     builder.Append('}');
     return builder.ToString();
   }

   private bool PrintMembers(StringBuilder builder)
   {
     // Throws InsufficientExecutionStackException instead of overflowing the stack when formatting
     // is reached through very deep recursion.
     RuntimeHelpers.EnsureSufficientExecutionStack();
     // Each decoded StringTable piece goes directly before the value that follows it, in the same
     // order as the constructor parameters.
     builder.Append(StringTable.Decode(-430503138));
     builder.Append(GetNumber());
     builder.Append(StringTable.Decode(-430503123));
     builder.Append(GetDate());
     builder.Append(StringTable.Decode(-430503107));
     builder.Append(GetDueDate());
     builder.Append(StringTable.Decode(-430503094));
     builder.Append(GetCurrency());
     builder.Append(StringTable.Decode(-430503078));
     builder.Append(GetVendor());
     builder.Append(StringTable.Decode(-430503064));
     builder.Append(GetCustomer());
     builder.Append(StringTable.Decode(-430503050));
     builder.Append(GetTotal());
     builder.Append(StringTable.Decode(-430503033));
     builder.Append(Reference);
     builder.Append(StringTable.Decode(-430503016));
     builder.Append(Description);
     builder.Append(StringTable.Decode(-430502998));
     builder.Append(GetPage().ToString());
     builder.Append(StringTable.Decode(-430502982));
     builder.Append(GetBounds().ToString());
     builder.Append(StringTable.Decode(-430502965));
     builder.Append(GetLabel());
     builder.Append(StringTable.Decode(-430502949));
     builder.Append(GetSource());
     return true;
   }

   public static bool operator !=(InvoiceFields? left, InvoiceFields? right)
   {
     return !(left == right);
   }

   /// <summary>
   /// Two nulls are equal through ReferenceEquals; a null left operand with a non-null right one
   /// gives false without calling Equals.
   /// </summary>
   public static bool operator ==(InvoiceFields? left, InvoiceFields? right)
   {
     return ReferenceEquals(left, right) || (left is not null && left.Equals(right));
   }

   /// <summary>
   /// Folds each field into the running hash by multiplying by the constant and adding that field's
   /// hash, in the same order Equals compares them, so equal objects get equal hashes. A null
   /// string adds 0. Calling a setter changes the hash, so an instance used as a key should not be
   /// changed afterwards.
   /// </summary>
   public override int GetHashCode()
   {
     const int factor = -1521134295;

     int hash = EqualityComparer<Type>.Default.GetHashCode(EqualityContract);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(number);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(dateText);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(dueDate);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(currency);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(taxText);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(currencyText);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(total);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(noteText);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(paymentTerms);
     hash = hash * factor + EqualityComparer<int>.Default.GetHashCode(lineNumber);
     hash = hash * factor + EqualityComparer<PdfParserLibrary.DocumentModel.Rect?>.Default.GetHashCode(boundingBox);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(headerText);
     hash = hash * factor + EqualityComparer<string>.Default.GetHashCode(footerText);
     return hash;
   }

   /// <summary>
   /// An object of any other type becomes null through the as cast and so compares unequal.
   /// </summary>
   public override bool Equals(object? obj)
   {
     return Equals(obj as InvoiceFields);
   }

   public bool Equals(InvoiceFields? other)
   {
     if (ReferenceEquals(this, other))
     {
       return true;
     }

     // Strings are compared with ordinal, case-sensitive equality, so "EUR" and "eur" in the same
     // field make the instances unequal.
     return other is not null
      && EqualityContract == other.EqualityContract
      && EqualityComparer<string>.Default.Equals(number, other.number)
      && EqualityComparer<string>.Default.Equals(dateText, other.dateText)
      && EqualityComparer<string>.Default.Equals(dueDate, other.dueDate)
      && EqualityComparer<string>.Default.Equals(currency, other.currency)
      && EqualityComparer<string>.Default.Equals(taxText, other.taxText)
      && EqualityComparer<string>.Default.Equals(currencyText, other.currencyText)
      && EqualityComparer<string>.Default.Equals(total, other.total)
      && EqualityComparer<string>.Default.Equals(noteText, other.noteText)
      && EqualityComparer<string>.Default.Equals(paymentTerms, other.paymentTerms)
      && EqualityComparer<int>.Default.Equals(lineNumber, other.lineNumber)
      && EqualityComparer<PdfParserLibrary.DocumentModel.Rect?>.Default.Equals(boundingBox, other.boundingBox)
      && EqualityComparer<string>.Default.Equals(headerText, other.headerText)
      && EqualityComparer<string>.Default.Equals(footerText, other.footerText);
   }

   /// <summary>
   /// Returns a new instance with the same field values; setters called on the clone do not change
   /// the original.
   /// </summary>
   public InvoiceFields Clone()
   {
     return new InvoiceFields(this);
   }

   /// <summary>
   /// The out parameters follow the constructor order, so positional deconstruction such as var
   /// (number, date, ...) = fields yields the values in the order they were passed in.
   /// </summary>
   public void Deconstruct(
    out string Number,
    out string Date,
    out string DueDate,
    out string Currency,
    out string Vendor,
    out string Customer,
    out string Total,
    out string Reference,
    out string Description,
    out int Page,
    out PdfParserLibrary.DocumentModel.Rect? Bounds,
    out string Label,
    out string Source)
   {
     Number = GetNumber();
     Date = GetDate();
     DueDate = GetDueDate();
     Currency = GetCurrency();
     Vendor = GetVendor();
     Customer = GetCustomer();
     Total = GetTotal();
     Reference = this.Reference;
     Description = this.Description;
     Page = GetPage();
     Bounds = GetBounds();
     Label = GetLabel();
     Source = GetSource();
   }
 }

 /// <summary>Text of a column heading and its position on the page.</summary>
 private sealed partial class ColumnLabel : IEquatable<ColumnLabel>
 {
   private string text;
   private double left;
   private double top;

   /// <summary>
   /// Text2 is stored in text, X in left and Y in top.
   /// </summary>
   public ColumnLabel(string Text2, double X, double Y)
   {
     text = Text2;
     left = X;
     top = Y;
   }

   private ColumnLabel(ColumnLabel original)
   {
     text = original.text;
     left = original.left;
     top = original.top;
   }

   /// <summary>
   /// A method here, while InvoiceFields uses a property of the same name; both return the sealed
   /// type itself.
   /// </summary>
   private Type EqualityContract()
   {
     return typeof(ColumnLabel);
   }

   public string GetText()
   {
     return text;
   }

   public void SetText(string value)
   {
     text = value;
   }

   public double GetX()
   {
     return left;
   }

   public void SetX(double value)
   {
     left = value;
   }

   public double GetY()
   {
     return top;
   }

   public void SetY(double value)
   {
     top = value;
   }

   public bool Equals(ColumnLabel? other)
   {
     // Coordinates are compared with exact double equality, so headings at 10.0 and 10.0000001 are
     // different labels.
     return ReferenceEquals(this, other) || other is not null && EqualityContract() == other.EqualityContract() && text == other.text && left == other.left && top == other.top;
   }

   public override bool Equals(object? obj) => Equals(obj as ColumnLabel);

   /// <summary>
   /// HashCode.Combine is seeded per process, so these hashes differ between runs and are not fit
   /// to store.
   /// </summary>
   public override int GetHashCode() => HashCode.Combine(EqualityContract(), text, left, top);
 }
}
