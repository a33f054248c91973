/*
 * Computes stage positions, in meters with rotation reset to zero, for points of an image layer:
 * the fiducials in the sample area under the layer, and the layer's four corners. Each method
 * removes the stage rotation of its input with a WPF Matrix, applies the relevant aggregated
 * transform, and converts the result with PointToStagePosition. The services are resolved again on
 * each access.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Fei.Applications.NanoMineral.BasicTypes.Models.StagePosition;
using Fei.Applications.Perseus.Base.Types;
using Fei.Types;
using Maps.Analytics.Plugin.Services;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.SampleFiducialService;
using Maps.Common.Extensions;
using Maps.Common.Types;
using Maps.Plugins.Interfaces;
using Math = Nano.Math.Math;

namespace Maps.Analytics.Plugin.Common.PositionCalculator
{
	public class PositionsCalculator : IPositionsCalculator
	{
		private ISampleFiducialService sampleFiducialService => AnalyticsServices.Get<ISampleFiducialService>();
		private IAnalyticsLayerDataService analyticsLayerDataService => AnalyticsServices.Get<IAnalyticsLayerDataService>();

		public IEnumerable<FiducialPosition> GetFiducialPositionsNoRotation(IImageLayer layer)
		{
			var output = new List<FiducialPosition>();

			if (layer == null)
			{
				throw new ArgumentException("Expected layer passed in to not be null.");
			}

			// X and Y are read through Value, so the layer's stage position must have both set.
			var layerStagePosition = layer.StagePosition.ToBaseType();
			var stageLocationPoint = new PointD(layerStagePosition.X.Value.Meters, layerStagePosition.Y.Value.Meters);
			var sampleArea = sampleFiducialService.GetSampleAreaContainingStageLocationPoint(stageLocationPoint);
			// A layer outside every sample area yields an empty list rather than an error.
			if (sampleArea == null) return output;

			var fiducialLayers = sampleFiducialService.GetFiducialsInSampleArea(sampleArea).ToArray();
			foreach (var fiducial in fiducialLayers)
			{
				// A fresh identity is taken for each fiducial, so one fiducial's rotation never
				// carries into the next. Matrix is a value type, and Rotate changes only this
				// local copy.
				var fiducialStageTransform = Matrix.Identity;

				var fiducialStagePosition = fiducial.StagePosition.ToBaseType();
				var fiducialPositionWithoutStageR = new System.Windows.Point(fiducialStagePosition.X.Value.Meters, fiducialStagePosition.Y.Value.Meters);

				// Matrix.Rotate turns about the origin; for example, a fiducial at (1, 0) with R
				// of 90 degrees moves to about (0, 1).
				fiducialStageTransform.Rotate(fiducialStagePosition.R.Value.Degrees);
				fiducialPositionWithoutStageR = fiducialStageTransform.Transform(fiducialPositionWithoutStageR);

				// The fiducial's own aggregated transform is applied after the rotation, to the
				// point that no longer carries stage rotation.
				fiducialPositionWithoutStageR = fiducial.AggregatedTransform.Transform(fiducialPositionWithoutStageR);

				var analyticsFiducialData = analyticsLayerDataService.GetFiducialDataForAnnotationLayer(fiducial);
				output.Add(
					new FiducialPosition(
						PointToStagePosition(fiducialPositionWithoutStageR),
						$"Fiducial {analyticsFiducialData.FiducialId}"));
			}

			return output;
		}

		public IEnumerable<CornerStagePosition> GetStitchedLayerCornerStagePositionsNoRotation(IImageLayer layer)
		{
			if (layer == null)
			{
				throw new ArgumentException("Expected layer passed in to not be null.");
			}

			var layerStagePosition = layer.StagePosition.ToBaseType();
			// The stage rotation and the layer's own rotation are read separately and added
			// together below.
			var positionRotationAngle = layerStagePosition.R.Value.Degrees;
			var rectRotationAngle = layer.LayerRotation.ToBaseType().Degrees;

			//set positions in the stage position coordinate space first to allow for us to apply stage position
			//and custom rotation correctly
			var stagePositionTransform = Matrix.Identity;
			stagePositionTransform.Rotate(positionRotationAngle);

			var centerPositionWithoutStageR = stagePositionTransform.Transform(new System.Windows.Point(
				layerStagePosition.X.Value.Meters,
				layerStagePosition.Y.Value.Meters));

			// Corners are laid out axis-aligned around the derotated center, with top at +Height/2
			// so Y grows upward. The indices 0 to 3 used below depend on this order.
			var cornerLayerPositionsWithoutStageR = new System.Windows.Point[]
			{
				new System.Windows.Point(
					centerPositionWithoutStageR.X - layer.Width.Meters / 2,
					centerPositionWithoutStageR.Y + layer.Height.Meters / 2), //top left
				new System.Windows.Point(
					centerPositionWithoutStageR.X + layer.Width.Meters / 2,
					centerPositionWithoutStageR.Y + layer.Height.Meters / 2), //top right
				new System.Windows.Point(
					centerPositionWithoutStageR.X + layer.Width.Meters / 2,
					centerPositionWithoutStageR.Y - layer.Height.Meters / 2), //bottom right
				new System.Windows.Point(
					centerPositionWithoutStageR.X - layer.Width.Meters / 2,
					centerPositionWithoutStageR.Y - layer.Height.Meters / 2), //bottom left
			};

			//convert from stage position rotation coordinate space to layer position rotation coordinate space
			var stageRectRotationCoordinateConvertToCoordinateMatrix = Matrix.Identity;

			// A single rotation by the sum of both angles, about the derotated center. For
			// example, with center (0, 0), width 2, height 1 and a sum of 90 degrees, top left
			// (-1, 0.5) moves to (-0.5, -1).
			stageRectRotationCoordinateConvertToCoordinateMatrix.RotateAt(positionRotationAngle + rectRotationAngle, centerPositionWithoutStageR.X, centerPositionWithoutStageR.Y);

			// Matrix.Transform on an array rewrites it in place, so a copy is taken first and the
			// unrotated corner array is left unchanged.
			var outputRotationAdjustedVals = cornerLayerPositionsWithoutStageR.ToArray();
			stageRectRotationCoordinateConvertToCoordinateMatrix.Transform(outputRotationAdjustedVals);

			//use layer aggregated transform to apply any possible stitch positional offset to the resulting rect transform
			layer.AggregatedTransform.Transform(outputRotationAdjustedVals);

			var outputCornerPositions = new List<CornerStagePosition>();
			var topLeftCorner = new CornerStagePosition(PointToStagePosition(outputRotationAdjustedVals[0]), CornerPosition.TopLeft);
			var topRightCorner = new CornerStagePosition(PointToStagePosition(outputRotationAdjustedVals[1]), CornerPosition.TopRight);
			var bottomRightCorner =  new CornerStagePosition(PointToStagePosition(outputRotationAdjustedVals[2]), CornerPosition.BottomRight);
			var bottomLeftCorner = new CornerStagePosition(PointToStagePosition(outputRotationAdjustedVals[3]), CornerPosition.BottomLeft);
			outputCornerPositions.Add(topLeftCorner);
			outputCornerPositions.Add(topRightCorner);
			outputCornerPositions.Add(bottomRightCorner);
			outputCornerPositions.Add(bottomLeftCorner);

			return outputCornerPositions;
		}
		/// <summary>
		/// Serves both fiducials and corners: X and Y become meters, rotation is set to 0 degrees
		/// and the remaining fields stay null.
		/// </summary>
		private Position PointToStagePosition(System.Windows.Point fiducialPositionWithoutStageR)
		{
			return new Position(
				new Length(fiducialPositionWithoutStageR.X, Length.LengthUnit.Meter),
				new Length(fiducialPositionWithoutStageR.Y, Length.LengthUnit.Meter),
				null, 
				Angle.FromDegrees(0d),
				null,
				null);
		}
	}
}
