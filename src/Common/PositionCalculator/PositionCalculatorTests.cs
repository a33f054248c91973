/*
 * NUnit tests for the two no-rotation queries of PositionsCalculator: fiducial positions for an
 * image layer, and the four corner stage positions of a stitched layer. The calculator reaches its
 * services through the static AnalyticsServices and MapsServices locators, so the constructor
 * points both locators at this fixture's fields and SetUp fills those fields with fresh Rhino
 * Mocks stubs before every test. Each test stubs only the layer properties and service answers
 * that its case needs. Each test then checks that the calculator returns positions whose rotation
 * R is exactly 0 and whose X and Y, rounded to six decimals, match hand-computed coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using FluentAssertions;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes;
using Maps.Analytics.Plugin.Services.SampleFiducialService;
using Maps.Common.Services;
using Maps.Common.Services.ServiceContainer;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services.ServiceLocator;
using NUnit.Framework;
using Rhino.Mocks;

namespace Maps.Analytics.Plugin.Common.PositionCalculator
{
    [TestFixture]
    public class PositionCalculatorTests
    {
        /// <summary>
        /// Locator stub handed out by AnalyticsServices. It is replaced in every SetUp, and the
        /// provider lambda reads this field at call time, so the calculator always sees the current
        /// test's stub.
        /// </summary>
        private IPluginsServiceLocator analyticsServicesStub;
        /// <summary>
        /// Stub handed out by MapsServices. No test configures anything on it, so any member the
        /// calculator calls on it returns the Rhino Mocks default for its type.
        /// </summary>
        private IServiceContainer mapsServicesStub;

        /// <summary>
        /// Services returned by the analytics locator stub. Each test stubs the answers it needs on
        /// these before calling the calculator; unstubbed calls return null or default.
        /// </summary>
        private ISampleFiducialService sampleFiducialService;
        private IAnalyticsLayerDataService analyticsLayerDataService;

        /// <summary>
        /// The providers are registered once per fixture instance. Because the lambdas close over
        /// the fields rather than their current values, reassigning the fields in SetUp is enough
        /// to swap the stubs for each test without registering again.
        /// </summary>
        public PositionCalculatorTests()
        {
            AnalyticsServices.SetLocationProvider(() => analyticsServicesStub);
            MapsServices.SetLocationProvider(() => mapsServicesStub);
        }

        [SetUp]
        public void SetUp()
        {
            // New stubs for every test so that behaviour stubbed in one test cannot answer calls
            // in another. This holds because Rhino Mocks keeps stubbed results per stub instance.
            analyticsServicesStub = MockRepository.GenerateStub<IPluginsServiceLocator>();
            mapsServicesStub = MockRepository.GenerateStub<IServiceContainer>();

            sampleFiducialService = MockRepository.GenerateStub<ISampleFiducialService>();
            analyticsLayerDataService = MockRepository.GenerateStub<IAnalyticsLayerDataService>();

            // The locator returns the two service stubs for their interfaces. A GetService call
            // for any other type falls through to the stub default of null.
            analyticsServicesStub.Stub(s => s.GetService<ISampleFiducialService>()).Return(sampleFiducialService);
            analyticsServicesStub.Stub(s => s.GetService<IAnalyticsLayerDataService>()).Return(analyticsLayerDataService);
        }

        [TearDown]
        public void TearDown()
        {
            // Dropping the references means the provider lambdas return null between tests until
            // the next SetUp assigns new stubs.
            analyticsServicesStub = null;
            mapsServicesStub = null;

            sampleFiducialService = null;
        }

        [Test]
        public void GetFiducialPositions_LayerIsNull_ThrowsArgumentException()
        {
            // Only the exception type is asserted here. No layer or service answers are stubbed
            // beyond what SetUp wires, so the argument check has nothing else to lean on.
            var calculatorcalculatorUnderTest = new PositionsCalculator();
            Assert.Throws<ArgumentException>(() => calculatorcalculatorUnderTest.GetFiducialPositionsNoRotation(null),
                "Expected to get an argumentException when trying to call GetFiducialPositionsNoRotation with a null layer " +
                "passed in as argument but it did not throw exception.");
        }

        [Test]
        public void GetFiducialPositions_NoSampleAreaFound_ReturnsEmptyList()
        {
            // Rhino Mocks matches stubbed arguments with Equals, so this point must equal the one
            // the calculator looks up. The layer below is therefore also placed at X 0, Y 0.
            var stagePosition = new PointD(0, 0);
            // X and Y are 0 and every other part is null, so the layer carries no rotation into
            // the lookup.
            var layerStagePosition = new PositionValue(0, 0, null, null, null, null);

            var imageLayer = MockRepository.GenerateStub<IImageLayer>();
            imageLayer.Stub(l => l.StagePosition).Return(layerStagePosition);
            // The explicit null answer stands for a stage point outside every sample area. The
            // test expects an empty sequence in that case, not an exception or null.
            sampleFiducialService.Stub(s => s.GetSampleAreaContainingStageLocationPoint(stagePosition))
                .Return(null);

            var positionCalculator = new PositionsCalculator();

            var fiducialPositions = positionCalculator.GetFiducialPositionsNoRotation(imageLayer);

            // BeEmpty also fails on a null sequence, so this pins both that the call returns a
            // value and that it holds no positions.
            fiducialPositions.Should().BeEmpty();
        }

        [Test]
        public void GetFiducialPositions_HasFiducialPositionsDefined_ReturnsFiducialPositions()
        {
            // Same origin lookup point as in the empty case, so the sample area stub below answers
            // the calculator's lookup.
            var stagePosition = new PointD(0, 0);
            var layerStagePosition = new PositionValue(0, 0, null, null, null, null);

            var annotationLayer1 = MockRepository.GenerateStub<IAnnotationLayer>();
            // Both fiducial layers sit at the origin with R 0. The count of 2 asserted at the end
            // therefore means two fiducials at identical coordinates both come back, rather than
            // being merged into one.
            annotationLayer1.Stub(a => a.StagePosition).Return(new PositionValue(0, 0, null, 0, null, null));

            var annotationLayer2 = MockRepository.GenerateStub<IAnnotationLayer>();
            annotationLayer2.Stub(a => a.StagePosition).Return(new PositionValue(0, 0, null, 0, null, null));

            var fiducialAids = new List<IAnnotationLayer> { annotationLayer1, annotationLayer2 };

            var sampleAreaDefinition = MockRepository.GenerateStub<ISampleAreaDefinition>();
            sampleFiducialService.Stub(s => s.GetSampleAreaContainingStageLocationPoint(stagePosition))
                .Return(sampleAreaDefinition);
            // This answer is tied to this exact sampleAreaDefinition instance. It only fires when
            // the calculator passes on the area it got from the lookup above.
            sampleFiducialService.Stub(s => s.GetFiducialsInSampleArea(sampleAreaDefinition)).Return(fiducialAids);

            var imageLayer = MockRepository.GenerateStub<IImageLayer>();
            imageLayer.Stub(l => l.StagePosition).Return(layerStagePosition);

            // Fiducial data is stubbed per annotation layer, each with its own FiducialId. A layer
            // the calculator asks about without a matching stub would get null instead.
            analyticsLayerDataService.Stub(s => s.GetFiducialDataForAnnotationLayer(annotationLayer1))
                .Return(new MineralogyFiducialLayerData { FiducialId = 1 });
            analyticsLayerDataService.Stub(s => s.GetFiducialDataForAnnotationLayer(annotationLayer2))
                .Return(new MineralogyFiducialLayerData { FiducialId = 2 });

            var positionCalculator = new PositionsCalculator();
            var fiducialPositions = positionCalculator.GetFiducialPositionsNoRotation(imageLayer);

            fiducialPositions.Should().NotBeEmpty();
            // Only the count is checked. The positions themselves are covered by the rotation test
            // further down.
            Assert.IsTrue(fiducialPositions.ToArray().Length == 2,
                $"Expected fiducial positions list returned to have count of 2 but was {fiducialPositions.ToArray().Length}");
        }

        [Test]
        public void GetFiducialPositions_DoesntHaveFiducialPositionsDefined_ReturnsEmptyList()
        {
            // The sample area is found but holds no fiducials. The expected result is an empty
            // sequence, the same shape as when no sample area exists at all.
            var fiducialAids = new List<IAnnotationLayer>();

            var stagePosition = new PointD(0, 0);
            var layerStagePosition = new PositionValue(0, 0, null, null, null, null);
            var sampleAreaDefinition = MockRepository.GenerateStub<ISampleAreaDefinition>();
            sampleFiducialService.Stub(s => s.GetSampleAreaContainingStageLocationPoint(stagePosition))
                .Return(sampleAreaDefinition);
            sampleFiducialService.Stub(s => s.GetFiducialsInSampleArea(sampleAreaDefinition)).Return(fiducialAids);

            var positionCalculator = new PositionsCalculator();

            var imageLayer = MockRepository.GenerateStub<IImageLayer>();
            imageLayer.Stub(l => l.StagePosition).Return(layerStagePosition);

            var fiducialPositions = positionCalculator.GetFiducialPositionsNoRotation(imageLayer);

            fiducialPositions.Should().BeEmpty();
        }

        [Test]
        public void GetFiducialPositions_StageRotationUsed_ReturnPositionsWithNoR()
        {
            // Lookup point and layer position both at the origin, matching the sample area stub as
            // in the earlier tests.
            var stagePosition = new PointD(0, 0);
            var layerStagePosition = new PositionValue(0, 0, null, null, null, null);

            // The fiducial sits at stage X 10, Y 0. Its fourth argument is a quarter turn given in
            // radians, the only rotation in this test.
            var fiducialAidLayerStagePosition = new PositionValue(10, 0, null, Angle.FromDegrees(90).Radians, null, null);
            var fiducialAid1 = MockRepository.GenerateStub<IAnnotationLayer>();
            fiducialAid1.Stub(a => a.StagePosition).Return(fiducialAidLayerStagePosition);
            // Under Mono, default(Matrix) is the zero matrix, not the identity WPF gives.
            fiducialAid1.Stub(a => a.AggregatedTransform).Return(Matrix.Identity);

            // A single fiducial, so exactly one position is expected back.
            var fiducialAids = new List<IAnnotationLayer> { fiducialAid1 };
            var sampleAreaDefinition = MockRepository.GenerateStub<ISampleAreaDefinition>();
            sampleFiducialService.Stub(s => s.GetSampleAreaContainingStageLocationPoint(stagePosition))
                .Return(sampleAreaDefinition);
            sampleFiducialService.Stub(s => s.GetFiducialsInSampleArea(sampleAreaDefinition)).Return(fiducialAids);

            var positionCalculator = new PositionsCalculator();

            var imageLayer = MockRepository.GenerateStub<IImageLayer>();
            imageLayer.Stub(l => l.StagePosition).Return(layerStagePosition);

            // The expected values are the fiducial point turned by its own 90 degrees: (10·cos 90°
            // − 0·sin 90°, 10·sin 90° + 0·cos 90°) = (0, 10). R is expected to end up empty, so
            // the rotation must show up only in the coordinates.
            var expectedPosition = new Position(Length.FromMeters(0.0), Length.FromMeters(10.0), null, Angle.Empty);
            // Without this per-layer fiducial data stub, the calculator would get null for the
            // fiducial's data.
            analyticsLayerDataService.Stub(s => s.GetFiducialDataForAnnotationLayer(fiducialAid1))
                .Return(new MineralogyFiducialLayerData { FiducialId = 1 });
            var fiducialPositions = positionCalculator.GetFiducialPositionsNoRotation(imageLayer);
            var positionArray = fiducialPositions.ToArray();

            positionArray.Should().NotBeEmpty();
            positionArray.Length.Should().Be(1);

            // R is compared exactly against 0 degrees. X and Y are rounded to six decimals because
            // cos of 90 degrees in double arithmetic is about 6e-17, not 0, so unrounded
            // coordinates would miss by a tiny amount.
            Assert.IsTrue(positionArray[0].Position.R.Value.Degrees == 0, $"Expected the position to have 0 rotation but it has {positionArray[0].Position.R.Value.Degrees}");
            Assert.IsTrue(Math.Round(positionArray[0].Position.X.Value.Meters, 6).Equals(expectedPosition.X.Value.Meters), $"Expected the expected position to be {expectedPosition.X.Value.Meters} but was {Math.Round(positionArray[0].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(Math.Round(positionArray[0].Position.Y.Value.Meters, 6).Equals(expectedPosition.Y.Value.Meters), $"Expected the expected position to be {expectedPosition.Y.Value.Meters} but was {Math.Round(positionArray[0].Position.Y.Value.Meters, 6)}.");
        }

        [Test]
        public void GetStitchedLayerCornerStagePositionsNoRotation_LayerIsNull_ThrowsArgumentException()
        {
            // The same null-layer guard, checked for the corner query.
            var calculatorUnderTest = new PositionsCalculator();
            Assert.Throws<ArgumentException>(() => calculatorUnderTest.GetStitchedLayerCornerStagePositionsNoRotation(null),
                "Expected to get an argumentException when trying to call GetStitchedLayerCornerStagePositionsNoRotation with a null layer " +
                "passed in as argument but it did not throw exception.");
        }

        [Test]
        public void GetStitchedLayerCornerStagePositionsNoRotation_LayerIsNotNull_ReturnsEmptyList()
        {
            // Layer at the origin with zero stage and layer rotation. Width and Height are left
            // unstubbed, and only a non-empty result is asserted, with no values checked.
            var layerStagePosition = new PositionValue(0, 0, null, 0, null, null);
            var layerStageRotation = new AngleValue(0);

            var imageLayer = MockRepository.GenerateStub<IImageLayer>();
            imageLayer.Stub(l => l.StagePosition).Return(layerStagePosition);
            imageLayer.Stub(l => l.LayerRotation).Return(layerStageRotation);

            var positionCalculator = new PositionsCalculator();

            var stitchedLayerCornerStagePositions =
                positionCalculator.GetStitchedLayerCornerStagePositionsNoRotation(imageLayer);

            stitchedLayerCornerStagePositions.Should().NotBeEmpty();
        }

        [Test]
        public void GetStitchedLayerCornerStagePositionsNoRotation_StageRotationUsed_ReturnCornersWithNoR()
        {
            // Stage position X 0, Y 10, Z 0, with a quarter-turn stage rotation in radians. The
            // layer's own rotation below is 0, so only the stage rotation acts.
            var layerStagePosition = new PositionValue(0, 10, 0, Angle.FromDegrees(90).Radians, null, null);
            var layerStageRotation = new AngleValue(0);
            var layerDimensionsStub = MockRepository.GenerateStub<IImageLayer>();
            layerDimensionsStub.Stub(l => l.StagePosition).Return(layerStagePosition);
            // Under Mono, default(Matrix) is the zero matrix, not the identity WPF gives.
            layerDimensionsStub.Stub(l => l.AggregatedTransform).Return(Matrix.Identity);
            layerDimensionsStub.Stub(l => l.LayerRotation).Return(layerStageRotation);
            // A 5 by 5 layer, so every corner lies 2.5 from the centre along both axes.
            layerDimensionsStub.Stub(l => l.Width).Return(new LengthValue(5));
            layerDimensionsStub.Stub(l => l.Height).Return(new LengthValue(5));

            var positionCalculator = new PositionsCalculator();

            // The centre is the stage point turned by 90 degrees: (0·0 − 10·1, 0·1 + 10·0) = (−10,
            // 0). Top left is then (−10 − 2.5, 0 − 2.5) = (−12.5, −2.5), and the other corners
            // follow the same way.
            var expectedTopLeftCornerStagePosition =
                new Position(Length.FromMeters(-12.5), Length.FromMeters(-2.5), null, Angle.Empty);
            var expectedTopRightCornerStagePosition =
                new Position(Length.FromMeters(-12.5), Length.FromMeters(2.5), null, Angle.Empty);
            var expectedBottomRightCornerStagePosition =
                new Position(Length.FromMeters(-7.5), Length.FromMeters(2.5), null, Angle.Empty);
            var expectedBottomLeftCornerStagePosition =
                new Position(Length.FromMeters(-7.5), Length.FromMeters(-2.5), null, Angle.Empty);

            var stitchedLayerCornerStagePositions =
                positionCalculator.GetStitchedLayerCornerStagePositionsNoRotation(layerDimensionsStub).ToArray();
            stitchedLayerCornerStagePositions.Should().NotBeEmpty();
            stitchedLayerCornerStagePositions.Count().Should().Be(4);

            // Each corner must carry exactly 0 rotation, the same rule the fiducial test applies
            // to a single point.
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees == 0,
                $"Expected the top left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees == 0,
                $"Expected the top right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees == 0,
                $"Expected the bottom right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees == 0,
                $"Expected the bottom left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees}");

            // Each coordinate is rounded to six decimals before comparing, because the 90 degree
            // turn leaves floating residue.
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.Y.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[0]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.Y.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[1]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.Y.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[2]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.Y.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[3]}.");
        }

        [Test]
        public void GetStitchedLayerCornerStagePositionsNoRotation_LayerRotationUsed_ReturnCornersWithNoR()
        {
            // The stage rotation is 0, so the centre stays at (1, 1). The quarter turn is on the
            // layer rotation instead.
            var layerStagePosition = new PositionValue(1, 1, null, 0, null, null);
            var layerStageRotation = new AngleValue(Angle.FromDegrees(90).Radians);
            var layerDimensionsStub = MockRepository.GenerateStub<IImageLayer>();
            layerDimensionsStub.Stub(l => l.StagePosition).Return(layerStagePosition);
            // Under Mono, default(Matrix) is the zero matrix, not the identity WPF gives.
            layerDimensionsStub.Stub(l => l.AggregatedTransform).Return(Matrix.Identity);
            layerDimensionsStub.Stub(l => l.LayerRotation).Return(layerStageRotation);
            layerDimensionsStub.Stub(l => l.Width).Return(new LengthValue(5));
            layerDimensionsStub.Stub(l => l.Height).Return(new LengthValue(5));

            var positionCalculator = new PositionsCalculator();

            // Corners are 2.5 either side of (1, 1): top left (−1.5, −1.5), bottom right (3.5,
            // 3.5). The offset at each index matches the stage-rotation test (−2.5,−2.5;
            // −2.5,+2.5; +2.5,+2.5; +2.5,−2.5), so a single quarter turn of stage or layer alone
            // gives the same corner order.
            var expectedTopLeftCornerStagePosition =
                new Position(Length.FromMeters(-1.5), Length.FromMeters(-1.5), null, Angle.Empty);
            var expectedTopRightCornerStagePosition =
                new Position(Length.FromMeters(-1.5), Length.FromMeters(3.5), null, Angle.Empty);
            var expectedBottomRightCornerStagePosition =
                new Position(Length.FromMeters(3.5), Length.FromMeters(3.5), null, Angle.Empty);
            var expectedBottomLeftCornerStagePosition =
                new Position(Length.FromMeters(3.5), Length.FromMeters(-1.5), null, Angle.Empty);

            // The array is indexed below in corner order, so a change in the order the calculator
            // yields corners fails these checks even if the set of points is right.
            var stitchedLayerCornerStagePositions =
                positionCalculator.GetStitchedLayerCornerStagePositionsNoRotation(layerDimensionsStub).ToArray();
            stitchedLayerCornerStagePositions.Should().NotBeEmpty();
            stitchedLayerCornerStagePositions.Count().Should().Be(4);

            // Rotation must be removed from every corner even when the rotation came only from the
            // layer.
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees == 0,
                $"Expected the top left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees == 0,
                $"Expected the top right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees == 0,
                $"Expected the bottom right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees == 0,
                $"Expected the bottom left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees}");

            // Coordinates are compared after rounding to six decimals, for the same floating
            // residue as above.
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.Y.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[0]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.Y.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[1]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.Y.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[2]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.Y.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[3]}.");
        }

        [Test]
        public void GetStitchedLayerCornerStagePositionsNoRotation_StageAndLayerRotationsUsed_ReturnCornersWithNoR()
        {
            // Stage position X 10, Y 1 with a quarter-turn stage rotation, and below a
            // quarter-turn layer rotation as well: two quarter turns in total.
            var layerStagePosition = new PositionValue(10, 1, null, Angle.FromDegrees(90).Radians, null, null);
            var layerStageRotation = new AngleValue(Angle.FromDegrees(90).Radians);
            var layerDimensionsStub = MockRepository.GenerateStub<IImageLayer>();
            layerDimensionsStub.Stub(l => l.StagePosition).Return(layerStagePosition);
            // Under Mono, default(Matrix) is the zero matrix, not the identity WPF gives.
            layerDimensionsStub.Stub(l => l.AggregatedTransform).Return(Matrix.Identity);
            layerDimensionsStub.Stub(l => l.LayerRotation).Return(layerStageRotation);
            layerDimensionsStub.Stub(l => l.Width).Return(new LengthValue(5));
            layerDimensionsStub.Stub(l => l.Height).Return(new LengthValue(5));

            var positionCalculator = new PositionsCalculator();

            // The centre is (10, 1) turned by the stage's 90 degrees: (10·0 − 1·1, 10·1 + 1·0) =
            // (−1, 10). Each corner offset is the single-rotation offset turned one more quarter
            // turn, (x, y) → (−y, x). Top left (−2.5, −2.5) becomes (2.5, −2.5), giving (1.5,
            // 7.5).
            var expectedTopLeftCornerStagePosition =
                new Position(Length.FromMeters(1.5), Length.FromMeters(7.5), null, Angle.Empty);
            // Top right offset (−2.5, 2.5) turns to (−2.5, −2.5), giving (−3.5, 7.5).
            var expectedTopRightCornerStagePosition =
                new Position(Length.FromMeters(-3.5), Length.FromMeters(7.5), null, Angle.Empty);
            // Bottom right offset (2.5, 2.5) turns to (−2.5, 2.5), giving (−3.5, 12.5). Bottom
            // left likewise turns to (2.5, 2.5), giving (1.5, 12.5).
            var expectedBottomRightCornerStagePosition =
                new Position(Length.FromMeters(-3.5), Length.FromMeters(12.5), null, Angle.Empty);
            var expectedBottomLeftCornerStagePosition =
                new Position(Length.FromMeters(1.5), Length.FromMeters(12.5), null, Angle.Empty);

            var stitchedLayerCornerStagePositions =
                positionCalculator.GetStitchedLayerCornerStagePositionsNoRotation(layerDimensionsStub).ToArray();
            stitchedLayerCornerStagePositions.Should().NotBeEmpty();
            stitchedLayerCornerStagePositions.Count().Should().Be(4);

            // With both rotations present, every corner must still end up with exactly 0 rotation.
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees == 0,
                $"Expected the top left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[0].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees == 0,
                $"Expected the top right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[1].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees == 0,
                $"Expected the bottom right position to have 0 rotation but it has {stitchedLayerCornerStagePositions[2].Position.R.Value.Degrees}");
            Assert.IsTrue(
                stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees == 0,
                $"Expected the bottom left position to have 0 rotation but it has {stitchedLayerCornerStagePositions[3].Position.R.Value.Degrees}");

            // Rounded comparisons against the centre-plus-offset values worked out for the two
            // combined quarter turns.
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[0].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[0].Position.Y.Value.Meters, 6).Equals(expectedTopLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[0]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[1].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[1].Position.Y.Value.Meters, 6).Equals(expectedTopRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedTopRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[1]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[2].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[2].Position.Y.Value.Meters, 6).Equals(expectedBottomRightCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomRightCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[2]}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.X.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.X.Value.Meters} but was {Math.Round(stitchedLayerCornerStagePositions[3].Position.X.Value.Meters, 6)}.");
            Assert.IsTrue(
                Math.Round(stitchedLayerCornerStagePositions[3].Position.Y.Value.Meters, 6).Equals(expectedBottomLeftCornerStagePosition.Y.Value.Meters),
                $"Expected the expected position to be {expectedBottomLeftCornerStagePosition.Y.Value.Meters} but was {stitchedLayerCornerStagePositions[3]}.");
        }
    }
}
