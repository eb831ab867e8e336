/// <summary>
/// Holds a named form field of a set kind, with a string value and an optional caption. IsChecked
/// is true only for checkbox or radio kinds whose value is non-empty and not "Off". DisplayLabel
/// uses Name when the caption is blank, then trims trailing whitespace, colons and whitespace
/// again, so "Total :  " becomes "Total".
/// </summary>
internal sealed class FormField : ElementBase
{
   public required string Name
   {
      get;
      init;
   }

   public required FieldKind Kind
   {
      get;
      init;
   }

   private string _value = null!;
   public string GetValue()
   {
      return _value;
   }

   public void SetValue(string value)
   {
      _value = value;
   }

   private string? _caption;
   public string? GetCaption()
   {
      return _caption;
   }

   public void SetCaption(string value)
   {
      _caption = value;
   }

   public bool IsChecked()
   {
      FieldKind kind = Kind;
      if (kind == FieldKind.Checkbox || kind == FieldKind.RadioButton)
         return !string.IsNullOrEmpty(GetValue())
            && GetValue() != "Off";

      return false;
   }

   public string DisplayLabel
   {
      get
      {
         return (string.IsNullOrWhiteSpace(GetCaption()) ? Name : GetCaption()!)
            .TrimEnd().TrimEnd(':').TrimEnd();
      }
   }
}
