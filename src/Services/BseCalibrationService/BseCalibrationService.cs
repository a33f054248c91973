/*
 * Manages backscatter (BSE) calibrations and applies them to grayscale microscope images. Saved
 * calibrations are loaded once from the file handler into a cache, which lookups and saves then
 * share. A calibration curve is built from the standards a user has chosen, by pairing each
 * reference BSE percent from the MRE database with the measured grey level. The curve then remaps
 * each pixel of an 8-bit indexed or 16-bit grayscale bitmap in place. GetBseHere is serialized by
 * a lock: it scans a small area, averages its pixels into one byte, and deletes the temporary
 * image file afterwards.
 */
using Fei.Applications.NanoMineral.BasicTypes.Models;
using Fei.Applications.NanoMineral.BasicTypes.Models.BseCalibration;
using Fei.Applications.NanoMineral.Database;
using Fei.Applications.NanoMineral.Database.Fluent;
using Fei.Applications.NanoMineral.Database.Fluent3;
using Fei.Applications.NanoMineral.Utils.Interfaces.Services;
using Maps.Analytics.Plugin.Common;
using Maps.Analytics.Plugin.Services.MreDatabaseService;
using Maps.Analytics.Plugin.Services.NanominAppService;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.AnalyticsService;
using Maps.Plugins.Interfaces.Services.TileManientanceService;
using Maps.Plugins.Services;
using Nano.MathLib;
using SystemInterface.IO;
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Color = System.Drawing.Color;
using PixelFormat = System.Drawing.Imaging.PixelFormat;
using Point = System.Windows.Point;
using Size = System.Drawing.Size;

namespace Maps.Analytics.Plugin.Services.BseCalibrationService
{
	public class BseCalibrationService : IBseCalibrationService
	{
		private readonly IMicroscopeManager microscopeManager;
		private readonly IFile fileWrap;
		private readonly IBseCalibrationFileHandler bseCalibrationFileHandler;
		private readonly IAnalyticsService analyticsService;
		private readonly INanominAppService nanominAppService;
		private readonly IBseCalibrationFactory bseCalibrationFactory;

		/// <summary>
		/// Resolved from the service registry on each access, not injected.
		/// </summary>
		private IMreDatabaseService mreDatabaseService => AnalyticsServices.Get<IMreDatabaseService>();
		/// <summary>
		/// Resolves the registered calibration service on each access, so GetBseCalibrationCurve
		/// reaches GetCalibratedBsePercent through the registry rather than through this instance
		/// directly.
		/// </summary>
		private IBseCalibrationService bseCalibrationService => AnalyticsServices.Get<IBseCalibrationService>();

		/// <summary>
		/// Null until the first lookup or save; after that it is never reloaded from disk, and
		/// SaveCalibration adds to it so it stays in step.
		/// </summary>
		private List<BseCalibration> cachedCalibrations;

		/// <summary>
		/// Serializes GetBseHere, so only one reduced-area acquisition and its temporary file are
		/// handled at a time.
		/// </summary>
		private readonly object acquisitionLock = new object();

		public BseCalibrationService(
			IMicroscopeManager microscopeManager,
			IFile fileWrap,
			IBseCalibrationFileHandler bseCalibrationFileHandler,
			IAnalyticsService analyticsService,
			INanominAppService nanominAppService,
			IBseCalibrationFactory bseCalibrationFactory)
		{
			this.microscopeManager = microscopeManager;
			this.fileWrap = fileWrap;
			this.bseCalibrationFileHandler = bseCalibrationFileHandler;
			this.analyticsService = analyticsService;
			this.nanominAppService = nanominAppService;
			this.bseCalibrationFactory = bseCalibrationFactory;
		}

		public BseCalibration GetCalibrationForImageSettings(IAnalyticsConsumerImagingSettings imageSettings)
		{
			LoadCalibrationsFromDiskIfNeeded();
			// Returns the first cached calibration whose settings match, or null when none exists
			// yet.
			return cachedCalibrations.FirstOrDefault(c => c.ImagingSettings.AreEqual(imageSettings));
		}

		public BseCalibration CreateCalibrationForImageSettings(IAnalyticsConsumerImagingSettings imageSettings)
		{
			// The new calibration is not cached or saved here; SaveCalibration must be called to
			// persist it.
			BseCalibration newCalib = bseCalibrationFactory.Create();
			newCalib.ImagingSettings = imageSettings;
			return newCalib;
		}

		public IBseCalibrationCurve GetBseCalibrationCurve(BseCalibration calibration)
		{
			// A null curve means "no calibration"; callers either return early or leave the image
			// unchanged.
			if (calibration.Standards == null || calibration.Standards.Count() == 0)
			{
				return null;
			}

			// A ChosenIndex of -1 marks a standard the user has not chosen, so it does not
			// contribute to the curve.
			IEnumerable<BseCalibrationStandard> chosenStandards = calibration.Standards.Where(s => s.ChosenIndex != -1);
			if (!chosenStandards.Any())
			{
				return null;
			}

			List<BseCalibrationMapping> mappings = new List<BseCalibrationMapping>();
			foreach (BseCalibrationStandard standard in chosenStandards)
			{
				// A formula that is missing from the reference table yields 0 here, and it still
				// becomes a mapping.
				double calibratedbse = bseCalibrationService.GetCalibratedBsePercent(standard.ChemicalFormula);
				// For example, a measured grey level of 128 gives 128 / 255 * 100 ≈ 50.2 percent.
				double bsePercent = (standard.MeasuredBse / (double)Byte.MaxValue) * 100.0; // convert 0-255 to percent.

				// Each mapping pairs the reference (expected) percent with the measured percent;
				// the curve is fitted through these pairs.
				BseCalibrationMapping mapping = new BseCalibrationMapping(calibratedbse, bsePercent);
				mappings.Add(mapping);
			}

			return BseCalibrationCurveFactory.ComputeCalibrationCurveFromBseCalibrationMappings(mappings);
		}

		public byte GetBseHere()
		{
			lock (acquisitionLock)
			{
				if (microscopeManager == null)
				{
					throw new InvalidOperationException("Microscope manager is null. Image acquisition cannot happen.");
				}

				Log.Info("Grabbing reduced area image for bse calibration");
				string bmpFilePath = "";

				try
				{
					// Acquisition writes a bitmap file; its path is kept outside the try so the
					// finally block can remove it.
					bmpFilePath = AcquireReducedAreaImage();
					using (Bitmap bm = new Bitmap(bmpFilePath))
					{
						// The Bitmap is disposed before the finally runs, which releases the file
						// so it can be deleted.
						return CalculateBseValueFromImage(bm);
					}
				}
				finally
				{
					// Runs on success and on failure, so no temporary scan file is left behind.
					if (fileWrap.Exists(bmpFilePath))
					{
						fileWrap.Delete(bmpFilePath);

					}
				}
			}
		}

		/// <remarks>Made public for testing purposes only; do not call from outside this class otherwise.</remarks>
		public void ApplyCurrentCalibration(Bitmap bm, string imageSaveLocation = null)
		{
			// The calibration is looked up from the microscope's live settings, not from settings
			// stored with the image.
			IAnalyticsConsumerImagingSettings currentImagingSettings = GetCurrentMicroscopeImagingSettings();
			BseCalibration currentCalibration = GetCalibrationForImageSettings(currentImagingSettings);

			if (currentCalibration == null)
			{
				throw new InvalidOperationException("Missing calibration for current micscope imaging settings. Please create calibration first from the BSE Calibration workflow.");
			}

			// A calibration with no chosen standards returns silently here, leaving the bitmap
			// unmodified and unsaved.
			IBseCalibrationCurve curve = GetBseCalibrationCurve(currentCalibration);
			if (curve == null)
			{
				return;
			}

			// Both format checks are applied to the passed bitmap in place; other pixel formats
			// are left unadjusted but still saved.
			if (bm.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				Adjust8BitSemImage(bm, curve);
			}

			if (bm.PixelFormat == PixelFormat.Format16bppGrayScale)
			{
				Adjust16BitSemImage(bm, curve);
			}

			if (!string.IsNullOrEmpty(imageSaveLocation))
			{
				SaveBmp(bm, imageSaveLocation);
			}
		}

		public List<BseStandard> GetBseCalibrationReferences()
		{
			Log.Info("GetAvailabeRecipes");
			List<BseStandard> availableStandards = new List<BseStandard>();
			using (IXRayDbContext context = mreDatabaseService.GetMreDatabaseContext())
			{
				// Each reference row becomes a BseStandard with only its name and formula; the
				// calibrated percent is fetched separately.
				List<BseCalibrationReference> references = context.BseCalibrationList.ToList();
				foreach (BseCalibrationReference reference in references)
				{
					availableStandards.Add(new BseStandard { Name = reference.Name, ChemicalFormula = reference.ChemicalFormula });
				}
			}

			Log.Info($"AvailabeRecipes: {string.Join(",", availableStandards.Select(i => i.ToString()))}");
			return availableStandards;
		}

		public double GetCalibratedBsePercent(string standardChemicalFormula)
		{
			Log.Info($"GetCalibratedBsePercent");
			double calibratedBsePercent;
			using (IXRayDbContext context = mreDatabaseService.GetMreDatabaseContext())
			{
				List<BseCalibrationReference> bseCalibrationReferences = context.BseCalibrationList.ToList();
				// Returns 0 without throwing when the formula is absent. Single below throws if
				// the formula appears more than once.
				if (bseCalibrationReferences.All(r => r.ChemicalFormula != standardChemicalFormula))
				{
					Log.Error("No such element");
					return 0;
				}
				calibratedBsePercent = bseCalibrationReferences.Single(r => r.ChemicalFormula == standardChemicalFormula).CalibratedBsePercent;
			}
			Log.Info($"calibratedBsePercent: {calibratedBsePercent}");
			return calibratedBsePercent;
		}

		public Bitmap CalibrateImage(BseCalibration calibration, Bitmap sourceImage)
		{
			if (calibration == null)
			{
				throw new InvalidOperationException("Cannot apply calibration when calibration given is null");
			}

			if (sourceImage == null)
			{
				throw new InvalidOperationException("Cannot apply calibration to an image when the image supplied is null");
			}

			// The source bitmap is never modified; every return path hands back this copy.
			var targetImage = (Bitmap)sourceImage.Clone();
			IBseCalibrationCurve curve = GetBseCalibrationCurve(calibration);
			// A calibration without chosen standards leaves the copy unchanged.
			if (curve == null)
			{
				return targetImage;
			}

			if (targetImage.PixelFormat == PixelFormat.Format8bppIndexed)
			{
				Adjust8BitSemImage(targetImage, curve);
			}
			else if (targetImage.PixelFormat == PixelFormat.Format16bppGrayScale)
			{
				Adjust16BitSemImage(targetImage, curve);
			}
			else
			{
				// Unlike ApplyCurrentCalibration, unsupported formats throw instead of being
				// skipped.
				throw new NotImplementedException($"Missing implementation to adjust an image that has pixel format {targetImage.PixelFormat}");
			}

			return targetImage;
		}

		public IAnalyticsConsumerImagingSettings GetCurrentMicroscopeImagingSettings()
		{
			Log.Info($"Getting current imaging settings from plugin: {microscopeManager.PluginGuid}");
			// Settings come from the analytics consumer registered under the microscope plugin's
			// GUID.
			IAnalyticsConsumer consumer = analyticsService.GetAnalyticsConsumer(microscopeManager.PluginGuid);
			return consumer.GetCurrentImagingSettings();
		}

		public void SaveCalibration(BseCalibration calibration)
		{
			if (calibration == null)
			{
				throw new ArgumentNullException(nameof(calibration));
			}

			LoadCalibrationsFromDiskIfNeeded();

			// Contains relies on BseCalibration equality; a calibration already cached has its
			// older file deleted first, so the disk holds one copy.
			if (cachedCalibrations.Contains(calibration))
			{
				Log.Info("Deleting saved older version of calibration");
				bseCalibrationFileHandler.DeleteCalibrationFromDisk(calibration);
			}

			Log.Info("Saving bse calibration");
			bseCalibrationFileHandler.SaveCalibration(calibration);

			// Adding only when absent keeps a re-saved calibration from appearing twice in the
			// cache.
			if (!cachedCalibrations.Contains(calibration))
			{
				cachedCalibrations.Add(calibration);
			}

			// Raised after every save, including re-saves of an existing calibration.
			OnCalibrationCreated();
		}

		public event EventHandler CalibrationCreated;

		private void OnCalibrationCreated()
		{
			CalibrationCreated?.Invoke(this, EventArgs.Empty);
		}

		private string AcquireReducedAreaImage()
		{
			// Scans a 768x512 area centred on the current view (origin ratio 0.5, 0.5), with 12x12
			// tiles and a 1 ms dwell.
			Size tileSize = new Size(12, 12);
			TimeSpan dwell = TimeSpan.FromMilliseconds(1.0);
			Size areaToScan = new Size(768, 512);
			Point originRatio = new Point(0.5, 0.5);

			return microscopeManager.GrabReducedAreaImage(this, originRatio, areaToScan, tileSize, dwell);
		}

		private byte CalculateBseValueFromImage(Bitmap image)
		{
			// BSE value is defined as grayscale value of a particular point on the original image/sample
			// Taking average of image grayscale pixel values, as this should take into account image noise.
			// BSE value calculated as the ceiling value is the average, which may be between whole BSE grayscale values (0-255).
			double totalPixelValue = 0;
			// For the 768x512 scan this is 393,216 pixels. The blue channel stands in for the grey
			// level because the image is monochrome.
			int imageDimension = image.Width * image.Height;
			for (int col = 0; col < image.Width; col++)
			{
				for (int row = 0; row < image.Height; row++)
				{
					totalPixelValue = totalPixelValue + image.GetPixel(col, row).B;
				}
			}
			var averagePixelValue = totalPixelValue / imageDimension;
			// Ceiling rounds any fractional average upward, e.g. 127.2 becomes 128. An exact
			// average such as 127.0 stays 127.
			return ((byte)Math.Ceiling(averagePixelValue));
		}

		private void Adjust8BitSemImage(Bitmap bm, IBseCalibrationCurve bseCalibrationCurve)
		{
			// Pixels are then read and written directly through this locked buffer, one byte per
			// pixel.
			BitmapData bml = bm.LockBits(new Rectangle(0, 0, bm.Width, bm.Height), ImageLockMode.ReadWrite, bm.PixelFormat);
			ColorPalette pal = bm.Palette;
			// Resets the palette to a linear grey ramp so palette index i shows as grey i. After
			// this, the stored byte is the intensity, and SaveBmp's Gray8 mapping matches it.
			for (int i = 0; i < 256; i++) pal.Entries[i] = Color.FromArgb(255, i, i, i);
			bm.Palette = pal;

			for (int y = 0; y < bm.Height; y++)
			{
				for (int x = 0; x < bm.Width; x++)
				{
					// First calibrate the sem pixel values to our bse calibration.
					byte calibratedSemValue = bseCalibrationCurve.GetCalibratedBse8Bit(GetPixel(bml, x, y));

					// Then set this pixel to the calibrated value.
					SetPixel(bml, x, y, calibratedSemValue);
				}
			}

			bm.UnlockBits(bml);
		}

		/// <summary>
		/// Only valid for one-byte-per-pixel data: the offset is row times stride plus column, with
		/// no per-pixel width factor.
		/// </summary>
		private unsafe byte GetPixel(BitmapData bmd, int x, int y)
		{
			// Get pointer to pixels
			byte* ptr = (byte*)bmd.Scan0;

			// Calculate pixel offset
			int offset = y * bmd.Stride + x;

			// Get pixel value & return
			return ptr[offset];
		}

		/// <summary>
		/// Same addressing as GetPixel; it writes into the locked buffer, which the bitmap sees
		/// after UnlockBits.
		/// </summary>
		private unsafe void SetPixel(BitmapData bmd, int x, int y, byte c)
		{
			// Get pointer to pixels
			byte* ptr = (byte*)bmd.Scan0;

			// Calculate pixel offset
			int offset = y * bmd.Stride + x;

			// Set pixel value & return
			ptr[offset] = c;
		}

		private void SaveBmp(Bitmap bm, string imagePath)
		{
			// convert the generator image to a bitmap source image
			Rectangle bmpBounds = new Rectangle(0, 0, bm.Width, bm.Height);
			// Locked so Scan0 and Stride describe the pixel memory that BitmapSource.Create reads
			// from. The null palette argument relies on the grey formats chosen in
			// ConvertBmPixelFormat.
			BitmapData bmpData = bm.LockBits(bmpBounds, ImageLockMode.ReadWrite, bm.PixelFormat);
			System.Windows.Media.PixelFormat pf = ConvertBmPixelFormat(bm.PixelFormat);
			BitmapSource bitmapSource = BitmapSource.Create(
				bm.Width, bm.Height,
				bm.HorizontalResolution, bm.VerticalResolution,
				pf,
				null,
				bmpData.Scan0,
				bmpData.Stride * bm.Height,
				bmpData.Stride
			);

			// Unlocked once the BitmapSource has been created from the buffer and before the file
			// is written.
			bm.UnlockBits(bmpData);

			// The file is written as a TIFF with Zip compression, whatever extension imagePath
			// has; an existing file is overwritten.
			FileStream fs = new FileStream(imagePath, FileMode.Create);
			TiffBitmapEncoder encoder = new TiffBitmapEncoder();
			encoder.Compression = TiffCompressOption.Zip;
			encoder.Frames.Add(BitmapFrame.Create(bitmapSource));
			encoder.Save(fs);

			fs.Close();
		}

		/// <remarks>Restrictive because of expectation that calibrated images will only be monochromatic</remarks>
		private System.Windows.Media.PixelFormat ConvertBmPixelFormat(PixelFormat pixelFormat)
		{
			// Formats not listed in the switch fall through to PixelFormats.Default.
			System.Windows.Media.PixelFormat converted = PixelFormats.Default;
			switch (pixelFormat)
			{
				case PixelFormat.Format8bppIndexed:
					converted = PixelFormats.Gray8;
					break;
				case PixelFormat.Format16bppGrayScale:
					converted = PixelFormats.Gray16;
					break;
				case PixelFormat.Format24bppRgb:
					converted = PixelFormats.Bgr24;
					break;
				case PixelFormat.Format32bppArgb:
					converted = PixelFormats.Bgr32;
					break;
			}

			return converted;
		}

		private unsafe void Adjust16BitSemImage(Bitmap bitmap, IBseCalibrationCurve bseCalibrationCurve)
		{
			// Locked as 16-bit grayscale, so each pixel occupies two bytes and rows are Stride
			// bytes apart.
			BitmapData bitmapData = bitmap.LockBits(new Rectangle(0, 0, bitmap.Width, bitmap.Height), ImageLockMode.ReadWrite, PixelFormat.Format16bppGrayScale);

			// The width of the Bitmap in memory may be greater than the width of pixels in the image, 
			// because of an alignment issue in memory.  
			// That's the reason for "dataTypeWidthOfStride" vs "widthInBytes".
			int stride = bitmapData.Stride;
			// Row length counted in 16-bit elements, e.g. a stride of 2004 bytes gives 1002
			// elements per row, even when the image is only 1001 pixels wide.
			int dataTypeWidthOfStride = stride / 2;

			IntPtr Scan0 = bitmapData.Scan0; //Pointer to image data - could be downsample

			// The whole padded buffer is copied, including alignment padding at the end of each
			// row.
			int size = Math.Abs(dataTypeWidthOfStride) * bitmap.Height;
			// if this part of this function fails with an unhandled exception with the code 0x8000FFFF, 
			// then the Deep Exploration application has been retained in memory between tests (it has failed tests before)
			// causing the "smm:/ Mappsvasari" memory location to be locked. As of writing, there is no programmatic way to free this memory,
			// if the mem clean up process fails. Only way seems to be to restart SEM.
			short[] data = new short[size];
			// Pixels are edited in this managed copy and written back to the bitmap afterwards.
			Marshal.Copy(Scan0, data, 0, size);

			int pixelPosition = 0;
			fixed (short* fixedData = &data[0])
			{
				for (int y = 0; y < bitmap.Height; y++)   // Loop Height of Area
				{
					// Row start in elements; for example, with 1002 elements per row, pixel (5, 2)
					// sits at 2 * 1002 + 5 = 2009.
					pixelPosition = y * dataTypeWidthOfStride;
					for (int x = 0; x < bitmap.Width; x++)   // Loop width of Area
					{
						var offset = (pixelPosition + x);
						// Reinterprets the signed short as unsigned, so values above 32767 are
						// read as the intended 0-65535 grey levels.
						ushort* pixelValue = (ushort*)(fixedData + offset);

						// First calibrate the sem pixel values to our bse calibration.
						var calibratedSemValue = bseCalibrationCurve.GetCalibratedBse16Bit(*pixelValue);

						// Then set this pixel to the calibrated value.
						*pixelValue = Convert.ToUInt16(calibratedSemValue);
					}
				}
			}

			// Writes the adjusted pixels back into the locked bitmap memory; without this copy,
			// the changes would stay in the managed array only.
			Marshal.Copy(data, 0, Scan0, data.Length);

			bitmap.UnlockBits(bitmapData);
		}

		private void LoadCalibrationsFromDiskIfNeeded()
		{
			// Loads from disk once only; a later change to the files on disk is not picked up.
			if (cachedCalibrations == null)
			{
				Log.Info($"Loading pre-existing calibrations from disk.");
				cachedCalibrations = bseCalibrationFileHandler.GetExistingCalibrations();
			}
		}

		private BseCalibration FindExistingCalibrationForTileSet(ITileLayer tileset)
		{
			LoadCalibrationsFromDiskIfNeeded();

			// Compares the tile layer's imaging settings against each cached calibration and
			// returns the first match, or null.
			IAnalyticsConsumer consumer = analyticsService.GetAnalyticsConsumer(microscopeManager.PluginGuid);
			IAnalyticsConsumerImagingSettings currentTilesetSettings = consumer.GetImagingSettingsForTileLayer(tileset);

			foreach (var calibration in cachedCalibrations)
			{
				if (currentTilesetSettings.AreEqual(calibration.ImagingSettings))
				{
					return calibration;
				}
			}

			return null;
		}
	}
}
