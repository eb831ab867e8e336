using MelroLia;
using Xunit;

namespace AZG.Tests.MelroLia;

public class StorageManagerTests
{
    [Fact]
    public void MoveTarget_ResolvesFolderAndNamePatterns_AndKeepsTheExtension()
    {
        string root = Path.Combine(Path.GetTempPath(), "azg-sm-" + Guid.NewGuid().ToString("N"));
        var info = new InvoiceFileInfo { OriginalFileType = InvoiceFileExtensions.xml, DateCreated = new DateTime(2024, 5, 17) };
        info.CurrentPath[InvoiceFileExtensions.xml] = new InvoiceFileInfo.PathParts { FolderPath = Path.Combine(root, "in"), FileName = "RE-4711.xml" };
        var move = new TaskSettingsMove();
        move.StorageManager.FixedPath = Path.Combine(root, "Archiv") + "\\{FileCreatedYear4}/";
        move.StorageManager.Filename = "{FileName}_{FileCreatedMonth}";
        move.NormalizePathPatterns();

        string target = move.StorageManager.GetStoragePathCombined(new StorageManagerConfig { InvoiceFileInfo = info, ProcessedDate = DateTime.Now, InvoiceFileExtension = InvoiceFileExtensions.xml });

        Assert.Equal(Path.Combine(root, "Archiv", "2024", "RE-4711_05.xml"), target);
    }

    [Fact]
    public void ExistingFile_GetsTheFirstFreeNumber_OrTheProcessedDate()
    {
        string dir = Path.Combine(Path.GetTempPath(), "azg-sm-" + Guid.NewGuid().ToString("N"));
        Directory.CreateDirectory(dir);
        try
        {
            string file = Path.Combine(dir, "a.pdf");
            File.WriteAllText(file, "x");
            File.WriteAllText(Path.Combine(dir, "a_1.pdf"), "x");

            Assert.Equal(Path.Combine(dir, "a_2.pdf"), StorageManager.GetFilenameWithNumber(file));
            Assert.Equal(Path.Combine(dir, "a_2025-01-31.pdf"),
                StorageManager.GetFilenameWithDateProcessed(file, StorageManager.FileExistsOption.AddDateProcessed, new DateTime(2025, 1, 31, 14, 5, 9)));
            Assert.Equal(Path.Combine(dir, "a_2025-01-31_14-05-09.pdf"),
                StorageManager.GetFilenameWithDateProcessed(file, StorageManager.FileExistsOption.AddTimeProcessed, new DateTime(2025, 1, 31, 14, 5, 9)));
        }
        finally
        {
            Directory.Delete(dir, true);
        }
    }

    [Fact]
    public void SkipTask_IsTheOnlyExistsOptionThatKeepsTheChainGoing()
    {
        var copy = new TaskSettingsCopy();
        var notOverwritten = new ProcessedItem { Status = ProcessedItem.ResultStatus.NotOverwritten };

        copy.StorageManager.ExistsOption = StorageManager.FileExistsOption.Cancel;
        Assert.True(TaskExecutor.GetEndsChain(copy, notOverwritten));
        copy.StorageManager.ExistsOption = StorageManager.FileExistsOption.SkipTask;
        Assert.False(TaskExecutor.GetEndsChain(copy, notOverwritten));
    }
}
