/*
 * These tests check that DatasetParameterViewModelBase relays each change event of its watched
 * parameter as a matching PropertyChanged notification. Each test stubs a parameter with Rhino
 * Mocks and attaches it through UpdateParameterWatched. It counts notifications for one property
 * name, raises the parameter event once, and expects exactly one notification.
 */
using Maps.Plugins.Interfaces.Services.AnalyticsService.AnalyticsProvider.Dataset.AnalyticsDatasetParameters;
using NUnit.Framework;
using Rhino.Mocks;
using System;

namespace Maps.Analytics.Plugin.Controls.SetupTab.DatasetParameters
{
    [TestFixture]
    public class DatasetParameterViewModelTests
    {
        IAnalyticsDatasetParameter GenerateParameterStub()
        {
            return MockRepository.GenerateStub<IAnalyticsDatasetParameter>();
        }

        [Test]
        public void EnsureIsValidChangedPropagates()
        {
            var parameter = GenerateParameterStub();
            DatasetParameterViewModelBase viewModel = new DatasetParameterViewModelBase();
            // Watching starts before the counter handler is attached, so any notifications fired
            // during setup are not counted.
            viewModel.UpdateParameterWatched(parameter);

            int isValidChangedCount = 0;

            viewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName.Equals("IsValid"))
                {
                    isValidChangedCount++;
                }
            };

            // Rhino Mocks uses the "+= null" lambda only to identify which event to raise on the
            // stub.
            parameter.Raise(p => p.IsValidChanged += null, parameter, EventArgs.Empty);

            // Expecting exactly one catches both a missing relay and a handler attached twice.
            Assert.AreEqual(1, isValidChangedCount, "IsValidChanged should have triggered once and only once from a single event.");
        }

        [Test]
        public void EnsureIsValidHintChangedPropagates()
        {
            var parameter = GenerateParameterStub();
            DatasetParameterViewModelBase viewModel = new DatasetParameterViewModelBase();
            viewModel.UpdateParameterWatched(parameter);

            int isValidHintChangedCount = 0;

            viewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName.Equals("IsValidHint"))
                {
                    isValidHintChangedCount++;
                }
            };

            // This is the same pattern for the hint text; the view model must raise "IsValidHint"
            // once.
            parameter.Raise(p => p.IsValidHintChanged += null, parameter, EventArgs.Empty);

            Assert.AreEqual(1, isValidHintChangedCount, "IsValidHintChanged should have triggered once and only once from a single event.");
        }

        [Test]
        public void EnsureIsAvailableChangedPropagates()
        {
            var parameter = GenerateParameterStub();
            DatasetParameterViewModelBase viewModel = new DatasetParameterViewModelBase();
            viewModel.UpdateParameterWatched(parameter);

            int isAvailableChangedCount = 0;

            viewModel.PropertyChanged += (sender, args) =>
            {
                if (args.PropertyName.Equals("IsAvailable"))
                {
                    isAvailableChangedCount++;
                }
            };

            // Availability changes must surface as exactly one "IsAvailable" notification.
            parameter.Raise(p => p.IsAvailableChanged += null, parameter, EventArgs.Empty);

            Assert.AreEqual(1, isAvailableChangedCount, "IsAvailableChanged should have triggered once and only once from a single event.");
        }
    }
}
