namespace MelroLia
{
  /// <summary>
  /// All variables that are exposed by the Transmission options tab
  /// </summary>
  public class OptionsTransmissions : SendSettings
    {

    }
}
