using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using PRIRORA.NetworkTypes;
using PRIRORA.Severity;
using PRIRORA.UtilsLib;

namespace PRIRORA.GenericFunctionLib {
   /// <summary>
   /// Simple GenericGroup that may have masters and may be a master
   /// for others.  
   /// </summary>
   public abstract class MasterSlaveGenericGrouping : GenericGrouping {
      /// <summary>
      /// Add and Remove set the sign of the auto-null adjustment that a derived class applies when
      /// a master is linked or unlinked.
      /// </summary>
      public enum GroupingAction { Add, Remove };

      /// <summary>
      /// Shared by all derived groupings, so their trace output all appears under this one source
      /// name.
      /// </summary>
      protected static readonly SeverityTraceSource s_trace = new SeverityTraceSource("MasterSlaveGenericGrouping");

      /// <summary>
      /// Stays null until a master is added, and is reset to null when the last master is removed,
      /// so null means no masters.
      /// </summary>
      private HashSet<MasterData> m_masters = null; //master display values when last grouped
      /// <summary>
      /// Null while nothing is slaved to this function; RemoveSlave nulls it again when the last
      /// slave leaves.
      /// </summary>
      private HashSet<GenericFunction> m_slaveFunctions = null; //this is the list of slaves that are grouped to us
      /// <summary>
      /// One shared empty list is returned for every empty result, so callers must not modify the
      /// lists returned by the getters.
      /// </summary>
      private readonly static List<GenericFunction> s_emptyGenericFunctionList = new List<GenericFunction>();
      private readonly bool m_linkUngroupedToMaster; //link ungrouped values to master rather than show init values
      private readonly bool m_allowMultipleMasters; //if true, allow multiple master functions (must be supported by derived classes)
      /// <summary>
      /// While set, FindUngroupedVal, ProcessGrouping and ApplyUndisplayedVcaGrouping treat this
      /// function as ungrouped, but the master links are kept.
      /// </summary>
      private bool m_suspendAsSlave; //if true, ignore masters both when receiving and providing outputs 

      /// <summary>
      /// A single static lock covers every grouping instance, because adding a master changes the
      /// state of both the slave and the master.
      /// </summary>
      protected static readonly object s_groupingLock = new object(); //Lock to protect grouping data
      protected abstract NetworkTypes.ValueEventArgs GetUngroupedValue(NetworkTypes.ValueEventArgs masterDisplayVal, NetworkTypes.ValueEventArgs masterDisplayValWhenGrouped, NetworkTypes.ValueEventArgs desiredDisplayVal, bool respectLockout);
      protected abstract NetworkTypes.ValueEventArgs GetDisplayValue(NetworkTypes.ValueEventArgs masterDisplayVal, NetworkTypes.ValueEventArgs masterDisplayValWhenGrouped, NetworkTypes.ValueEventArgs preGroupingVal);

      /// <summary>
      /// Will allow multiple grouping masters
      /// </summary>
      public bool AllowMultipleMasters { get { return m_allowMultipleMasters; } }

      /// <summary>
      /// Suspend as slave will ignore grouping with master
      /// If suspended, no updates are triggered by master's value change events.
      /// Note that will cause master grouping to restart, so may result in changes to slave.
      /// </summary>
      public bool SuspendAsSlave { get { return m_suspendAsSlave; } }

      /// <summary>
      /// Derived classes pick whether several masters are allowed, and whether a slave copies its
      /// master's ungrouped value instead of reverting to its init value.
      /// </summary>
      protected MasterSlaveGenericGrouping(GenericFunction genericFunction, bool allowMultipleMasters = true, bool linkUngroupedToMaster = false)
          : base(genericFunction) {
         m_allowMultipleMasters = allowMultipleMasters;
         m_linkUngroupedToMaster = linkUngroupedToMaster;
      }

      /// <summary>
      /// Returns an empty list if no master
      /// </summary>
      public IReadOnlyList<GenericFunction> GetMasterFunctions() {
         List<GenericFunction> masterFunctions;
         lock (s_groupingLock) {
            // The list is copied inside the lock so that callers can enumerate it while masters
            // are added or removed on other threads.
            masterFunctions = (m_masters == null
                    ? s_emptyGenericFunctionList
                    : m_masters.Select(curMasterData => curMasterData.MasterGenericFunction).ToList());
         }
         PriroraAssert.Assert(masterFunctions != null);
         return masterFunctions;
      }

      /// <summary>
      /// Returns an empty list if no slaves
      /// </summary>
      public IReadOnlyList<GenericFunction> GetSlaveFunctions() {
         List<GenericFunction> slaveFunctions;
         lock (s_groupingLock) {
            slaveFunctions = (m_slaveFunctions == null
                    ? s_emptyGenericFunctionList
                    : new List<GenericFunction>(m_slaveFunctions));
         }
         PriroraAssert.Assert(slaveFunctions != null);
         return slaveFunctions;
      }

      /// <summary>
      /// Adds a grouping master to this function and registers this function as the master's slave.
      /// </summary>
      /// <param name="newMaster"></param>
      /// <param name="preserveValue">True if slave should preserve value</param>
      /// <param name="moreMasterChangesToFollow">If this is a command to make multiple changes, set to true to ignore all but the last change</param>
      public void AddMaster(GenericFunction newMaster, bool preserveValue = false, bool moreMasterChangesToFollow = false) {
         PriroraAssert.Assert(newMaster != null);

         lock (s_groupingLock) {
            if (m_masters == null) {
               m_masters = new HashSet<MasterData>();
            }

            // A second master on a single-master grouping is only traced; nothing changes and the
            // master's slave list is left alone.
            if (!m_allowMultipleMasters && m_masters.Count > 0) {
               s_trace.TraceEvent(TraceEventType.Error, 0, "Attempt to add grouping master to {0}, but it already has a master and is only allowed one.", GenericFunction);
            } else {
               NetworkTypes.ValueEventArgs masterDisplayValWhenGrouped;
               if (preserveValue) {
                  //Record the master's display value as entered.
                  masterDisplayValWhenGrouped = newMaster.CurrentDisplayValue;
                  // With preserveValue set, derived classes may shift the slave's ungrouped value
                  // (auto-null) so that the slave's output does not jump when it is grouped.
                  NetworkTypes.ValueEventArgs slaveUngroupedValueRequired = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Add, newMaster.CurrentValue, GenericFunction.CurrentUngroupedValue);
                  if (slaveUngroupedValueRequired != null) {
                     GenericFunction.ForceStoreUngroupedValue(slaveUngroupedValueRequired);
                  }
               } else {
                  // Without preserveValue the master's init value is the reference, so whatever
                  // offset the master has from its init value is applied to the slave straight
                  // away.
                  masterDisplayValWhenGrouped = newMaster.InitValue;
                  if (m_linkUngroupedToMaster && !m_suspendAsSlave) {
                     GenericFunction.ForceStoreUngroupedValue(newMaster.CurrentUngroupedValue);
                  } else {
                     GenericFunction.SetUngroupedValue(GenericFunction.InitValue, true, FunctionNewValueOrigin.Unknown);
                  }
               }

               // The slave records the master and the master records the slave inside the same
               // lock, so both sides always change together.
               m_masters.Add(new MasterData(masterDisplayValWhenGrouped, newMaster));
               ((MasterSlaveGenericGrouping)newMaster.GenericGrouping).AddSlave(this.GenericFunction);
            }
         }

         // Grouping is processed outside the lock because ProcessGrouping takes the lock itself
         // and then recurses into slaves.
         ProcessGrouping(this.GenericFunction.CurrentUngroupedValue);

         // Overrides run after the new value has been processed, so they see the grouped result.
         MasterAdded(newMaster, moreMasterChangesToFollow);
      }

      /// <summary>
      /// Remove the given master, master function, or all masters if null passed.
      /// </summary>
      /// <param name="masterFunction"></param>
      /// <param name="moreMasterChangesToFollow">If this is a command to make multiple changes, set to true to ignore all but the last change</param>
      public void RemoveMaster(GenericFunction masterFunction = null, bool moreMasterChangesToFollow = false) {
         // Collected first because removing items from m_masters while enumerating it would throw.
         List<MasterData> mastersToRemove = new List<MasterData>();

         lock (s_groupingLock) {
            if (m_masters != null) {
               //compile list of masters to remove (so we don't modify m_masters while iterating it)
               foreach (MasterData curMasterData in m_masters) {
                  if (masterFunction == null || masterFunction == curMasterData.MasterGenericFunction) {
                     mastersToRemove.Add(curMasterData);
                  }
               }

               //process removal
               foreach (MasterData curMasterData in mastersToRemove) {
                  GenericFunction curMasterGenericFunction = curMasterData.MasterGenericFunction;
                  // Auto-null runs before the link is removed, while the master's value still
                  // applies, so the slave's output can stay where it was.
                  NetworkTypes.ValueEventArgs slaveUngroupedValueRequired = SlaveUngroupedValueRequiredByGroupChange(GroupingAction.Remove, curMasterGenericFunction.CurrentValue, GenericFunction.CurrentUngroupedValue);
                  if (slaveUngroupedValueRequired != null) {
                     GenericFunction.ForceStoreUngroupedValue(slaveUngroupedValueRequired);
                  }

                  (curMasterGenericFunction.GenericGrouping as MasterSlaveGenericGrouping).RemoveSlave(GenericFunction);
                  m_masters.Remove(curMasterData);
               }

               if (m_masters.Count == 0) {
                  m_masters = null;
               }
            }
         }

         ProcessGrouping(GenericFunction.CurrentUngroupedValue);

         //call all our overrides
         foreach (MasterData curMasterData in mastersToRemove) {
            // Overrides run once per removed master, after the lock has been released and the
            // values reprocessed.
            MasterRemoved(curMasterData.MasterGenericFunction, moreMasterChangesToFollow);
         }
      }

      protected virtual void MasterAdded(GenericFunction newMaster, bool moreMasterChangesToFollow = false) { }
      protected virtual void MasterRemoved(GenericFunction masterRemoved, bool moreMasterChangesToFollow = false) { }

      /// <summary>
      /// Add a GenericFunction that has declared this function grouping as its master
      /// </summary>
      /// <param name="newSlave">New slave</param>
      private void AddSlave(GenericFunction newSlave) {
         PriroraAssert.Assert(newSlave != null);

         // The null check and the allocation happen outside the lock. Only AddMaster calls this,
         // and it already holds the lock, which is re-entrant.
         if (m_slaveFunctions == null) {
            m_slaveFunctions = new HashSet<GenericFunction>();
         }
         lock (s_groupingLock) {
            m_slaveFunctions.Add(newSlave);
         }
      }

      /// <summary>
      /// Remove the given slave from this group.  Do nothing if not a slave
      /// </summary>
      /// <param name="slave"></param>
      private void RemoveSlave(GenericFunction slave) {
         PriroraAssert.Assert(slave != null);

         lock (s_groupingLock) {
            if (m_slaveFunctions != null) {
               m_slaveFunctions.Remove(slave);

               if (m_slaveFunctions.Count == 0) {
                  m_slaveFunctions = null;
               }
            }
         }
      }

      public void SetSuspendAsSlave(bool suspend) {
         // The previous value is read outside the lock and compared afterwards, so regrouping only
         // happens on an actual change.
         bool prevSuspended = m_suspendAsSlave;
         lock (s_groupingLock) {
            m_suspendAsSlave = suspend;
         }

         if (m_suspendAsSlave != prevSuspended) {
            //changed our slave state; update
            ProcessGrouping(GenericFunction.CurrentUngroupedValue);
         }
      }

      /// <summary>
      /// Will return the ungrouped value of this GenericFunction given the grouped value and all masters, or null if unable (eg, blocked by lockout)
      /// </summary>
      /// <param name="desiredDisplayVal">Desired display value.  If returns null, request rejected.</param>
      /// <param name="respectLockout">If true, return null if (eg) blocked by lockout</param>
      /// <returns>Ungrouped value given all masters (or null if unable, eg blocked by lockout)</returns>
      public sealed override NetworkTypes.ValueEventArgs FindUngroupedVal(NetworkTypes.ValueEventArgs desiredDisplayVal, bool respectLockout = true) {
         PriroraAssert.Assert(desiredDisplayVal != null);

         // Each master's transform is undone in turn, using the result from the previous master. A
         // null from any master (lockout) rejects the whole request.
         NetworkTypes.ValueEventArgs ungroupedValToReturn = desiredDisplayVal; //if no master, or we're suspended
         lock (s_groupingLock) {
            if ((!m_suspendAsSlave) && m_masters != null)
            {
               foreach (MasterData curMasterData in m_masters) {
                  ungroupedValToReturn = GetUngroupedValue(curMasterData.MasterGenericFunction.CurrentDisplayValue, curMasterData.MasterDisplayValWhenGrouped, ungroupedValToReturn, respectLockout);
                  if (ungroupedValToReturn == null)
                     break;
               }
            }
         }
         return ungroupedValToReturn;
      }

      /// <summary>
      /// Computes ungrouped Gf Group's new grouped output based on new ungrouped input.  Updates dependencies as necessary.
      /// Will always update ungrouped value (including update on our GenericFunction object).
      /// Note that UngroupedValue(slave) doesn't affect GroupedValue(master)
      /// </summary>
      /// <param name="ungroupedVal"></param>
      public sealed override void ProcessGrouping(NetworkTypes.ValueEventArgs ungroupedVal) {
         //Display value is the ungrouped value passed through each master's grouping

         //Update slave's display value
         NetworkTypes.ValueEventArgs newDisplayValue = ungroupedVal;

         // Each master's grouping is applied in turn. HashSet order is not defined, so the result
         // is only order-independent when the transforms commute (for example offsets).
         lock (s_groupingLock) {
            if (!m_suspendAsSlave && m_masters != null) {
               foreach (MasterData curMasterData in m_masters) {
                  newDisplayValue = GetDisplayValue(curMasterData.MasterGenericFunction.CurrentDisplayValue, curMasterData.MasterDisplayValWhenGrouped, newDisplayValue);
               }
            } 
         }

         //update grouped output value
         GenericFunction.Modify(newDisplayValue);

         // The slaves are copied to an array inside the lock so they can be processed recursively
         // after it is released.
         GenericFunction[] slavesToUpdate = null;
         lock (s_groupingLock) {
            //update all slaves
            if (m_slaveFunctions != null) {
               foreach (GenericFunction curSlaveFromFunction in this.m_slaveFunctions) {
                  MasterSlaveGenericGrouping slaveGrouping = (MasterSlaveGenericGrouping)curSlaveFromFunction.GenericGrouping;

                  if (slaveGrouping.m_linkUngroupedToMaster && !slaveGrouping.m_suspendAsSlave) {
                     //Push out our ungrouped value as slave's ungrouped value
                     curSlaveFromFunction.ForceStoreUngroupedValue(ungroupedVal);
                  }

                  // A touched slave, or one that asks for auto-null, has its ungrouped value
                  // recomputed here with lockout ignored, so the master change cancels out and the
                  // slave's display value stays the same.
                  if (curSlaveFromFunction.AssignedControlTouched || (curSlaveFromFunction as ICanRequestAutoNullAsSlave)?.AutoNullToCancelMasterChanges == true) {
                     //dealing with a touched channel or channel that can be automatically anulled through grouping process

                     if (!slaveGrouping.m_linkUngroupedToMaster && !slaveGrouping.m_suspendAsSlave) {
                        //slave isn't linked to master's ungrouped value, and slave isn't suspended
                        NetworkTypes.ValueEventArgs desiredDisplayVal = curSlaveFromFunction.CurrentDisplayValue;

                        //Store the ungrouped value that keeps the slave's current display value, cancelling master changes
                        NetworkTypes.ValueEventArgs requiredUngroupedVal = slaveGrouping.FindUngroupedVal(desiredDisplayVal, false);
                        if (requiredUngroupedVal != null) {
                           curSlaveFromFunction.ForceStoreUngroupedValue(requiredUngroupedVal);
                        }
                     }
                  }
               }

               // Recursive processing spreads changes down chains of slaves. A cycle of masters
               // would never end.
               slavesToUpdate = m_slaveFunctions.ToArray();
            }
         }

         if (slavesToUpdate != null) {
            foreach (GenericFunction curSlaveFromFunction in slavesToUpdate) {
               curSlaveFromFunction.GenericGrouping.ProcessGrouping(curSlaveFromFunction.CurrentUngroupedValue);
            }
         }
      }

      /// <summary>
      /// Applies the undisplayed VCA offsets of all masters (and their masters) to the given display value.
      /// </summary>
      /// <param name="displayVal">Display value in display node</param>
      /// <returns>Undisplayed value.</returns>
      public sealed override NetworkTypes.ValueEventArgs ApplyUndisplayedVcaGrouping(NetworkTypes.ValueEventArgs displayVal) {
         NetworkTypes.ValueEventArgs returnVal = displayVal;
         lock (s_groupingLock) {
            if ((!m_suspendAsSlave) && m_masters != null) {
               foreach (MasterData curMasterData in m_masters) {
                  GenericFunction curMasterGenericFunction = curMasterData.MasterGenericFunction;
                  NetworkTypes.ValueEventArgs masterAddedDisplayVal = AddUndisplayedVcaOffset(curMasterGenericFunction, returnVal);
                  // Recurses up through the master's own masters, so offsets from every ancestor
                  // are included.
                  returnVal = curMasterGenericFunction.GenericGrouping.ApplyUndisplayedVcaGrouping(masterAddedDisplayVal);
               }
            }
         }
         return returnVal;
      }

      internal override bool CheckSafeToDestroy() {
         // The two calls take the lock one after the other, so this is a snapshot that can be out
         // of date by the time it returns.
         return (GetMasterFunctions().Count == 0 && GetSlaveFunctions().Count == 0);
      }

      internal override void ConfigureSettingsToMatch(GenericGrouping sourceGenericGrouping) {
         // Does nothing unless the source grouping is also a MasterSlaveGenericGrouping.
         if ((sourceGenericGrouping as MasterSlaveGenericGrouping)?.SuspendAsSlave is bool suspend) {
            SetSuspendAsSlave(suspend);
         }
      }

      protected virtual NetworkTypes.ValueEventArgs AddUndisplayedVcaOffset(GenericFunction masterGenericFunction, NetworkTypes.ValueEventArgs displayVal) {
         return displayVal;
      }

      /// <summary>
      /// Null means the slave's ungrouped value stays unchanged when the group changes.
      /// </summary>
      protected virtual NetworkTypes.ValueEventArgs SlaveUngroupedValueRequiredByGroupChange(GroupingAction action, NetworkTypes.ValueEventArgs masterVal, NetworkTypes.ValueEventArgs slaveUngroupedVal) {
         return null;
      }

      /// <summary>
      /// Stores a master together with its display value as a reference, so relative groupings can
      /// work from how far the master has moved since then.
      /// </summary>
      class MasterData {
         private readonly NetworkTypes.ValueEventArgs m_masterDisplayValWhenGrouped; //value of master when grouped
         private readonly GenericFunction m_masterGenericFunction; //master

         public NetworkTypes.ValueEventArgs MasterDisplayValWhenGrouped { get { return m_masterDisplayValWhenGrouped; } }
         public GenericFunction MasterGenericFunction { get { return m_masterGenericFunction; } }

         public MasterData(NetworkTypes.ValueEventArgs masterDisplayVal, GenericFunction masterGenericFunction) {
            m_masterDisplayValWhenGrouped = masterDisplayVal;
            m_masterGenericFunction = masterGenericFunction;
         }
      }
   }
}
