using System;
using System.Collections.Generic;
using PRIRORA.GenericFunctionLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AudioServer.Common.ProcessingBlockLib
{
    /// <summary>
    /// Something fed from a selectable point of its source path (e.g. one bus routing), which
    /// re-picks its feed when the point changes.
    /// </summary>
    public interface IHasConfigurableFeed
    {
        AutoSection AutoSection { get; }

        void UpdateFeedSource();
    }

    /// <summary>
    /// The feed point of one routing to a bus. The point UseDestDefault stands for the bus's own
    /// default feed point, once the bus has one (SetDefaultFeedPointFunction); a change of that
    /// default re-picks the feed as a change of this function does.
    /// </summary>
    public abstract class BusFeedPointFunction : EnumGenericFunction<BusFeedPoint>, IHasReplaceableGenericGrouping
    {
        private static readonly string[] s_legends = { "Feed", "Feed Point" };

        protected readonly IHasConfigurableFeed m_parentHasConfigurableFeed;

        private BusDefaultFeedPointFunction m_defaultFeedPointFunction;

        /// <summary>
        /// Raised when the feed moves between before and after the fader.
        /// </summary>
        public event EventHandler FeedRelativeToFaderChanged;

        protected BusFeedPointFunction(string name, AssignerRegularity regularity, int regular, int index, BusFeedPoint initFeedPoint, IHasConfigurableFeed parentHasConfigurableFeed)
            : base(EnumValueEventArgs<BusFeedPoint>.GetEnumValueEventArgs(initFeedPoint))
        {
            m_parentHasConfigurableFeed = parentHasConfigurableFeed;
            SetFunctions(new EnumGenericAssignerFunction<BusFeedPoint>(name, regularity, regular, index, s_legends, this),
                         new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.BusRouting),
                         ((IHasReplaceableGenericGrouping)this).BuildGenericGrouping(GenericGroupingPurpose.Normal));
        }

        GenericGrouping IHasReplaceableGenericGrouping.BuildGenericGrouping(GenericGroupingPurpose groupingPurpose)
        {
            return groupingPurpose == GenericGroupingPurpose.FormatLocked
                ? FormatLockableGroupingBuilder.BuildFormatLockedGrouping(this)
                : new NoGroupingMasterSlaveGenericGrouping(this);
        }

        /// <summary>
        /// Where the feed sits relative to the source's fader.
        /// </summary>
        public abstract BusFeedRelativeToFader GetFeedRelativeToFader();

        /// <summary>
        /// The feed point in force: this function's, or the bus's default when this one is
        /// UseDestDefault and the bus has a default.
        /// </summary>
        public BusFeedPoint CurrentFeedPoint()
        {
            BusFeedPoint feedPoint = CurrentEnumValue.EnumValue;
            if (feedPoint == BusFeedPoint.UseDestDefault && m_defaultFeedPointFunction != null)
            {
                feedPoint = m_defaultFeedPointFunction.CurrentEnumValue.EnumValue;
            }

            return feedPoint;
        }

        /// <summary>
        /// Follows the bus's default feed point from now on.
        /// </summary>
        public void SetDefaultFeedPointFunction(BusDefaultFeedPointFunction defaultFeedPointFunction)
        {
            if (m_defaultFeedPointFunction != null)
            {
                m_defaultFeedPointFunction.DefaultFeedPointChanged -= OnDefaultFeedPointChanged;
            }

            m_defaultFeedPointFunction = defaultFeedPointFunction;
            defaultFeedPointFunction.DefaultFeedPointChanged += OnDefaultFeedPointChanged;
            OnDefaultFeedPointChanged(defaultFeedPointFunction, EventArgs.Empty);
        }

        protected void OnFeedRelativeToFaderChanged()
        {
            FeedRelativeToFaderChanged?.Invoke(this, EventArgs.Empty);
        }

        private void OnDefaultFeedPointChanged(object sender, EventArgs e)
        {
            if (CurrentEnumValue.EnumValue == BusFeedPoint.UseDestDefault)
            {
                UpdateHardware();
            }
        }
    }

    /// <summary>
    /// A bus's default feed point, which the bus's routings set to UseDestDefault follow.
    /// </summary>
    public class BusDefaultFeedPointFunction : EnumGenericFunction<BusFeedPoint>
    {
        public event EventHandler DefaultFeedPointChanged;

        /// <param name="autoSection">The bus settings' automation section (unused: the function is kept in the memento file).</param>
        public BusDefaultFeedPointFunction(string name, AssignerRegularity regularity, int regular, int index, IReadOnlyList<string> legends,
                                           EnumValueEventArgs<BusFeedPoint> initialDefaultFeedPoint, IReadOnlyList<BusFeedPoint> validDefaultFeedPoints, AutoSection autoSection)
            : base(initialDefaultFeedPoint, validDefaultFeedPoints)
        {
            SetFunctions(new EnumGenericAssignerFunction<BusFeedPoint>(name, regularity, regular, index, new List<string>(legends).ToArray(), this),
                         new MementoFileStorageGenericStorage(this, regularity, FileStorageCategory.BusRouting),
                         new NoGroupingMasterSlaveGenericGrouping(this));
        }

        protected override void UpdateHardware()
        {
            DefaultFeedPointChanged?.Invoke(this, EventArgs.Empty);
        }
    }
}
