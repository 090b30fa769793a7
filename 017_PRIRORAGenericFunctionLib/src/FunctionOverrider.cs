using System.Collections.Generic;
using System.Diagnostics;
using PRIRORA.Severity;
using PRIRORA.GenericFunctionLib;

namespace PRIRORA.GenericFunctionLib
{
/// <summary>
/// A template base class defining a mechanism to hold a GenericFunction at a fixed value for a given period,
/// subject to comparison of a number of authority sources since we'll normally overuse sharing such objects
/// looking for the winning state.
/// Used by restrictions like FUR.
/// </summary>
//============================================================================
public abstract class FunctionOverrider
{
    // List of currently active sources of restriction.
    private readonly HashSet<object> m_activeOverrideSources = new HashSet<object>();
    /// <summary>
    /// Guards the source set; ApplyRestriction and RemoveRestriction may run on different threads.
    /// </summary>
    private readonly object m_activeSourceLock = new object();
    private readonly string m_diagLabel;
	
	private static readonly SeverityTraceSource s_trace = new SeverityTraceSource("FunctionOverrider", SourceLevels.Information);
	
	protected FunctionOverrider(string diagLabel)
	{
		m_diagLabel = diagLabel;
	}

	
	protected abstract void ActivateRestriction();
	protected abstract void DeactivateRestriction();

	
	// If there's not already another source of this restriction activate this restriction.
	public void ApplyRestriction(object source)
	{
		var activating = false;
		// Only the change from zero to one source activates; adding the same source twice is
		// ignored and only traced.
		lock (m_activeSourceLock)
		{
			if (m_activeOverrideSources.Add(source))
			{
				// Source not already present
				if (m_activeOverrideSources.Count == 1)
				{
                    // First restriction, switch to restricted mode
					activating = true;
				}
			}
			else
			{
				// Already had this source
				s_trace.TraceEvent(TraceEventType.Verbose, "ApplyRestriction: {0} already restricted by {1}", m_diagLabel, source);
			}
			s_trace.TraceEvent(TraceEventType.Verbose, "ApplyRestriction of {0} by {1}, activating: {2}", m_diagLabel, source, activating);
			// Called inside the lock so a RemoveRestriction on another thread cannot deactivate
			// before this activation has run.
			if (activating)
			{
				ActivateRestriction();
			}
		}
			
	}


	// Next time the source removes its restriction, if this is the last active restriction stop the restriction.
	public void RemoveRestriction(object source)
    {
        var deactivating = false;
        lock(m_activeSourceLock)
        {
            // Only the last distinct source leaving deactivates; removing an absent source is
            // ignored and only traced.
            if (m_activeOverrideSources.Remove(source))
            {
                // Did have this source
                if(m_activeOverrideSources.Count == 0)
                {
                    // No active restrictions, switch out of restricted mode.
                    deactivating = true;
                }
            }
            else
            {
                // Didn't have this source
                s_trace.TraceEvent(TraceEventType.Verbose, "RemoveRestriction: {0} wasn't previously restricted by {1}", m_diagLabel, source);
            }
            s_trace.TraceEvent(TraceEventType.Verbose, "RemoveRestriction of {0} by {1}, deactivating: {2}", m_diagLabel, source, deactivating);
            if(deactivating)
            {
                // Called inside the lock, like ActivateRestriction.
                DeactivateRestriction();
            }
        }
    }
}
}
