using System;
using System.Collections.Generic;
using PRIRORA.AssignerLib;
using PRIRORA.UtilsLib;


namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// A link group connects a Collection of GenericFunctions (via GenericAssignerFunctions) together.
/// The exact behaviour depends on the type of Generic functions and the GenericFunction method over ridden by the concrete class.
/// For example:
/// A GenericBooleanGroup means that all function linked together will be set to false or true 
/// when GenericBooleanFunction is called with the value true or false.
/// A GenericOffestGroup means that all functions linked together will be offset with a value to keep them in the defined relationship
/// when GenericOffsetFunction is called with a new value. 
/// 
/// Optionally construct a LinkGroup to <i>only</i> respond to <see cref="AssignerFunction"/> changes that originate from <code>inputOriginId</code>.
/// Typically this is used to respond to only changes that originate from GPIs, or slave inputs in a 1-to-many scenario.
/// </summary>
public class LinkGroup
{
    /// <summary>
    /// Only the first function touched in the group keeps driving the others; later touched ones
    /// are suspended.
    /// </summary>
    private GenericAssignerFunction m_firstTouchedFunction = null;
    private readonly HashSet<GenericAssignerFunction> m_linkedFunctions = new HashSet<GenericAssignerFunction>();
    private readonly HashSet<GenericAssignerFunction> m_touchedFunctions = new HashSet<GenericAssignerFunction>();
    private readonly object m_dataLock = new object();	// m_linkedFunctions/m_touchedFunctions are changed in main and can also be changed from a control update thread with no interlock.

    private readonly int? m_linkInputOriginId = null;


    public LinkGroup(int? inputOriginId = null)
    {
        m_linkInputOriginId = inputOriginId;
    }

    public bool LinkSuspended { get; set; }



    /// <summary>
    /// A null link origin accepts every input; otherwise the origins must match, so a null input
    /// origin is ignored by a filtered group.
    /// </summary>
    public static bool ActOnId(int? linkInputOriginId, int? inputOriginId)
    {
        return linkInputOriginId == null
               || inputOriginId == linkInputOriginId;
    }


    private bool ActOnId(int? inputOriginId)
    {
        return ActOnId(m_linkInputOriginId, inputOriginId);
    }


    /// <summary>
    /// Shared empty result returned when linking does not apply; callers must not add to it.
    /// </summary>
    readonly static List<GenericAssignerFunction> s_emptyGenericAssignerFunctionList = new List<GenericAssignerFunction>();

    /// <summary>
    /// Returns the other group members to move with inputFunction, leaving out itself and any
    /// member touched after the first.
    /// </summary>
    public List<GenericAssignerFunction> GetLinkedFunctions(GenericAssignerFunction inputFunction, int? inputOriginId)
    {
        PriroraAssert.Assert(inputFunction != null);
        // Starts as the shared empty list so the result is never null even when linking is
        // skipped.
        List<GenericAssignerFunction> returnList = s_emptyGenericAssignerFunctionList;

        if (ActOnId(inputOriginId)
            && !LinkSuspended
            && !FunctionLinkingSuspendedByTouch(inputFunction)
            )
        {
            lock (m_dataLock)
            {
                // Copied under the lock so callers can walk the result while other threads change
                // the group.
                returnList = new List<GenericAssignerFunction>(m_linkedFunctions.Count);
                foreach (var genericAssignerFunction in m_linkedFunctions)
                {
                    if (!ReferenceEquals(genericAssignerFunction, inputFunction)
                        && !FunctionLinkingSuspendedByTouch(genericAssignerFunction)
                        )
                    {
                        returnList.Add(genericAssignerFunction);
                    }
                }
            }
        }
        PriroraAssert.Assert(returnList != null);
        return returnList;
    }


    /// <summary>
    /// A touched control is suspended only if it is in the touched set and is not the first one
    /// touched.
    /// </summary>
    private bool FunctionLinkingSuspendedByTouch(GenericAssignerFunction function)
    {
        bool returnValue = false;
        if (function.GenericFunction.AssignedControlTouched)
        {
            returnValue = IsSecondOrSubsequentTouched(function, out var _);
        }
        return returnValue;
    }


    /// <summary>
    /// The lock is reentrant, so calling this while m_dataLock is held, as GetLinkedFunctions does,
    /// is allowed.
    /// </summary>
    internal bool IsSecondOrSubsequentTouched(GenericAssignerFunction function, out bool firstFunctionTouched)
    {
        bool returnSecondOrSubsequentTouched = false;
        lock (m_dataLock)
        {
            // The first touched function is never counted as second or subsequent.
            if (m_touchedFunctions.Count > 0 && m_firstTouchedFunction != function)
            {
                returnSecondOrSubsequentTouched = m_touchedFunctions.Contains(function);
            }

            // Output useful info about whether anyone has touched any control in the group.
            firstFunctionTouched = m_firstTouchedFunction != null;
        }

        return returnSecondOrSubsequentTouched;
    }


    public void SetTouchState( GenericAssignerFunction touchedFunction
                             , bool touched
                             , int? inputOriginId
                             )
    {
        if (ActOnId(inputOriginId))
        {
            lock (m_dataLock)
            {
                if (touched)
                {
                    // Only the earliest touch becomes first; later touches just join the touched
                    // set.
                    if (m_firstTouchedFunction == null)
                    {
                        m_firstTouchedFunction = touchedFunction;
                    }

                    m_touchedFunctions.Add(touchedFunction);
                }
                else
                {
                    m_touchedFunctions.Remove(touchedFunction);
                    // Releasing the first touch clears it without promoting another, so the next
                    // touch becomes first.
                    if (m_firstTouchedFunction == touchedFunction)
                    {
                        m_firstTouchedFunction = null;
                    }
                }
            }
        }
    }


    public void AddFunction(GenericAssignerFunction newLinkedFunction)
    {
        lock (m_dataLock)
        {
            m_linkedFunctions.Add(newLinkedFunction);

            // A function already touched when added starts in the touched set, limited to the link
            // origin when one is set.
            HashSet<short> assignerFunctionTouchedBy = newLinkedFunction.TouchedBy();
            if (assignerFunctionTouchedBy != null
                && (!m_linkInputOriginId.HasValue || assignerFunctionTouchedBy.Contains((short)m_linkInputOriginId.Value)))
            {
                m_touchedFunctions.Add(newLinkedFunction);
            }
        }

        // Called outside the lock, after the group's own sets are updated.
        newLinkedFunction.AddLinkGroup(this);
    }

    public void RemoveFunction(GenericAssignerFunction linkedFunction)
    {
        // Unlinked before the sets are cleared, the opposite order to AddFunction.
        linkedFunction.RemoveLinkGroup(this);

        lock (m_dataLock)
        {
            m_linkedFunctions.Remove(linkedFunction);
            m_touchedFunctions.Remove(linkedFunction);

            // Clears first-touch so a removed function cannot keep suspending the rest of the
            // group.
            if (m_firstTouchedFunction == linkedFunction)
            {
                m_firstTouchedFunction = null;
            }
        }
    }
}
}
