/*
 * Holds a printer job and page setup together with extra layout and PDF-output options, in a form
 * Newtonsoft.Json can save and load. AssignFromPageSettings fills the job values from a
 * PrinterSettings and the page values from its DefaultPageSettings. AssignToPrinterSettings and
 * AssignToPageSettings write those two groups back out separately. Margins, paper size, paper
 * source and resolution are never written to JSON, so a loaded instance keeps the empty objects
 * its constructor made until AssignFromPageSettings replaces them. The layout and PDF options are
 * never read from or written to the printing classes.
 */
using System.Drawing.Printing;
using Newtonsoft.Json;

namespace MelroLia
{
	public class PagePrintSettings
	{
		
		public enum AutoRotateOptions
		{
			DoAutoRotate,
			DoNotAutoRotate,
			UseDefault,
			Off,
			OnMatchingOrientation,
			OnPage
		}

		public enum AutoCenterOptions
		{
			DoAutoCenter,
			DoNotAutoCenter,
			UseDefault,
			Off,
			OnMatchingOrientation,
			OnPage
		}

		public enum PrintSizeModeOptions
		{
			Fit,
			ActualSize,
			CustomScale,
			UseDefault
		}

		private short _copies;
		private bool _collate;
		private Duplex _duplex;
		private int _fromPage;
		private int _maximumPage;
		private int _minimumPage;
		/// <summary>
		/// All pages is the range until a caller or AssignFromPageSettings sets another.
		/// </summary>
		private PrintRange _printRange = PrintRange.AllPages;
		private bool _printToFile;
		private string _printerName;
		private int _toPage;

		private bool _color;
		private bool _landscape;
		private Margins _margins;
		private PaperSize _paperSize;
		private PaperSource _paperSource;
		private PrinterResolution _printerResolution;
		private PageRange _pageRange;

		/// <summary>
		/// These defaults hold for a new or loaded instance until a setter changes them:
		/// auto-rotate on, no auto-centering, fit to page at 100 percent, and oversized images
		/// shrunk.
		/// </summary>
		private AutoRotateOptions _autoRotateOption = AutoRotateOptions.DoAutoRotate;
		private AutoCenterOptions _autoCenterOption = AutoCenterOptions.DoNotAutoCenter;
		private PrintSizeModeOptions _printSizeModeOption = PrintSizeModeOptions.Fit;
		private int _scalingInPercent = 100;
		private bool _shrinkOversizedImages = true;
		private bool _printImagesInActualSize = true;
		private bool _usePrintersDefaultPrintSettings;
		private bool _saveAsPdfToFile;
		private string _pdfOutputFolder = string.Empty;
		/// <summary>
		/// StorageManager.DefaultPathPattern is called once for each new instance, so every
		/// instance gets that default pattern.
		/// </summary>
		private string _pdfOutputFileNamePattern = StorageManager.DefaultPathPattern();
		private StorageManager.FileExistsOption _pdfOutputExistsOption = StorageManager.FileExistsOption.AddNumbering;


		/// <summary>
		/// Newtonsoft.Json calls this public parameterless constructor when it loads an instance.
		/// The four JsonIgnore properties therefore start as fresh empty objects and are not null
		/// after loading.
		/// </summary>
		public PagePrintSettings()
		{
			_margins = new Margins();
			_paperSize = new PaperSize();
			_paperSource = new PaperSource();
			_printerResolution = new PrinterResolution();
			_pageRange = new PageRange();
		}

		public short Copies
		{
			get => _copies;
			set => _copies = value;
		}

		public bool Collate
		{
			get => _collate;
			set => _collate = value;
		}

		public Duplex Duplex
		{
			get => _duplex;
			set => _duplex = value;
		}

		public int FromPage
		{
			get => _fromPage;
			set => _fromPage = value;
		}

		public int MaximumPage
		{
			get => _maximumPage;
			set => _maximumPage = value;
		}

		public int MinimumPage
		{
			get => _minimumPage;
			set => _minimumPage = value;
		}

		public PrintRange PrintRange
		{
			get => _printRange;
			set => _printRange = value;
		}

		public bool PrintToFile
		{
			get => _printToFile;
			set => _printToFile = value;
		}

		public string PrinterName
		{
			get => _printerName;
			set => _printerName = value;
		}

		public int ToPage
		{
			get => _toPage;
			set => _toPage = value;
		}

		public bool Color
		{
			get => _color;
			set => _color = value;
		}

		public bool Landscape
		{
			get => _landscape;
			set => _landscape = value;
		}

		/// <summary>
		/// JsonIgnore keeps this property and the three after it out of saved settings. They only
		/// get real values from AssignFromPageSettings or a setter.
		/// </summary>
		[JsonIgnore]
		public Margins Margins
		{
			get => _margins;
			set => _margins = value;
		}

		[JsonIgnore]
		public PaperSize PaperSize
		{
			get => _paperSize;
			set => _paperSize = value;
		}

		[JsonIgnore]
		public PaperSource PaperSource
		{
			get => _paperSource;
			set => _paperSource = value;
		}

		[JsonIgnore]
		public PrinterResolution PrinterResolution 
		{
			get => _printerResolution;
			set => _printerResolution = value;
		}

		/// <summary>
		/// Unlike the four printing objects above, the page range has no JsonIgnore and is saved
		/// and loaded with the rest of the settings.
		/// </summary>
		public PageRange PageRange
		{
			get => _pageRange;
			set => _pageRange = value;
		}

		public AutoRotateOptions AutoRotateOption
		{
			get => _autoRotateOption;
			set => _autoRotateOption = value;
		}

		public AutoCenterOptions AutoCenterOption
		{
			get => _autoCenterOption;
			set => _autoCenterOption = value;
		}

		public PrintSizeModeOptions PrintSizeModeOption
		{
			get => _printSizeModeOption;
			set => _printSizeModeOption = value;
		}

		public int ScalingInPercent
		{
			get => _scalingInPercent;
			set => _scalingInPercent = value;
		}

		public bool ShrinkOversizedImages
		{
			get => _shrinkOversizedImages;
			set => _shrinkOversizedImages = value;
		}

		public bool PrintImagesInActualSize
		{
			get => _printImagesInActualSize;
			set => _printImagesInActualSize = value;
		}

		public bool UsePrintersDefaultPrintSettings
		{
			get => _usePrintersDefaultPrintSettings;
			set => _usePrintersDefaultPrintSettings = value;
		}

		public bool SaveAsPdfToFile
		{
			get => _saveAsPdfToFile;
			set => _saveAsPdfToFile = value;
		}

		public string PdfOutputFolder
		{
			get => _pdfOutputFolder;
			set => _pdfOutputFolder = value;
		}

		public string PdfOutputFileNamePattern
		{
			get => _pdfOutputFileNamePattern;
			set => _pdfOutputFileNamePattern = value;
		}

		public StorageManager.FileExistsOption PdfOutputExistsOption
		{
			get => _pdfOutputExistsOption;
			set => _pdfOutputExistsOption = value;
		}

		/// <summary>
		/// Both PDF path strings are passed through StorageManager.NormalizePathPattern, and each
		/// result replaces the stored value.
		/// </summary>
		public void NormalizePathPatterns()
		{
			_pdfOutputFolder = StorageManager.NormalizePathPattern(_pdfOutputFolder);
			_pdfOutputFileNamePattern = StorageManager.NormalizePathPattern(_pdfOutputFileNamePattern);
		}

		/// <summary>
		/// Job values come from the PrinterSettings itself and page values from its
		/// DefaultPageSettings. The layout options, page range and PDF options are left as they
		/// were.
		/// </summary>
		public void AssignFromPageSettings(PrinterSettings printerSettings)
		{
			_copies = printerSettings.Copies;
			_collate = printerSettings.Collate;
			_duplex = printerSettings.Duplex;
			_fromPage = printerSettings.FromPage;
			_maximumPage = printerSettings.MaximumPage;
			_minimumPage = printerSettings.MinimumPage;
			_printRange = printerSettings.PrintRange;
			_printToFile = printerSettings.PrintToFile;
			_printerName = printerSettings.PrinterName;
			_toPage = printerSettings.ToPage;
			PageSettings defaultPageSettings = printerSettings.DefaultPageSettings;
			_color = defaultPageSettings.Color;
			_landscape = defaultPageSettings.Landscape;
			_margins = defaultPageSettings.Margins;
			_paperSize = defaultPageSettings.PaperSize;
			_paperSource = defaultPageSettings.PaperSource;
			_printerResolution = defaultPageSettings.PrinterResolution;
		}

		/// <summary>
		/// Only six job values are written. FromPage, ToPage, MinimumPage and MaximumPage keep
		/// whatever the target already holds.
		/// </summary>
		public void AssignToPrinterSettings(PrinterSettings printerSettings)
		{
			printerSettings.Copies = _copies;
			printerSettings.Collate = _collate;
			printerSettings.Duplex = _duplex;
			printerSettings.PrintRange = _printRange;
			printerSettings.PrintToFile = _printToFile;
			printerSettings.PrinterName = _printerName;
		}

		/// <summary>
		/// Writes the page group only. Call it with AssignToPrinterSettings to apply both groups.
		/// </summary>
		public void AssignToPageSettings(PageSettings pageSettings)
		{
			pageSettings.Color = _color;
			pageSettings.Landscape = _landscape;
			pageSettings.Margins = _margins;
			pageSettings.PaperSize = _paperSize;
			pageSettings.PaperSource = _paperSource;
			pageSettings.PrinterResolution = _printerResolution;
		}
	}
}
