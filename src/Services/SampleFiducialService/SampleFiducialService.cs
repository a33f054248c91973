/*
 * Creates and tracks fiducial annotation layers that belong to sample areas of the current holder,
 * and finds which sample area contains a stage point. Two caches mirror each other: one maps a
 * sample area Guid to its fiducial layers, the other maps each layer back to its area Guid.
 * Creating a fiducial, removing a layer and changing the project all update both caches together,
 * and a project change clears them and rebuilds them from the annotation layers that carry
 * fiducial data. Hit testing rotates the point by the stage rotation and tests it against each
 * non-reference area after mapping that area from holder to stage coordinates.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using Fei.Applications.Perseus.Base.Types;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService;
using Maps.Analytics.Plugin.Services.AnalyticsLayerDataService.DataTypes;
using Fei.Types;
using Maps.Common.Pyramid;
using Maps.Plugins.DataTypes;
using Maps.Plugins.Interfaces;
using Maps.Plugins.Interfaces.Services;

namespace Maps.Analytics.Plugin.Services.SampleFiducialService
{
	public class SampleFiducialService : ISampleFiducialService
	{
		private readonly IHolderService holderService;
		private readonly IMicroscopeManager currentMicroscopeManager;
		private readonly IAnalyticsLayerDataService analyticsLayerDataService;
		private readonly ILayersManagerService layersMangerService;
		private readonly IAnnotationManager analyticsAnnotationManager;
		private readonly ISelectionService selectionService;

		/// <summary>
		/// Maps an area Guid to its fiducial layers; an area's entry stays as an empty list after
		/// all its layers are removed.
		/// </summary>
		public Dictionary<Guid, List<IAnnotationLayer>> SampleAreaIdToFiducialsCache =
			new Dictionary<Guid, List<IAnnotationLayer>>();

		/// <summary>
		/// Reverse map of the one above, used by the layer-removed handler to find which area list
		/// to update.
		/// </summary>
		public Dictionary<IAnnotationLayer, Guid> FiducialLayerToHolderAreaIdCache = new Dictionary<IAnnotationLayer, Guid>();

		public SampleFiducialService(IHolderService holderService, IMicroscopeManager microscopeManager,
			IAnalyticsLayerDataService analyticsLayerDataService, ILayersManagerService layersMangerService,
			IAnnotationManager analyticsAnnotationManager, IProjectManagerService projectManagerService,
			ISelectionService selectionService)
		{
			this.holderService = holderService;
			currentMicroscopeManager = microscopeManager;
			this.analyticsLayerDataService = analyticsLayerDataService;
			this.layersMangerService = layersMangerService;
			this.analyticsAnnotationManager = analyticsAnnotationManager;
			this.selectionService = selectionService;

			layersMangerService.LayerRemoved += LayersMangerService_LayerRemoved;
			projectManagerService.CurrentProjectPostChanged += ProjectManagerService_CurrentProjectPostChanged;
		}

		/// <summary>
		/// Places fiducial number fiducialId in the area and replaces any fiducial with that number
		/// already there. The old layer is deleted and dropped from both caches. A zero-size
		/// annotation layer named, for example, "Area1 Fiducial 2" is then created in a group named
		/// after the area, registered in both caches, given fiducial data and selected.
		/// </summary>
		public void CreateFiducial(PointD stageLocation, ISampleAreaDefinition sampleAreaForFiducial, int fiducialId)
		{
			var sampleAreaName = sampleAreaForFiducial.Name;
			var sampleAreaGuid = sampleAreaForFiducial.Guid;
			var fiducialLayerGroup = GetOrCreateLayerGroupForFiducial(sampleAreaName);
			var location = PointToStagePosition(stageLocation);
			// if we haven't added this area to our cache yet, add it.
			if (!SampleAreaIdToFiducialsCache.ContainsKey(sampleAreaGuid))
			{
				SampleAreaIdToFiducialsCache.Add(sampleAreaGuid, new List<IAnnotationLayer>());
			}

			if (SampleAreaIdToFiducialsCache[sampleAreaGuid].Count != 0)
			{
				// Iterates a copy, because matching layers are removed from the cached list inside
				// the loop.
				var removalList = SampleAreaIdToFiducialsCache[sampleAreaGuid].ToList();

				// remove the fiducial with the correct ID
				foreach (var annotationLayer in removalList)
				{
					if (analyticsLayerDataService.GetFiducialDataForAnnotationLayer(annotationLayer).FiducialId == fiducialId)
					{
						layersMangerService.DeleteLayer(annotationLayer);
						SampleAreaIdToFiducialsCache[sampleAreaGuid].Remove(annotationLayer);
						FiducialLayerToHolderAreaIdCache.Remove(annotationLayer);
					}
				}
			}

			var newLayerName = $"{sampleAreaName} Fiducial {fiducialId}";
			var fiducialLayer = layersMangerService.CreateAnnotationLayer(newLayerName, fiducialLayerGroup, location, Angle.FromDegrees(0),
				CreateLengthFromMeters(0), CreateLengthFromMeters(0), analyticsAnnotationManager, zoomedOut: false,
				isCustom: true,
				canReceiveDrawings: true);
			fiducialLayer.Permissions = LayerPermission.NoRemove;

			SampleAreaIdToFiducialsCache[sampleAreaGuid].Add(fiducialLayer);
			FiducialLayerToHolderAreaIdCache.Add(fiducialLayer, sampleAreaGuid);

			// The area Guid and id stored here are what PopulateFiducialCachesFromCurrentProject
			// reads back to rebuild the caches after a project change.
			IMineralogyFiducialLayerData analyticsFiducialAnnotationData =
				analyticsLayerDataService.CreateFiducialDataForAnnotationLayer(fiducialLayer);
			analyticsFiducialAnnotationData.SampleAreaId = sampleAreaGuid;
			analyticsFiducialAnnotationData.FiducialId = fiducialId;
			selectionService.SelectLayer(fiducialLayer);
		}

		/// <summary>
		/// Returns null when no holder is loaded; the internal lookup dereferences CurrentHolder
		/// without checking it.
		/// </summary>
		public ISampleAreaDefinition GetSampleAreaContainingStageLocationPoint(PointD stageLocation)
		{
			if (holderService.CurrentHolder == null)
			{
				return null;
			}

			return GetSampleAreaContainingStageLocationPoint_Internal(stageLocation);
		}

		/// <summary>
		/// Looks only at cached layers; an area with no cache entry gives false.
		/// </summary>
		public bool DoesFiducialExistsInSampleArea(ISampleAreaDefinition sampleArea, int fiducialId)
		{
			if (!SampleAreaIdToFiducialsCache.ContainsKey(sampleArea.Guid))
			{
				return false;
			}

			var fiducialsInSameSampleArea = SampleAreaIdToFiducialsCache[sampleArea.Guid];
			foreach (var fiducialLayer in fiducialsInSameSampleArea)
			{
				if (analyticsLayerDataService.GetFiducialDataForAnnotationLayer(fiducialLayer).FiducialId == fiducialId)
				{
					return true;
				}
			}

			return false;
		}

		public IEnumerable<IAnnotationLayer> GetFiducialsInSampleArea(ISampleAreaDefinition sampleArea)
		{
			if (SampleAreaIdToFiducialsCache.ContainsKey(sampleArea.Guid))
			{
				// Returns the cached list itself, so later creations and removals show up through
				// it.
				return SampleAreaIdToFiducialsCache[sampleArea.Guid];
			}

			return new List<IAnnotationLayer>();
		}

		private ISampleAreaDefinition GetSampleAreaContainingStageLocationPoint_Internal(PointD stageLocation)
		{
			if (currentMicroscopeManager == null)
			{
				return null;
			}

			System.Windows.Point point = new System.Windows.Point(stageLocation.X, stageLocation.Y);
			// apply a microscope rotation to the point
			Matrix matrix = Matrix.Identity;
			// Rotates the point about the origin by the stage rotation in degrees before hit
			// testing; with a rotation of 90, (1, 0) becomes (0, 1).
			matrix.Rotate(currentMicroscopeManager.CurrentStagePosition.R.Value.Degrees);
			System.Windows.Point rotatedPoint = matrix.Transform(point);

			// Reference points are skipped, and the first area in holder order that contains the
			// point is returned.
			var sampleAreas = holderService.CurrentHolder.SampleAreaDefinitons.Where(sa => !sa.IsReferencePoint).ToList();
			foreach (var sampleArea in sampleAreas)
			{
				if (IsPointInSampleArea(rotatedPoint, sampleArea))
				{
					return sampleArea;
				}
			}

			return null;
		}

		private bool IsPointInSampleArea(System.Windows.Point stageLocation, ISampleAreaDefinition sampleArea)
		{
			System.Windows.Point sampleAreaCenterHolder =
				new System.Windows.Point(sampleArea.Center.X.Value.Meters, sampleArea.Center.Y.Value.Meters);
			// The area centre is held in holder coordinates in meters and is mapped to stage space
			// with the holder-to-stage transform.
			System.Windows.Point sampleAreaCenterStage =
				holderService.HolderToStageTransformation.Transform(sampleAreaCenterHolder);
			// A circular area uses only its width, so a width of 0.002 m gives a radius of 0.001
			// m. A point 0.0008 m from the centre is inside, one at 0.0012 m is outside, and a
			// point on the boundary counts as inside.
			if (sampleArea.IsCircular)
			{
				// r = sqrt[(x1-x0)^2+(y1-y0)^2]
				double distance = System.Math.Sqrt(Math.Pow(stageLocation.X - sampleAreaCenterStage.X, 2)
													+ Math.Pow(stageLocation.Y - sampleAreaCenterStage.Y, 2));
				// Taking into account both width and height, the radius would be constrained by whichever is bigger between
				// width and height, but we're only dealing with the widths for now: the radius is half the width
				return distance <= sampleArea.Width.Meters / 2;
			}

			// The corners are built around the centre in holder space and transformed afterwards,
			// so a rotating transform turns the rectangle into a rotated quadrilateral instead of
			// an axis-aligned box.
			double halfWidth = sampleArea.Width.Meters / 2;
			double halfHeight = sampleArea.Height.Meters / 2;

			// Need to get the sample area points in stage coordinates.
			// They are in the same space as the holder coordinates, however holder coordinates are
			// the graphical representation of their location in the sample area editor, whereas
			// stage coordinates are where the sample area is located in the microscope in real physical space.
			System.Windows.Point leftTop =
				new System.Windows.Point(sampleAreaCenterHolder.X - halfWidth, sampleAreaCenterHolder.Y + halfHeight);
			System.Windows.Point rightTop =
				new System.Windows.Point(sampleAreaCenterHolder.X + halfWidth, sampleAreaCenterHolder.Y + halfHeight);
			System.Windows.Point rightBottom =
				new System.Windows.Point(sampleAreaCenterHolder.X + halfWidth, sampleAreaCenterHolder.Y - halfHeight);
			System.Windows.Point leftBottom =
				new System.Windows.Point(sampleAreaCenterHolder.X - halfWidth, sampleAreaCenterHolder.Y - halfHeight);

			System.Windows.Point[] sampleAreaPoints = new System.Windows.Point[4] { leftTop, rightTop, rightBottom, leftBottom };
			holderService.HolderToStageTransformation.Transform(sampleAreaPoints);

			// The polygon test gets the corners in perimeter order: left top, right top, right
			// bottom, left bottom.
			return Utilities.DoesPolygonContainPoint(stageLocation, sampleAreaPoints);
		}

		private Length CreateLengthFromMeters(double lengthInMeters)
		{
			return new Length(lengthInMeters, Length.LengthUnit.Meters);
		}

		/// <summary>
		/// Matches the first layer of any kind whose display name equals the area name. If that
		/// layer is not a group, the cast gives null and a new group with the same name is created.
		/// </summary>
		private ILayerGroup GetOrCreateLayerGroupForFiducial(string sampleAreaName)
		{
			var fiducialLayerGroup =
					// does this layer group exist already?
					layersMangerService.GetAllLayers().FirstOrDefault(l => l.DisplayName == sampleAreaName) as ILayerGroup
				;
			if (fiducialLayerGroup == null)
			{
				fiducialLayerGroup = layersMangerService.CreateLayerGroup(sampleAreaName);
				fiducialLayerGroup.Permissions = LayerPermission.NoRemove;
			}

			return fiducialLayerGroup;
		}

		/// <summary>
		/// Builds a position from x and y in meters with no third coordinate and with the current
		/// stage rotation.
		/// </summary>
		private Fei.Applications.Perseus.Base.Types.Position PointToStagePosition(PointD point)
		{
			return new Fei.Applications.Perseus.Base.Types.Position(CreateLengthFromMeters(point.X),
				CreateLengthFromMeters(point.Y), null, currentMicroscopeManager.CurrentStagePosition.R);
		}

		#region Event Handlers
		/// <summary>
		/// Keeps both caches in step whenever any layer is removed; layers missing from the reverse
		/// map are ignored.
		/// </summary>
		private void LayersMangerService_LayerRemoved(object sender, LayerEventArgs e)
		{
			var layer = e.Layer;
			if (layer is IAnnotationLayer fiducialLayer && FiducialLayerToHolderAreaIdCache.ContainsKey(fiducialLayer))
			{
				var areaId = FiducialLayerToHolderAreaIdCache[fiducialLayer];
				FiducialLayerToHolderAreaIdCache.Remove(fiducialLayer);
				// Relies on the forward map holding the area's list whenever the reverse map holds
				// the layer.
				SampleAreaIdToFiducialsCache[areaId].Remove(fiducialLayer);
			}
		}

		/// <summary>
		/// The caches refer to the previous project's layers, so they are rebuilt after the new
		/// project becomes current.
		/// </summary>
		private void ProjectManagerService_CurrentProjectPostChanged(object sender, ProjectEventArgs e)
		{
			ClearFiducialCaches();
			PopulateFiducialCachesFromCurrentProject();
		}
		#endregion

		private void ClearFiducialCaches()
		{
			FiducialLayerToHolderAreaIdCache.Clear();
			SampleAreaIdToFiducialsCache.Clear();
		}

		private void PopulateFiducialCachesFromCurrentProject()
		{
			// Every annotation layer is a candidate; layers without fiducial data are skipped
			// below.
			var fiducialLayers = layersMangerService.GetAllLayers().Where(l => l is IAnnotationLayer);

			foreach (IAnnotationLayer fiducialLayer in fiducialLayers)
			{
				IMineralogyFiducialLayerData fiducialData = analyticsLayerDataService.GetFiducialDataForAnnotationLayer(fiducialLayer);

				// if fiducial data is null, this is not a fiducial, we're done processing this layer
				if (fiducialData == null)
				{
					continue;
				}

				// The caches were cleared just before, so this Add throws only if the same layer
				// is listed twice.
				FiducialLayerToHolderAreaIdCache.Add(fiducialLayer, fiducialData.SampleAreaId);

				if (!SampleAreaIdToFiducialsCache.ContainsKey(fiducialData.SampleAreaId))
				{
					SampleAreaIdToFiducialsCache.Add(fiducialData.SampleAreaId, new List<IAnnotationLayer>());
				}

				SampleAreaIdToFiducialsCache[fiducialData.SampleAreaId].Add(fiducialLayer);
			}
		}
	}
}
