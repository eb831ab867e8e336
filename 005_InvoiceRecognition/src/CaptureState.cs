/// <summary>
/// Stores a span's start and end positions, a text value and two boolean markers behind get/set
/// method pairs. Each setter writes its argument unchecked and no member reads another field, so
/// start may exceed end. Text stays null until SetText runs.
/// </summary>
internal sealed class CaptureState : ElementBase
{
   private int _start;
   private int _end;
   private bool _flagged;
   private string _text = null!;
   private bool _locked;

   public int GetStart()
   {
      return _start;
   }

   public void SetStart(int value)
   {
      _start = value;
   }

   public int GetEnd()
   {
      return _end;
   }

   public void SetEnd(int value)
   {
      _end = value;
   }

   public bool IsFlagged()
   {
      return _flagged;
   }

   public void SetFlagged(bool value)
   {
      _flagged = value;
   }

   public string GetText()
   {
      return _text;
   }

   public void SetText(string value)
   {
      _text = value;
   }

   public bool IsLocked()
   {
      return _locked;
   }

   public void SetLocked(bool value)
   {
      _locked = value;
   }
}
