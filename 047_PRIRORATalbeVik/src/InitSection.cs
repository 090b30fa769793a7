/*
 * Composes initialisation steps into a tree. Each section keeps an ordered list of child steps,
 * which may be other sections, plus an optional final step. PerformInit runs the children in list
 * order, either on the calling thread or on a thread-pool task, and then runs the final step even
 * when a child throws. Steps are placed relative to others by name or by reference, GetInitSection
 * finds nested sections by name, and Print writes the tree with four spaces of indent per level.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Threading.Tasks;
using PRIRORA.UtilsLib;

namespace PRIRORA.TalbeVik
{
    public class InitSection : IPerformsInit
    {
        public string Name { get; }
        public bool OnSeparateThread { get; }

        /// <summary>
        /// List order is execution order.
        /// </summary>
        readonly LinkedList<IPerformsInit> m_initEntries = new LinkedList<IPerformsInit>();
        /// <summary>
        /// The final step is kept outside the list, so nothing added through the Add methods can
        /// run after it.
        /// </summary>
        IPerformsInit m_finalInitEntry;

        public InitSection(string name, bool onSeparateThread = false)
        {
            Name = name;
            OnSeparateThread = onSeparateThread;
        }

        public void AddBefore(string nextEntryName, IPerformsInit entry)
        {
            // Matches the first entry with that name, so when names are duplicated the insertion
            // happens next to the earliest one.
            var node = m_initEntries.FindByName(nextEntryName);

            if (node != null)
            {
                m_initEntries.AddBefore(node, entry);
            }
            else
            {
                // When the name is not found, the entry is not inserted.
                PriroraAssert.Assert(false, "Could not find entry with name '" + nextEntryName + "' to add before.");
            }
        }

        public void AddBefore(IPerformsInit nextEntry, IPerformsInit entry)
        {
            // LinkedList.Find compares with Equals and takes the first match.
            var node = m_initEntries.Find(nextEntry);

            if (node != null)
            {
                m_initEntries.AddBefore(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, $"Could not find entry '{nextEntry}' to add before.");
            }
        }

        public void AddAfter(string prevEntryName, IPerformsInit entry)
        {
            var node = m_initEntries.FindByName(prevEntryName);

            if (node != null)
            {
                m_initEntries.AddAfter(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, "Could not find entry with name '" + prevEntryName + "' to add after.");
            }
        }

        public void AddAfter(IPerformsInit prevEntry, IPerformsInit entry)
        {
            var node = m_initEntries.Find(prevEntry);

            if (node != null)
            {
                m_initEntries.AddAfter(node, entry);
            }
            else
            {
                PriroraAssert.Assert(false, $"Could not find entry '{prevEntry}' to add after.");
            }
        }

        public void AddFirst(IPerformsInit entry)
        {
            m_initEntries.AddFirst(entry);
        }

        public void AddLast(IPerformsInit entry)
        {
            m_initEntries.AddLast(entry);
        }

        public void AddFinal(IPerformsInit entry)
        {
            // Once past the assertion, the new entry replaces the previous final entry.
            if (m_finalInitEntry != null)
            {
                PriroraAssert.Assert(false, "Already have a final entry of '" + m_finalInitEntry.Name + "'.");
            }

            m_finalInitEntry = entry;
        }

        public InitSection GetInitSection(string name)
        {
            // Depth-first search over nested sections only: a child section is checked before its
            // own children and before later siblings, and final entries and this section itself
            // are never matched.
            foreach (var section in m_initEntries.OfType<InitSection>())
            {
                if (section.Name == name)
                {
                    return section;
                }

                var descendant = section.GetInitSection(name);
                if (descendant != null)
                {
                    return descendant;
                }
            }

            return null;
        }

        public void PerformInit(InitParameters parameters)
        {
            // The task is not awaited, so the caller moves on to its next step at once and any
            // exception stays in the task; InitEventSignal and InitEventWait pairs can order work
            // across threads.
            if (OnSeparateThread)
            {
                Task.Run(() =>
                {
                    try
                    {
                        ThreadManager.AddAndSetDebugName("InitSection: " + Name);
                        PerformInitImpl(parameters);
                    }
                    finally
                    {
                        ThreadManager.ClearDebugName();
                    }
                });
            }
            else
            {
                PerformInitImpl(parameters);
            }
        }

        void PerformInitImpl(InitParameters initParameters)
        {
            try
            {
                PerformAllInit(initParameters);
            }
            catch (Exception e)
            {
                PriroraAssert.Assert(false, $"InitSection '{Name}': Initialisation failed with {e}");
                // ReSharper disable once RedundantCatchClause - it's not redundant because it allows us to put a debug breakpoint in the catch
                throw;
            }
            finally
            {
                try
                {
                    // Runs whether or not a child threw; an exception thrown here replaces one
                    // that is already propagating.
                    m_finalInitEntry?.PerformInit(initParameters);
                }
                catch (Exception e)
                {
                    PriroraAssert.Assert(false, $"InitSection '{Name}': Initialisation finally failed with {e}");
                    // ReSharper disable once RedundantCatchClause - it's not redundant because it allows us to put a debug breakpoint in the catch
                    throw;
                }
            }
        }

        public void Print(StringBuilder stringBuilder, string prefix = "")
        {
            // For a section "Boot" on its own thread this gives "Boot (on separate thread):", its
            // children indented four spaces, and then "Boot finally:" above the final step.
            stringBuilder.Append(prefix).Append(Name).Append(OnSeparateThread ? " (on separate thread)" : "").AppendLine(":");
            var subsidiaryPrefix = prefix + "    ";

            foreach (var entry in m_initEntries)
            {
                entry.Print(stringBuilder, subsidiaryPrefix);
            }

            if (m_finalInitEntry != null)
            {
                stringBuilder.Append(prefix).Append(Name).AppendLine(" finally:");
                m_finalInitEntry.Print(stringBuilder, subsidiaryPrefix);
            }
        }

        void PerformAllInit(InitParameters parameters)
        {
            // A step that throws ends the loop, so later steps in this section are skipped.
            foreach (var step in m_initEntries)
            {
                step.PerformInit(parameters);
            }
        }
    }

    static class InitLinkedListHelper
    {
        /// <summary>
        /// Scans linearly from the head and returns the first node whose step has that name, or
        /// null.
        /// </summary>
        public static LinkedListNode<IPerformsInit> FindByName(this LinkedList<IPerformsInit> initList, string name)
        {
            for (var node = initList.First; node != null; node = node.Next)
            {
                if (node.Value.Name == name)
                {
                    return node;
                }
            }
            return null;
        }
    }
}
