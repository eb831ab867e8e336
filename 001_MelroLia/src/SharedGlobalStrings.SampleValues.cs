/*
 * Holds a set of parameterless accessors that each return one localized text from a shared string
 * lookup. Every method follows the same three steps: it calls dje_zNC8FXDPG8SMQFDZ_ejd() to get
 * the object that holds the strings, passes a fixed integer to
 * dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd to get the entry name, and calls
 * GetString with that name and the shared culture member dje_zVXSZNXNT7YBFN3A_ejd. The methods
 * keep no state of their own and cache nothing, so each call repeats the whole lookup. The only
 * thing that tells two methods apart is the integer literal each one passes.
 */
namespace MelroLia;

using System.Resources;


public partial class SharedGlobalStrings
{
  /// <summary>
  /// Under C# evaluation order, dje_zNC8FXDPG8SMQFDZ_ejd() runs first, then the integer is turned
  /// into the entry name, and GetString is called last. Any exception thrown by these calls reaches
  /// the caller unchanged, because no method here catches anything.
  /// </summary>
  internal static string Date()
  {
    // The result goes back exactly as GetString returns it, with no null check, trimming or
    // fallback text. Callers must handle whatever the lookup gives for a missing entry.
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396060), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The culture member is read again on every call rather than captured once. If it changes while
  /// the program runs, the next call to this or any sibling method returns text for the new
  /// culture.
  /// </summary>
  internal static string CreditNote()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396095), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The integer literal is the only thing that selects the entry. If this method were given the
  /// same number as SampleCreditNoteNumber, for example 1760396141, both would return the same
  /// text.
  /// </summary>
  internal static string SampleInvoiceNumber()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396118), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This follows the same pattern as SampleInvoiceNumber but passes its own integer, so the two
  /// can return different text. Whether they really differ depends only on the stored entries.
  /// </summary>
  internal static string SampleCreditNoteNumber()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396141), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string NetAmount()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396165), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DocumentDate()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396203), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Gross()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396236), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string ServiceStartDate()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396278), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// A method's position in the class does not set its argument. This method passes 1760395789,
  /// which is lower than the 1760396278 that ServiceStartDate passes just above it. A new member
  /// needs an integer that no other member uses, not the next number in the file.
  /// </summary>
  internal static string SampleBankWithCity()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395789), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleAccountNumber()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395823), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleIban()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395850), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBic()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395878), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBankName()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395908), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Invoice()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395947), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string BankTransfer()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760395973), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This has its own integer, 1760396019, which is separate from the 1760396118 that
  /// SampleInvoiceNumber passes. The "2" suffix is part of the name only; in the code the two
  /// methods are tied only by following the same pattern.
  /// </summary>
  internal static string SampleInvoiceNumber2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396019), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  
  /// <summary>
  /// Being internal static, this accessor and its siblings can be called from anywhere in the same
  /// assembly without an instance. Each call costs one accessor call, one key computation and one
  /// lookup.
  /// </summary>
  internal static string Customer()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396563), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Vendor()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396599), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Account()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396631), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Accounting()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396661), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// Code that compares this text with other values gets whatever the current culture yields. A
  /// comparison that passes under one culture may fail under another unless both sides come from
  /// the same lookup.
  /// </summary>
  internal static string NotValidWithOutputPdfDocTypes()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396703), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Bad()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396732), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Estd()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396766), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This passes 1760396292 and DatevForEstd passes 1760396330. Keeping every literal unique across
  /// the class is the only thing that stops two accessors from silently returning the same entry.
  /// </summary>
  internal static string BillableDbForEstt()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396292), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DatevForEstd()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396330), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string CreateEstt()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396362), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Estt()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396398), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Eurodata()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396433), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DevAnnualStatementService()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396466), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Alpha()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396492), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DegreeCertificateTransfer()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396527), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The integers from here to OutputPdfDocType rise from 1760397071 to 1760397301. DevToolFolder,
  /// which follows, drops back to 1760396826, which again shows that the literals are not kept in
  /// declaration order.
  /// </summary>
  internal static string Handover()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397071), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Scope()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397108), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string InvoiceAndCreditNoteIds()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397158), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Extended()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397205), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Simple()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397240), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The text comes back as a plain string and is not parsed here. Any caller that turns it into a
  /// date must use a culture suited to the text, because the text itself changes with
  /// dje_zVXSZNXNT7YBFN3A_ejd.
  /// </summary>
  internal static string SampleDateValue()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397276), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string OutputPdfDocType()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397301), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DevToolFolder()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396826), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string ProtocolDefinition()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396862), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DevTool()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396885), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string DefaultTemplate()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396915), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string BankServiceProvider()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396940), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string TrainingDocumentProtocol()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760396975), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Receipt()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397003), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string ServiceDate()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760397028), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// SampleEmail1 and SampleEmail2 pass 1760409862 and 1760409892. Swapping these two literals
  /// would swap the texts the methods return, and nothing in the code would report it.
  /// </summary>
  internal static string SampleEmail1()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409862), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleEmail2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409892), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string MailFolderPath()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409922), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// InvalidIsoChar and InvalidIsoChars, defined next, look up different entries through 1760409950
  /// and 1760410018. Code that expects the singular and plural forms must call the matching method,
  /// because neither one is built from the other.
  /// </summary>
  internal static string InvalidIsoChar()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409950), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string InvalidIsoChars()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409982), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string EncodedData()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410018), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBankCodeAndAccount()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410066), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleAccountNumber2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410109), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The returned text is not checked or applied as a pattern here. Any matching with it happens
  /// only in the callers, which receive the string exactly as the lookup returns it.
  /// </summary>
  internal static string SampleIbanPattern()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409635), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBankAccountKey()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409661), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleAustrianIban()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409699), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleIban2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409730), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleAddress()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409757), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleVendorEmailLine()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409790), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBic2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409823), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBankName2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760409852), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// Like every accessor here, this method does not look anything up by reason or status. It
  /// returns one fixed entry, whatever the state of the program.
  /// </summary>
  internal static string ReturnReasonNotFound()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410393), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleCompanySuffix()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410431), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This name is also looked up under the shared culture, so its value can change with
  /// dje_zVXSZNXNT7YBFN3A_ejd. Callers should not assume it stays the same across cultures.
  /// </summary>
  internal static string GermanCultureName()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410467), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string VendorLanguageFormatHint()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410498), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string Regards()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410525), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// The text is returned unformatted and no arguments are filled in here. Any placeholders in the
  /// stored entry stay as they are until a caller formats them.
  /// </summary>
  internal static string EmailLineTemplate()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410559), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBankCodeAndAccount2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410593), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This passes 1760410118, which sits between the literals of SampleAccountNumber2 and
  /// SampleIban3. This is one more case where the numbers do not follow the order of the file.
  /// </summary>
  internal static string AccessDenied()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410118), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleIban3()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410151), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleIbanPattern2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410183), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleCompanyName()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410214), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleForeignIban()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410244), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleIban4()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410279), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  internal static string SampleBic3()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410308), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
  
  /// <summary>
  /// This passes 1760410347 and SampleAustrianIban passes 1760409699. The two are separate entries,
  /// and changing one stored text does not affect the other.
  /// </summary>
  internal static string SampleAustrianIban2()
  {
    return dje_zNC8FXDPG8SMQFDZ_ejd().GetString(dje_zT4FDWNJ2LGM6Y7KLQ3JSGDZ9W3XUN9667S_ejd.dje_zUDCQ73NU_ejd(1760410347), culture: dje_zVXSZNXNT7YBFN3A_ejd);
  }
}
