/*
 * Lets an object react when the surface hibernation state changes.
 */
using PRIRORA.NetworkTypes;

namespace PRIRORA.RalneRen.Hibernation
{
    public interface IHibernates
    {
        void SetHibernation(HibernationState hibernationState);
    }
}
