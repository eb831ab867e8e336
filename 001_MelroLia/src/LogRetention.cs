/*
 * Deletes stored invoice-file rows whose latest activity is before a cutoff and returns how many
 * it removed. For each row it deserializes the JSON and finds the newest local time among the
 * processed items, using DateModified when there are none. Row ids are collected during the scan
 * and removed in one DeleteWhere call at the end.
 */
using System;
using System.Collections.Generic;
using Newtonsoft.Json;

namespace MelroLia
{
    public static class LogRetention
    {
        public static int Prune(InvoiceFileInfosDatabase db, DateTime cutoff)
        {
            List<int> idsToDelete = new List<int>();
            foreach (var row in db.GetAll())
            {
                int rowid = row.Item1;
                string json = row.Item2;
                try
                {
                    InvoiceFileInfo? info = JsonConvert.DeserializeObject<InvoiceFileInfo>(json, Serializer.JsonSettings);
                    // A row that deserializes to null is kept and not counted.
                    if (info == null)
                    {
                        continue;
                    }
                    DateTime newest = DateTime.MinValue;
                    if (info.ProcessedItems != null)
                    {
                        foreach (var item in info.ProcessedItems)
                        {
                            if (TimeHelper.ToLocal(item.TimeStamp) > newest)
                            {
                                newest = TimeHelper.ToLocal(item.TimeStamp);
                            }
                        }
                    }
                    // Also reached when ProcessedItems is null or empty.
                    if (newest == DateTime.MinValue)
                    {
                        newest = TimeHelper.ToLocal(info.DateModified);
                    }
                    // The test is strictly earlier, so a row whose newest time equals cutoff is
                    // kept.
                    if (newest < cutoff)
                    {
                        idsToDelete.Add(rowid);
                    }
                }
                catch (Exception exc)
                {
                    // A row that throws while being read is logged and kept, and the scan goes on.
                    ErrorLog.Instance.Add(new ErrorLogItem(exc, string.Empty));
                }
            }

            if (idsToDelete.Count > 0)
            {
                db.DeleteWhere(idsToDelete);
            }

            return idsToDelete.Count;
        }
    }
}
