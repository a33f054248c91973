/*
 * Holds the images a segmentation wizard shows: the source file, the BSE image and its size, a
 * threshold mask, and particle and grain images. It refreshes them from a snapshot file, redraws
 * the mask for a new lower threshold byte, replaces the particle and grain images from bitmaps,
 * and exposes ImagesUpdated.
 */
using System;
using System.Drawing;
using System.Windows.Media.Imaging;

namespace Maps.Analytics.Plugin.Controls.Workflow.SegmentationWizard.Common
{
    public interface ISegmentationWizardImageHandler
    {
        string SourceImageFile { get; }

        Size BseImageSize { get; }

        WriteableBitmap ThresholdMaskImage { get; }

        BitmapImage BseImage { get; }

        BitmapImage ParticlesImage { get; }

        BitmapImage GrainsImage { get; }

        event Action ImagesUpdated;

        void UpdateFromSnapShotFile(string snapshotImageFile);

        void AdjustThresholdImage(byte newLowerThresholdPixelValue);

        void UpdateParticlesImage(Bitmap newParticleBitmap);

        void UpdateGrainsImage(Bitmap newGrainsBitmap);
    }
}
