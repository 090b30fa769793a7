using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.GenericFunctionLib.GenericStorageLib;
using PRIRORA.NetworkTypes;

namespace PRIRORA.GenericFunctionLib {

  public enum GenericFunctionStorageClass {
    ShowfileStorage,
    ClearOnlyShowfileStorage,
    ConsoleStorage,
    NoStorage,
    SnapshotStorage,
    /// <summary>
    /// A floating point snapshot function where the difference (same as minus)
    /// operator is implemented as one would normally expect to apply a change to
    /// an already-loaded value.
    /// e.g.sizes (delays), window sizes, treble attenuation vs bass attenuation
    /// </summary>
    OffsetRealSnapshotStorage,
    /// <summary>
    /// A floating point snapshot function where the difference (minus) operator
    /// represents "difference from base level expressed as a dB multiplication factor
    /// rather than an offset"
    /// e.g.level controls (gain, attenuation, panning, mix controls, power amp controls)
    /// </summary>
    FactorRealSnapshotStorage,
    MementoFileStorage,
    ClearOnlyMementoFileStorage,
    // Names callers in other parts use.
    MementoFile = MementoFileStorage,
    Volatile = NoStorage,
    // Used by 013: its coefficient switches keep no value, so they start cleared each time.
    FixedClearAtStartup = NoStorage,
    // Used by 033: values the unit reports (sample rate, clock) are read from it, not stored;
    // talkback starts off at each start; user settings of inputs, monitor and outputs are stored.
    ProductData = NoStorage,
    TalkbackStorage = NoStorage,
    InstrumentController = MementoFileStorage,
    InputModeController = MementoFileStorage,
    Preset = MementoFileStorage,
    ProductAndFactoryDefaults = MementoFileStorage
  }

  public enum GenericFunctionGroupingClass {
    BoolRelativeGrouping,
    OffsetRelativeGrouping,
    FactorRelativeGrouping,
    LinkToGrouping,
    NoGrouping,
    /// <summary>
    /// "Master" is our computer, "Slave" hardware must be actuated to suspend
    /// conflicting control (i.e. a physical motor fader).
    /// </summary>
    NoGroupingMasterSlave,
    /// <summary>
    /// The adding relative grouping that fits the function: bool relative for a bool
    /// function, offset relative for a real one.
    /// </summary>
    AutoAdd
  }

  public enum GenericGroupingPurpose {
    Normal = 0,
    FormatLocked = 1,
    // Names callers in 033 use: each builds its format-locked grouping for one of these, and
    // its ordinary grouping for the others.
    FormatLocking = FormatLocked,
    Format = FormatLocked,
    FormatInstance = FormatLocked,
    FunctionRecreation = FormatLocked,
    GroupingAwareFormatting = FormatLocked,
    SnapshotRecall = FormatLocked,
    Preset = Normal,
    GenericFunction = Normal
  }

  public interface IHasReplaceableGenericGrouping {
    GenericGrouping BuildGenericGrouping(GenericGroupingPurpose groupingPurpose = GenericGroupingPurpose.Normal);
  }

  public enum GenericStorageProjectItemType {
    Misc,
    // Names callers in 013 and 041 use for the ordinary kind.
    Normal = Misc,
    Unknown = Misc,
    MuteGroup,
    Fader,
    Meter,
    Solo,
    PathProcessing,
    LegacyBeforeLoad,
    LegacyLoadOnly,
    PanningSetup,
    Monitoring,
    ProductionAutomation,
    AfvControl,
    DawControl,
    DynamicAutomation
  }
  public interface ISnapshotCrossfadeCollection {

    void Add(AssignerRegularity regularity, int regular, AutoSection section,
      ISnapshottable snapshottable, 
      TransitionStyle transitionStyle);

    void FireAll(AssignerRegularity regularity, int regular, AutoSection section, 
      TransitionStyle transitionStyle,
      double percent);
  }

  public enum TransitionStyle {
    SwitchAt,
    PercentageFade
  }

  public interface IMementoFileStorageProvider {
    MementoFileStorage GetMementoFileStorage(FileStorageFileId fileId, FileStorageCategory category);
  }

  /// <summary>
  /// Mode a snapshot is using to match a filter setup
  /// Store mode applies when matching desired ISnapshot<C>s on storage of mementos
  /// Recall mode applies when matching desired ISnapshot<C>s on recall of mementos
  /// </summary>
  public enum FilterSetMode {
    Store,
    Recall,
    Both
  }

  public enum StoreMode {
    StoreNew,               /* clear edit state and store only those items on current motor positions*/
    StoreNewAll,            /* clear edit state and store all items on current motor positions*/
    StoreNewCurrent,        /* leave edit mode and store only those items as set by pendingChanges*/
    StoreUpdateCurrent,     /* update current values to all current snapshot items */
    StoreChangesFromCurrent,/* store all changes from current snapshot onward */
    StoreModifyAbs,         /* modify absolute changes from current snapshot onward*/
    StoreModifyRel,         /* modify relative changes from current snapshot onward*/
    StoreModifyCurAbs       /* leave edit mode and store items as set by pendingChanges modifying
                               current snapshot items directly */
  }

  /// <summary>
  /// IgnoreListHandling stops protobuf-net from serialising implementations as plain lists, even
  /// though they hold collections of mementos.
  /// </summary>
  [ProtoBuf.ProtoContract(IgnoreListHandling = true)]
  public interface ISnapshot : ICloneable {
    void Add(ISnapshotMemento memento);
    void RollUp(ISnapshot rollSnap, ISnapshotFilter snapFilt,
      SnapshotFilterArgs filterArgs, bool excludeRegular, bool combineMode);
    ISnapshotMemento FindWithSameIdentity(ISnapshotMemento memento,
      bool excludeRegular);
    // pending list is now an ISnapshot.
    void AddList(IEnumerable<ISnapshotMemento> mementoes);
    void RemoveList(IEnumerable<ISnapshotMemento> mementoes);
    void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch);
  }

  public enum UpgradeDowngrade {
    Upgrade,
    Downgrade
  }

  /// <summary>
  /// Interface which grants support for an automation format upgrader or downgrader subclass to be truly
  /// independent from the automation section implementing it and to not be a static.
  /// 
  /// Upgraders and downgraders of automation are implemented inline within each ISnapshottable which supports
  /// storage.
  /// 
  /// In order to allow the static upgraders and downgraders to run off-disk and/or serve more than one
  /// version we pass down the automationVersion via the delegating chain of memento implementations on
  /// each of the sections.
  /// 
  /// This grants the static instances freedom to cleverly handle different formats or being entirely
  /// general.  You may well get upgrades with no memento changes needed.
  /// </summary>
  public interface ISnapshotStorageGenericStorageUpgrader {
    void UpgradeStarts(ISnapshot snapshot);
    void UpgradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);
    void UpgradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }

  /// <summary>
  /// Interface which grants support for an automation format upgrader or downgrader subclass to be truly
  /// independent from the automation section implementing it and to not be a static.
  /// 
  /// Upgraders and downgraders of automation are implemented inline within each ISnapshottable which supports
  /// storage.
  /// 
  /// In order to allow the static upgraders and downgraders to run off-disk and/or serve more than one
  /// version we pass down the automationVersion via the delegating chain of memento implementations on
  /// each of the sections.
  /// 
  /// This grants the static instances freedom to cleverly handle different formats or being entirely
  /// general.  You may well get upgrades with no memento changes needed.
  /// </summary>
  public interface ISnapshotStorageGenericStorageDowngrader {
    void DowngradeStarts(ISnapshot snapshot);
    void DowngradeMemento(ISnapshot snapshot, int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);
    void DowngradeEnds(ISnapshot snapshot, int automationVersion, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }

  /// <summary>
  /// The genericized portion of the upgraders is done here; when we call UpgradeMemento() we will pass it
  /// on to the implementation tied to the supporting SpecificSnapshotGenericStorage instance that the
  /// Memento contains.  We likewise logically group calls to UpgradeStarts() and UpgradeEnds().
  /// </summary>
  public interface ISnapshotStorageGenericStorageUpgraderElement {
    void UpgradeMemento(int automationVerion,  SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);
    void UpgradeComplete(int automationVerion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }

  /// <summary>
  /// The genericized portion of the upgraders is done here; when we call UpgradeMemento() we will pass it
  /// on to the implementation tied to the supporting SpecificSnapshotGenericStorage instance that the
  /// Memento contains.  We likewise logically group calls to UpgradeStarts() and UpgradeEnds().
  /// </summary>
  public interface ISnapshotStorageGenericStorageDowngraderElement {
    void DowngradeMemento(int automationVersion, SnapshotStorageGenericStorage.SnapshotGenericStorageMemento memento);
    void DowngradeComplete(int automationVersion, ISnapshot snapshot, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);
  }

  [ProtoBuf.ProtoContract]
  public interface ISnapshotMemento : ICloneable {

    void InjectIncoming();
    void SetCurrentMemento();
    void ClearSnapshottablesCurrentMemento();
    // Don't retake a cache as master.  This is how you set snaps recalled to master tracking
    // not cache behaviour.
    void Reconnect(bool tryReconnectSlaves);
    // old format blossoms into multiple mementos with one instance of "this" memento replaced with new 
    // memname all with all functions inside "this" reconnected as valid master & slave caches following
    // grouping rules alike live operation.
    void ReconnectToThis(int regular, AssignerRegularity regularity, bool warningNotExpected = true);
    // load snap from source with oldformat. "this" reconnected to every memento therein. It is passed
    // to target after convert
    void UpgradeDowngrade(ISnapshot snapshot, int automationVersion, UpgradeDowngrade upgradeDowngrade, List<UpgradeDowngradeMetadata> upgradeDowngradeMetadata);

    void InjectForEdit();
    void ClearEditMemento();

    // two distinct phase of merge ... first ... run all the incoming
    void MergeChanges(ISnapshot mergeSnapshot, ISnapshotFilter filter, StoreMode storeMode);

    // second ... and then this func is run once for every changed memento
    bool SameIdentity(ISnapshotMemento memento, bool excludeRegular);
    bool SameIdentityAndValue(ISnapshotMemento memento, string diagPreamble = null);

    int VisitorId { get; set; }

    void RollModify(ISnapshotMemento rollMem, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs,
      bool combineMode);
    ISnapshotMemento RollAdd(ISnapshot snapshot, ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs,
      bool combineMode);
    bool RollRemove(ISnapshotFilter snapFilt, SnapshotFilterArgs filterArgs);
    void Show(string preamble);
    void FireEditMemento();
    void RemoveAllMementosWhichMatchThisMementosIdentity(ISnapshotMemento mementoToMatch);
    void MementoGoing();

    // Used from subtractmem - returns number of purged items
    int PurgeDuplicates();
    /// <summary>
    /// Like PurgeDuplicates, these return the number of items removed.
    /// </summary>
    int PurgeDefaultValues();
    int PurgeInvalidMementos();

    bool IsInvalid();
    bool IsDefaultValue();
    void Subtract(ISnapshotMemento subtractMemento, string diagPremable = null);
    void ForEveryMemento(Action<ISnapshotMemento> callback);
  }

  public interface ISnapshottable {
    event EventHandler UserInput;

    void ClearCurrentMemento();
    void ClearEditMemento();
    void FireEditMemento();
    void StoreInSnapshot(ISnapshot snapShot, StoreMode storeMode, ISnapshotFilter filter);
    void PrepareForFire(int threadId);
    void Fire();
    void FirePercentage(double percentage);
    void FireToCrossfade(ISnapshotCrossfadeCollection crossfadeCollection, SnapshotFilterArgs filterArgs);
    void PendingChanges(ref bool changes, ISnapshotFilter filter,
      PendingChangesMode changesMode);
    void SetFilter(ISnapshotFilter snapFilt, FilterSetMode setMode, SnapshotFilterArgs filtArgs);
  }

  public enum PendingChangesMode {
    FromDefault,
    FromCurrentSnapshot
  }

  public interface ISnapshotFilter {
    event Action FilterChanged;
    event Action DisplayChanged;
    bool Store(int regular, AssignerRegularity regularity, AutoSection autoSection);
    bool Recall(int regular, AssignerRegularity regularity, AutoSection autoSection);
    bool InquiredOf(AssignerRegularity regularity, AutoSection autoSection);
    bool SectionHidden(AutoSection autoSection);
    void SetSectionStore(AutoSection autoSection, bool? store);
    void SetSectionRecall(AutoSection autoSection, bool? recall);
    void SetRegularitySectionStore(AssignerRegularity regularity, AutoSection autoSection, bool? store);
    void SetRegularitySectionRecall(AssignerRegularity regularity, AutoSection autoSection, bool? recall);
    void Reset();
  }

  public interface IScalesRealFunctionValues {
    /// <summary>
    /// This function scales the original difference in values to obtain a new value.
    /// Used to implement things like all fader levels scaling together.
    /// An offset is done in dB, a Factor is a multiplier.
    /// </summary>
    double ScaleValue(
      double originalStartValue, double originalEndValue,
      double scaleFraction = 1.0, double? newStartValue = null);

    /// <summary>
    /// Sometimes(Cache functions) we want the glide to use a different value to
    /// that requested by the (slave) function, for instance BypassIn may glide
    /// from the caches last Value rather than the function's previously requested
    /// value.  To support this such AssignerFunctions can pass their actual 
    /// "tunnel" back to the GenericReal parent via GetGlideInitialValue.  Outside
    /// of cache only the slave is there, for cache, handover is from a different
    /// control
    /// </summary>
    void GetGlideInitialAndFinalValues(
      double startValue, double endValue,
      out double glideInitialValue, out double glideFinalValue);

  }

  public interface ISnapshottableGridReceiver {
    event Action GridChanged;
  }

  public interface ICanRequestAutoNullAsSlave {
    bool AutoNullToCancelMasterChanges { get; }
  }

  public interface IGenericStorageAutomator {

    bool RegularityShouldBeAutomatedByDefault(AssignerRegularity regularity);

    bool AutoSectionShouldBeAutomatedByDefault(AutoSection autoSection);

    IAutomatedEntity BuildAutomatedEntity(SnapshotStorageGenericStorage snapshotStorageGenericStorage);

    int? PlaybackThreadId { get; }
  }

  public interface IAppliesValidity {
    // At some point we might want to exercise finer control
    void ApplyExternalValidity(bool valid);

    // Alternative, will do for now
    void ApplyExternalValidity(
      InputValidity? inputValidity = null, OutputValidity? outputValidity = null);
  }

  public enum FunctionNewValueOrigin {

    /// <summary>
    /// Ask console functions in dawracer which call directly into console functions, and
    /// not the genericly implemented functions.  Since there is no connection it assumes
    /// injectfinal is A-OK as a default and doesn't matter.
    /// </summary>
    Unknown,
    SnapshotRecall,
    DynamicAutomationPlayback,
    // Origins callers in 013 and 036 name: a value from the unit itself, and one set by the user.
    Local,
    User,
    Other = Unknown
  }

  public interface IAutomatedEntity {

    // This is to set injectFinal in in/out automator where origin is written
    void AddEvent(ValueEventArgs value, bool alwaysEnterWrite = false);

    void EnterReplay();

    void EnterWrite();

    bool InWrite();

    bool WriteOnTouchCurrentlyActive();

    bool SnapModeCurrentlyActive();
  }

  public interface IHasActionLinkableFunctions {

    IEnumerable<GenericAssignerFunction> ActionLinkableFunctions { get; }
  }

  public interface IHasMasterLevelGroupLockout {
    MasterLevelGroupLockout MasterLevelGroupLockout { get; }
  }

  public interface IActionLinkable {

    GenericAssignerFunction LinkedPartner { get; set; }

  }
}
