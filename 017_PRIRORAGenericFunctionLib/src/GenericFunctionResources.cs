/*
 * Two static factories turn a storage or grouping enum value into a concrete object attached to
 * the given function. Both work the same way: a switch picks the class, some cases first check the
 * function's runtime type, and a result left null falls back to a no-op object after an error
 * trace. Callers therefore always get a usable object back, even for an enum value with no case or
 * a function of the wrong type. IntRealGenericFunction derives from RealGenericFunction, so it
 * passes the real-typed checks.
 */
using System.Diagnostics;
using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;
using PRIRORA.GenericFunctionLib;


namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// Unified building and access to the GenericStorage and GenericGrouping for a GenericFunction.
/// These method allow the storage and linking classes to be unified to a manageable number of
/// classes with differing requirements, avoiding duplication.
/// </summary>
//============================================================================
public static class GenericFunctionResources
{
    /// <summary>
    /// Used only to report enum and function combinations that neither factory can build.
    /// </summary>
    private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("GenericFunctionResources");

    /// <summary>
    /// Each optional parameter matters only to some cases: projectItemType to the two showfile
    /// cases, mementoFileStorageCategory and regularity to the two memento cases, and
    /// snapshotStorageAutoSection to the three snapshot cases. The other cases ignore them.
    /// </summary>
    public static GenericStorage MakeGenericStorage( GenericFunctionStorageClass storageClass
                                                   , GenericFunction parentGenericFunction
                                                   , AssignerRegularity regularity
                                                   , GenericStorageProjectItemType projectItemType     = GenericStorageProjectItemType.Misc
                                                   , FileStorageCategory mementoFileStorageCategory    = FileStorageCategory.RegularityFolder
                                                   , AutoSection snapshotStorageAutoSection            = AutoSection.Ungrouped
                                                   )
    {
        // Starts as null so that an unmatched enum value, or a case whose type check fails, falls
        // through to the fallback below.
        GenericStorage returnStorage = null;

        switch(storageClass)
        {
        case GenericFunctionStorageClass.ShowfileStorage:
                    returnStorage = new ShowfileStorageGenericStorage(parentGenericFunction, projectItemType);
                    break;
        case GenericFunctionStorageClass.ClearOnlyShowfileStorage:
                    returnStorage = new ClearOnlyShowfileStorageGenericStorage(parentGenericFunction, projectItemType);
                    break;
        case GenericFunctionStorageClass.ConsoleStorage:
                    returnStorage = new ConsoleStorageGenericStorage(parentGenericFunction);
                    break;
        case GenericFunctionStorageClass.NoStorage:
                    returnStorage = new NoGenericStorage(parentGenericFunction);
                    break;
        case GenericFunctionStorageClass.SnapshotStorage:
                    returnStorage = new SnapshotStorageGenericStorage(parentGenericFunction, snapshotStorageAutoSection);
                    break;
        case GenericFunctionStorageClass.OffsetRealSnapshotStorage:
                    // Offset snapshot storage needs a RealGenericFunction. For any other function
                    // type returnStorage stays null, so a bool function asking for it gets
                    // NoGenericStorage and an error trace.
                    if(parentGenericFunction is RealGenericFunction realGenericFunction)
                    {
                        returnStorage = new OffsetRealSnapshotStorageGenericStorage(realGenericFunction, snapshotStorageAutoSection);
                    }

                    break;
        case GenericFunctionStorageClass.FactorRealSnapshotStorage:
                    returnStorage = new FactorRealSnapshotStorageGenericStorage(parentGenericFunction as RealGenericFunction, snapshotStorageAutoSection);
                    break;
        case GenericFunctionStorageClass.MementoFileStorage:
                    returnStorage = new MementoFileStorageGenericStorage(parentGenericFunction, regularity, mementoFileStorageCategory);
                    break;
        case GenericFunctionStorageClass.ClearOnlyMementoFileStorage:
                    returnStorage = new ClearOnlyMementoFileStorageGenericStorage(parentGenericFunction, regularity, mementoFileStorageCategory);
                    break;
        }

        // Fallback: the failure is logged at error level and NoGenericStorage is returned, so the
        // caller never receives null.
        if (returnStorage == null)
        {
            s_trace.TraceEvent(TraceEventType.Error, 0, "MakeGenericStorage cannot create storage of type {0} for {1}", storageClass, parentGenericFunction);
            returnStorage = new NoGenericStorage(parentGenericFunction);
        }

        return returnStorage;
    }

    /// <summary>
    /// Generates <see cref="GenericGrouping"/> objects.
    /// </summary>
    /// <param name="groupingClass">Grouping to generate</param>
    /// <param name="parentGenericFunction">The <see cref="GenericFunction"/> to attach the new GenericGrouping to.</param>
    /// <returns>Generated <see cref="GenericGrouping"/> object</returns>
    public static GenericGrouping MakeGenericGrouping( GenericFunctionGroupingClass groupingClass
                                                     , GenericFunction parentGenericFunction
                                                     )
    {
        // Starts as null for the same reason as in MakeGenericStorage: every failed case ends up
        // at the NoGenericGrouping fallback.
        GenericGrouping returnGrouping = null;

        switch(groupingClass)
        {
        // Bool relative grouping is built only for a BoolGenericFunction; a real function asking
        // for it falls back to NoGenericGrouping.
        case GenericFunctionGroupingClass.BoolRelativeGrouping:
                    if (parentGenericFunction is BoolGenericFunction boolGenericFunction)
                    {
                        returnGrouping = new BoolRelativeMasterSlaveGenericGrouping(boolGenericFunction);
                    }

                    break;
        // The offset and factor relative groupings both need a RealGenericFunction.
        case GenericFunctionGroupingClass.OffsetRelativeGrouping:
                    if (parentGenericFunction is RealGenericFunction realGenericFunction)
                    {
                        returnGrouping = new OffsetRelativeMasterSlaveGenericGrouping(realGenericFunction);
                    }

                    break;
        case GenericFunctionGroupingClass.FactorRelativeGrouping:
                    if (parentGenericFunction is RealGenericFunction realGenericFunctionFactor)
                    {
                        returnGrouping = new FactorRelativeMasterSlaveGenericGrouping(realGenericFunctionFactor);
                    }
                    break;
        // These three cases take any GenericFunction, so they always produce a grouping.
        case GenericFunctionGroupingClass.LinkToGrouping:
                    returnGrouping = new LinkToMasterSlaveGenericGrouping(parentGenericFunction);
                    break;
        case GenericFunctionGroupingClass.NoGrouping:
                    returnGrouping = new NoGenericGrouping(parentGenericFunction);
                    break;
        case GenericFunctionGroupingClass.NoGroupingMasterSlave:
                    returnGrouping = new NoGroupingMasterSlaveGenericGrouping(parentGenericFunction);
                    break;
        // Chooses by runtime type, with bool checked first. A BoolGenericFunction gets bool
        // relative grouping and a RealGenericFunction gets offset grouping, never factor. Any
        // other type yields null and so NoGenericGrouping.
        case GenericFunctionGroupingClass.AutoAdd:
                    returnGrouping = parentGenericFunction is BoolGenericFunction autoBool ? new BoolRelativeMasterSlaveGenericGrouping(autoBool)
                        : parentGenericFunction is RealGenericFunction autoReal ? new OffsetRelativeMasterSlaveGenericGrouping(autoReal) : null;
                    break;


        }
        // Same fallback as for storage: log an error and return NoGenericGrouping instead of null.
        if (returnGrouping == null)
        {
            s_trace.TraceEvent( TraceEventType.Error, 0, "MakeGenericGrouping Cannot create grouping of type {0} for {1}", groupingClass, parentGenericFunction);
            returnGrouping = new NoGenericGrouping(parentGenericFunction);
        }

        return returnGrouping;
    }
}
}
