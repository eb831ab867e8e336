using Newtonsoft.Json;
using System;
using System.Collections.Generic;

namespace MelroLia
{
  /// <summary>
  /// This is the serialized shape of DriveMappings.json. The resolver re-normalizes keys and values
  /// on load, so hand-edited entries like "c:\" still resolve.
  /// </summary>
  public class DriveMappingsData
  {
    /// <summary>
    /// Gets or sets the drive mappings.
    /// Keys are normalized drive roots such as "C:" and values are UNC roots
    /// such as "\\server\share", without trailing path separators.
    /// </summary>
    [JsonProperty]
    public Dictionary<string, string> Mappings { get; set; } =
        new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase);

    /// <summary>
    /// Gets or sets the UTC time of the last refresh that wrote this
    /// mapping snapshot.
    /// </summary>
    public DateTime LastRefreshUtc { get; set; }
  }
}
