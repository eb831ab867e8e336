/*
 * Holds an ordered list of LogFilterItem conditions joined by logical AND: an entry passes only
 * when every item accepts it, and a null or empty list accepts all entries.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelroLia
{
  public class LogFilterSet
  {
    public LogFilterSet() { }

    public int Version { get; set; } = 1;

    public List<LogFilterItem> Items { get; set; } = new List<LogFilterItem>();

    public bool GetIsActive()
    {
      return Items != null && Items.Count > 0;
    }

    public bool GetIsValid(InvoiceFileInfo info, ProcessedItem processedItem,
      string profileName, string taskName)
    {
      if (Items == null || Items.Count == 0)
        return true;

      return Items.All(item => item.GetIsValid(info, processedItem, profileName, taskName));
    }

    /// <summary>
    /// Each item is rebuilt through the LogFilterItem constructor, so editing the clone leaves the
    /// original items unchanged.
    /// </summary>
    public LogFilterSet Clone()
    {
      return new LogFilterSet
      {
        Version = Version,
        Items = (Items ?? new List<LogFilterItem>())
          .Select(i => new LogFilterItem(i.Criterion, i.Operator,
            i.Value1, i.Value2))
          .ToList()
      };
    }
  }
}
