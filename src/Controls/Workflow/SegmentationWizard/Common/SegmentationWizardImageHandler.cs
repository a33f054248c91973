/*
 * Owns the images shown by the segmentation wizard and keeps them tied to one temporary 8-bit copy
 * of a snapshot file. UpdateFromSnapShotFile first clears the previous state and writes a new
 * 8-bit copy beside the source. It then loads that copy as the BSE image, together with a writable
 * copy and a transparent BGRA mask of the same size, and only after that enables threshold
 * editing. The split steps later replace the particle and grain overlays. Image objects are
 * created or changed through the dispatcher service, and each change raises ImagesUpdated so that
 * listeners re-read the properties.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using Maps.Plugins.Interfaces.Services;
using OpenCvSharp;
using Size = System.Drawing.Size;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    public class SegmentationWizardImageHandler : ISegmentationWizardImageHandler
    {
        private readonly IDispatcherService dispatcherService;
        /// <summary>
        /// This is set only after a full load. It makes AdjustThresholdImage do nothing until the
        /// BSE and mask images exist.
        /// </summary>
        private bool imagesSet;
        private WriteableBitmap writableBseImage;

        public string SourceImageFile { get; private set; }
        public Size BseImageSize { get; private set; }

        public WriteableBitmap ThresholdMaskImage { get; private set; }

        public BitmapImage BseImage { get; private set; }
        public BitmapImage ParticlesImage { get; private set; }

        public BitmapImage GrainsImage { get; private set; }

        public event Action ImagesUpdated;

        public SegmentationWizardImageHandler(IDispatcherService dispatcherService)
        {
            this.dispatcherService = dispatcherService;
        }

        public void Reset()
        {
            ClearImages();
            NotifyImagesChanged();
        }

        public void UpdateFromSnapShotFile(string snapshotImageFile)
        {
            ClearImages();
            // ClearImages has already deleted the previous 8-bit copy, and a new copy with a fresh
            // GUID name is written here.
            SourceImageFile = DownscaleImageFileTo8Bit(snapshotImageFile);

            CreateImagesFromImageFile();

            imagesSet = true;
            NotifyImagesChanged();
        }

        public void AdjustThresholdImage(byte newLowerThresholdPixelValue)
        {
            if(imagesSet == false)
                return;

            dispatcherService.Invoke(new Action(() =>
            {
                if (ThresholdMaskImage != null)
                {
                    int width = ThresholdMaskImage.PixelWidth;
                    int height = ThresholdMaskImage.PixelHeight;
                    int controlImageBufferLen = ThresholdMaskImage.BackBufferStride;
                    int originalImageBufferLen = writableBseImage.BackBufferStride;
                    // For the Bgra32 mask this is (32 + 7) / 8 = 4 bytes per pixel. The BSE copy
                    // is advanced one byte per pixel because it holds a single 8-bit channel.
                    int bytesPerPixel = (ThresholdMaskImage.Format.BitsPerPixel + 7) / 8;

                    // Both back buffers stay locked for the whole pass. AddDirtyRect has to be
                    // called while the mask is still locked, or WPF will not redraw it.
                    ThresholdMaskImage.Lock();
                    writableBseImage.Lock();
                    unsafe
                    {
                        byte* pMask = (byte*)ThresholdMaskImage.BackBuffer.ToPointer();
                        byte* pOriginal = (byte*)writableBseImage.BackBuffer.ToPointer();

                        for (int y = 0; y < height; y++)
                        {
                            // Each row is found through its bitmap's own stride, because rows may
                            // be padded beyond width times bytes per pixel.
                            byte* r = pMask + controlImageBufferLen * y;
                            byte* g = pOriginal + originalImageBufferLen * y;

                            for (int col = 0;
                                col < width;
                                col++, r += bytesPerPixel, g++)
                            {
                                byte val = *g;
                                // A value strictly below the threshold paints an opaque dark red
                                // pixel. Any other value only zeroes alpha, so stale colour bytes
                                // remain but the pixel is invisible. Example: with threshold 100,
                                // a value of 99 is marked and 100 is not; a threshold of 0 marks
                                // nothing.
                                if (val < newLowerThresholdPixelValue)
                                {
                                    r[0] = 0; // B
                                    r[1] = 0; // G
                                    r[2] = 127; // R
                                    r[3] = 255; // A;
                                }
                                else
                                {
                                    r[3] = 0; // A;
                                }
                            }
                        }
                    }

                    ThresholdMaskImage.AddDirtyRect(
                        new System.Windows.Int32Rect(0, 0, ThresholdMaskImage.PixelWidth, ThresholdMaskImage.PixelHeight));

                    writableBseImage.Unlock();
                    ThresholdMaskImage.Unlock();
                }
            }));
        }

        public void UpdateParticlesImage(Bitmap newParticleBitmap)
        {
            // The conversion runs through the dispatcher, but the notification is raised after
            // Invoke returns, on the calling thread.
            dispatcherService.Invoke(new Action(() => ParticlesImage = Maps.Analytics.Plugin.Common.BitmapToImageSourceConverter.ConvertBitmapToImageSource(newParticleBitmap)));
            NotifyImagesChanged();
        }

        public void UpdateGrainsImage(Bitmap newGrainsBitmap)
        {
            dispatcherService.Invoke(new Action(() => GrainsImage = Maps.Analytics.Plugin.Common.BitmapToImageSourceConverter.ConvertBitmapToImageSource(newGrainsBitmap)));
            NotifyImagesChanged();
        }

        private void CreateImagesFromImageFile()
        {
            dispatcherService.Invoke(new Action(() =>
            {
                BseImage = new BitmapImage();
                BseImage.BeginInit();
                BseImage.CacheOption = BitmapCacheOption.OnLoad; // load it into memory to avoid file locking
                BseImage.UriSource = new Uri(SourceImageFile, UriKind.Absolute);
                BseImage.EndInit();

                BseImageSize = new Size(BseImage.PixelWidth, BseImage.PixelHeight);
                // This pixel-accessible copy of the loaded 8-bit image is what
                // AdjustThresholdImage reads.
                writableBseImage = new WriteableBitmap(BseImage);

                var format = PixelFormats.Bgra32;
                var width = BseImage.PixelWidth;
                var height = BseImage.PixelHeight;
                // For Bgra32 the stride is width * 4. A 1000 x 800 image gives 4000-byte rows and
                // a zeroed 3,200,000-byte buffer, so every mask pixel starts fully transparent.
                var rawStride = (width * format.BitsPerPixel + 7) / 8;
                var rawImage = new byte[rawStride * height];

                var transparentBackground = BitmapSource.Create(width, height, 96, 96, format, null, rawImage, rawStride);
                ThresholdMaskImage = new WriteableBitmap(transparentBackground);
            }));
        }

        private void ClearImages()
        {
            // SourceImageFile only ever holds the generated 8-bit copy, so this deletes that
            // temporary file and not the snapshot. File.Exists is false for null, and delete
            // failures are ignored so that clearing still finishes.
            if (File.Exists(SourceImageFile))
            {
                try
                {
                    File.Delete(SourceImageFile);
                }
                catch (Exception)
                {
                }
            }

            SourceImageFile = null;
            writableBseImage = null;
            ThresholdMaskImage = null;
            BseImage = null;
            ParticlesImage = null;
            GrainsImage = null;
            imagesSet = false;
            // Reset and UpdateFromSnapShotFile both notify again afterwards, so listeners see
            // ImagesUpdated twice per call, first with the cleared state.
            NotifyImagesChanged();
        }

        private string DownscaleImageFileTo8Bit(string imageFile)
        {
            // The copy is named <name>_8bit-<guid>.tif next to the source, so repeated loads of
            // the same snapshot never collide.
            var toDownscaleTo = Path.Combine(Path.GetDirectoryName(imageFile),
                                             Path.GetFileNameWithoutExtension(imageFile) + "_8bit-" + Guid.NewGuid() + ".tif");
            using(var source = Cv2.ImRead(imageFile, ImreadModes.AnyDepth))
            {
                // AnyDepth keeps 16-bit samples, and with no colour flag the image loads as one
                // channel. Scaling by 1/256 with saturation maps 16-bit to 8-bit: for example,
                // 25600 becomes 100 and 65535 becomes 255.
                source.ConvertTo(source, MatType.CV_8UC1, 1 / 256.0);
                source.SaveImage(toDownscaleTo);
            }

            return toDownscaleTo;
        }
        private void NotifyImagesChanged() => ImagesUpdated?.Invoke();
    }
}
