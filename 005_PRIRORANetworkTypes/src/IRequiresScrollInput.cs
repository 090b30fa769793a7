namespace PRIRORA.NetworkTypes
{
    /// <summary>
    /// Marks prepare data whose function takes scroll (relative) input rather than absolute values,
    /// so a control sends <see cref="ScrollValueEventArgs"/> to it.
    /// </summary>
    public interface IRequiresScrollInput
    {
    }
}
