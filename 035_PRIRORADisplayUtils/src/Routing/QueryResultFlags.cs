/*
 * Bit flags that describe a routing query result. Each flag is a distinct power of two, so flags
 * can be combined.
 */
using System;

namespace PRIRORA.DisplayUtils.Routing
{
    /// <summary>
    /// ENums that represent the state of a query
    /// </summary>
    [Flags]
    public enum QueryResultFlags
    {
        /// <summary>
        /// None is zero, so HasFlag(None) is always true; test it with equality.
        /// </summary>
        None = 0,
        IsOnline = 1,
        IsSource = 2,
        IsDestination = 4,
        SubjectIsRoutable = 8,
        SubjectIsRouted = 16,
        AnyIsRouted = 32,
        SubjectIsRoutedToAnyChildren = 64,
        AllChildrenRouted = 128,
        IsSelected = 256, 
        IsHidden=512,
        AllChildrenAreOnline = 1024,
        AllInRouteClientsAreLocal = 2048,
        IsComplete = 4096,
        IsRestricted = 8192
    }
}
