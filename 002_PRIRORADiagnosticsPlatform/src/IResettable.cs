namespace PRIRORA.Diagnostics.Platform;

using System;

/// <summary>
/// IResettable has a method that allow reset of its internal state.
/// <para> The IResettable interface is typically implemented in broad context scope classes to allow a large scale clean up for maintainability or consistency.</para>
/// </summary>
public interface IResettable
{
	/// <summary>
	/// Implementations are expected to update LastResetTime when this runs.
	/// </summary>
	void Reset();
	DateTime LastResetTime { get; }
}
