/*
 * Unit tests for StitchingCalculator, built on NUnit and Rhino Mocks stubs. Each test sets the
 * tile layer stub's row and column counts. It stubs a stitching result whose GetStitchedTileInfo
 * returns per-tile positions and image sizes for given index pairs, and wires the stitching
 * service stub to hand that result back for the layer. The calculator is then asked either for the
 * top-left crop loss offset, which is worked out from those positions, or for the tile regions
 * shifted by a given offset. Setup runs before every test, so no stub or count carries over from
 * one test to the next.
 */
#region

using System;
using System.Drawing;
using System.Linq;
using FluentAssertions;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;
using NUnit.Framework;
using Rhino.Mocks;

#endregion

namespace Maps.Analytics.Plugin.Services.NanominAppService {
    [TestFixture]
    public class StitchingCalculatorTests {
        /// <summary>
        /// The calculator is the only real object here. It receives the service stub through its
        /// constructor, so whatever GetStitchingResult is stubbed to return is the data it works
        /// on.
        /// </summary>
        private IStitchingCalculator stitchingCalculatorUnderTest;
        private IStitchingService stitchingServiceStub;
        /// <summary>
        /// Rhino stubs keep values assigned to their properties, so Rows and Columns can be set
        /// directly without a Stub call. Tests raise them above 1 to cover more tiles.
        /// </summary>
        private ITileLayer tileLayerStub;

        /// <summary>
        /// Rows and Columns are reset to 1 each run, so a test covers a single tile at index pair
        /// (0, 0) unless it changes them.
        /// </summary>
        [SetUp]
        public void Setup() {
            stitchingServiceStub = MockRepository.GenerateStub<IStitchingService>();

            tileLayerStub = MockRepository.GenerateStub<ITileLayer>();
            tileLayerStub.Rows = 1;
            tileLayerStub.Columns = 1;

            stitchingCalculatorUnderTest = new StitchingCalculator(stitchingServiceStub);
        }

        /// <summary>
        /// Takes column before row, and fixes the stub's Row, Column, StitchedPosition (offsetX,
        /// offsetY) and ImageSize. It does not register the stub with any stitching result. Each
        /// test does that itself with its own GetStitchedTileInfo index pair.
        /// </summary>
        private IStitchedTileInfo CreateStitchTileInfoStub(int col, int row, float offsetX, float offsetY, Size imageSize) {
            var retVal = MockRepository.GenerateStub<IStitchedTileInfo>();
            retVal.Stub(s => s.Row).Return(row);
            retVal.Stub(s => s.Column).Return(col);
            retVal.Stub(s => s.StitchedPosition).Return(new PointF (offsetX, offsetY));
            retVal.Stub(s => s.ImageSize).Return(imageSize);

            return retVal;
        }

        [Test]
        public void FindTopLeftCropLossOffset_NoStitchInfo_0Offsets() {
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();
            // IgnoreArguments makes every lookup return null whatever indices are passed, so no
            // tile has any stitch info.
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).IgnoreArguments().Return(null);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.FindTopLeftCropLossOffset(tileLayerStub);
            // With no tile info at all, both coordinates are expected to come back as -10000, not
            // zero.
            Assert.AreEqual(-10000, result.X, "Expected no X offset for a tile set with no stitching results");
            Assert.AreEqual(-10000, result.Y, "Expected no Y offset for a tile set with no stitching results");
        }

        /// <summary>
        /// The cases include negative and mixed-sign positions. A single tile's position is
        /// expected back unchanged, so (-1, -1) yields -1, -1 and (5, -5) yields 5, -5, with no
        /// clamping to zero.
        /// </summary>
        [Test]
        [TestCase(0, 0)]
        [TestCase(-1, -1)]
        [TestCase(5, -5)]
        [TestCase(24, 0)]
        [TestCase(0, 23)]
        [TestCase(50, 50)]
        public void FindTopLeftCropLossOffset_SingleTile_MatchesOffset(int tileXOffset, int tileYOffset) {
            // An empty size is enough because the offset tests never look at sizes.
            var stitchInfoStub = CreateStitchTileInfoStub (0, 0, tileXOffset, tileYOffset, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.FindTopLeftCropLossOffset(tileLayerStub);
            Assert.AreEqual(tileXOffset, result.X, $"Expected X offset of {tileXOffset} but got {result.X}");
            Assert.AreEqual(tileYOffset, result.Y, $"Expected Y offset of {tileYOffset} but got {result.Y}");
        }

        [Test]
        public void FindTopLeftCropLossOffset_VeritcleTiles_MatchesLargestPositveOffset() {
            // Three tiles are keyed (0,0), (1,0) and (2,0), with X positions 0, 10 and 3. X is
            // expected to be 10, the largest of the three, and Y to be 0 because every Y is 0.
            tileLayerStub.Rows = 3;

            var stitchInfoStub1 = CreateStitchTileInfoStub(0, 0, 0, 0, Size.Empty);
            var stitchInfoStub2 = CreateStitchTileInfoStub(1, 0, 10, 0, Size.Empty);
            var stitchInfoStub3 = CreateStitchTileInfoStub(2, 0, 3, 0, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub1);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(1, 0)).Return(stitchInfoStub2);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(2, 0)).Return(stitchInfoStub3);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.FindTopLeftCropLossOffset(tileLayerStub);
            Assert.AreEqual(10, result.X, $"Expected X offset of 10 but got {result.X}");
            Assert.AreEqual(0, result.Y, $"Expected Y offset of 0 but got {result.Y}");
        }

        [Test]
        public void FindTopLeftCropLossOffset_HorizontalTiles_MatchesLargestPositveOffset() {
            // Three tiles are keyed (0,0), (0,1) and (0,2), with Y positions 0, 9 and 7. Y is
            // expected to be 9 and X to be 0.
            tileLayerStub.Columns = 3;

            var stitchInfoStub1 = CreateStitchTileInfoStub(0, 0, 0, 0, Size.Empty);
            var stitchInfoStub2 = CreateStitchTileInfoStub(0, 1, 0, 9, Size.Empty);
            var stitchInfoStub3 = CreateStitchTileInfoStub(0, 2, 0, 7, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub1);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 1)).Return(stitchInfoStub2);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 2)).Return(stitchInfoStub3);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.FindTopLeftCropLossOffset(tileLayerStub);
            Assert.AreEqual(0, result.X, $"Expected X offset of 0 but got {result.X}");
            Assert.AreEqual(9, result.Y, $"Expected Y offset of 9 but got {result.Y}");
        }

        /// <summary>
        /// Each of the nine tiles gets a distinct position from 1 to 9, so the expected values show
        /// which tiles count. X = 7 is the largest X among keys (0,0), (1,0) and (2,0), which hold
        /// 1, 4 and 7. Y = 3 is the largest Y among keys (0,0), (0,1) and (0,2), which hold 1, 2
        /// and 3. The other tiles, including the 9 at (2,2), are not expected to affect the result.
        /// </summary>
        [Test]
        public void FindTopLeftCropLossOffset_3x3Tiles_MatchesLargestPositveOffset() {
            tileLayerStub.Columns = 3;
            tileLayerStub.Rows = 3;

            var stitchInfoStub1 = CreateStitchTileInfoStub(0, 0, 1, 1, Size.Empty);
            var stitchInfoStub2 = CreateStitchTileInfoStub(0, 1, 2, 2, Size.Empty);
            var stitchInfoStub3 = CreateStitchTileInfoStub(0, 2, 3, 3, Size.Empty);
            var stitchInfoStub4 = CreateStitchTileInfoStub(1, 0, 4, 4, Size.Empty);
            var stitchInfoStub5 = CreateStitchTileInfoStub(1, 1, 5, 5, Size.Empty);
            var stitchInfoStub6 = CreateStitchTileInfoStub(1, 2, 6, 6, Size.Empty);
            var stitchInfoStub7 = CreateStitchTileInfoStub(2, 0, 7, 7, Size.Empty);
            var stitchInfoStub8 = CreateStitchTileInfoStub(2, 1, 8, 8, Size.Empty);
            var stitchInfoStub9 = CreateStitchTileInfoStub(2, 2, 9, 9, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub1);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 1)).Return(stitchInfoStub2);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 2)).Return(stitchInfoStub3);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(1, 0)).Return(stitchInfoStub4);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(1, 1)).Return(stitchInfoStub5);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(1, 2)).Return(stitchInfoStub6);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(2, 0)).Return(stitchInfoStub7);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(2, 1)).Return(stitchInfoStub8);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(2, 2)).Return(stitchInfoStub9);

            // The service stub is keyed on this exact layer stub, so the calculator must pass the
            // same layer through to get this result.
            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.FindTopLeftCropLossOffset(tileLayerStub);
            Assert.AreEqual(7, result.X, $"Expected X offset of 7 but got {result.X}");
            Assert.AreEqual(3, result.Y, $"Expected Y offset of 3 but got {result.Y}");
        }

        [Test]
        public void GetStitchingPositionsWithOffset_NoOffset_SameAsInput() {
            // With a zero offset, the single region's X and Y must equal the stitched position, 13
            // and 11.
            var xPos = 13f;
            var yPos = 11f;

            var stitchInfoStub = CreateStitchTileInfoStub(0, 0, xPos, yPos, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.GetStitchingPositionsWithOffset(tileLayerStub, new PointF (0, 0));

            Assert.AreEqual(1, result.Count, $"Expected to have 1 stitch tile result but ended up with {result.Count}");
            Assert.AreEqual(xPos, result[0].Region.X, $"Expected x location of tile to be {xPos}, but was {result[0].Region.X}");
            Assert.AreEqual(yPos, result[0].Region.Y, $"Expected y location of tile to be {yPos}, but was {result[0].Region.Y}");
        }

        [Test]
        public void GetStitchingPositionsWithOffset_WithOffset_ResultsAdjusted() {
            var xPosOrig = 13f;
            var yPosOrig = 11f;

            // The offset is subtracted from each stitched position, so 13 - 4 = 9 and 11 - 13 =
            // -2. A region coordinate can therefore go negative.
            var offset = new PointF (4, 13);
            var xPosAdjusted = xPosOrig - offset.X;
            var yPosAdjusted = yPosOrig - offset.Y;

            var stitchInfoStub = CreateStitchTileInfoStub(0, 0, xPosOrig, yPosOrig, Size.Empty);
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.GetStitchingPositionsWithOffset(tileLayerStub, offset);

            // Exactly one region is expected, matching the single tile set by Setup.
            Assert.AreEqual(1, result.Count, $"Expected to have 1 stitch tile result but ended up with {result.Count}");
            Assert.AreEqual(xPosAdjusted, result[0].Region.X, $"Expected x location of tile to be {xPosAdjusted}, but was {result[0].Region.X}");
            Assert.AreEqual(yPosAdjusted, result[0].Region.Y, $"Expected y location of tile to be {yPosAdjusted}, but was {result[0].Region.Y}");
        }

        [Test]
        public void GetStitchingPositionsWithOffset_ImageSizesSaved() {
            // Three tiles are keyed (0,0), (1,0) and (2,0), each with a distinct image size and
            // all placed at position zero, so only sizes are under test.
            tileLayerStub.Rows = 3;

            var stitchInfoStub1 = CreateStitchTileInfoStub(0, 0, 0, 0, new Size(2, 3));
            var stitchInfoStub2 = CreateStitchTileInfoStub(1, 0, 0, 0, new Size(32, 41));
            var stitchInfoStub3 = CreateStitchTileInfoStub(2, 0, 0, 0, new Size(1, 13));
            var stitchResultStub = MockRepository.GenerateStub<IStitchingResult>();

            stitchResultStub.Stub(s => s.GetStitchedTileInfo(0, 0)).Return(stitchInfoStub1);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(1, 0)).Return(stitchInfoStub2);
            stitchResultStub.Stub(s => s.GetStitchedTileInfo(2, 0)).Return(stitchInfoStub3);

            stitchingServiceStub.Stub(s => s.GetStitchingResult(tileLayerStub)).Return(stitchResultStub);

            var result = stitchingCalculatorUnderTest.GetStitchingPositionsWithOffset(tileLayerStub, new PointF (0, 0));

            // The result list is indexed in the same order as the keys (0,0), (1,0) and (2,0).
            // Each region's Size must equal that tile's ImageSize.
            Assert.AreEqual(3, result.Count, $"Expected to have 3 stitch tile result but ended up with {result.Count}");
            Assert.AreEqual(stitchInfoStub1.ImageSize, result[0].Region.Size, "Size incorrectly saved for stitch info 1");
            Assert.AreEqual(stitchInfoStub2.ImageSize, result[1].Region.Size, "Size incorrectly saved for stitch info 2");
            Assert.AreEqual(stitchInfoStub3.ImageSize, result[2].Region.Size, "Size incorrectly saved for stitch info 3");
        }
    }
}
