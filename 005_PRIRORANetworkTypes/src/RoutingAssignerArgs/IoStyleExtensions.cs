/*
 * Flips an I/O style between Source and Destination; any other value, including None, yields None
 * instead of failing.
 */
namespace PRIRORA.NetworkTypes.RoutingAssignerArgs
{
    public static class IoStyleExtensions
    {
        public static IoStyle GetOppositeStyle(this IoStyle ioStyle)
        {
            switch (ioStyle)
            {
                case IoStyle.Source:
                    return IoStyle.Destination;
                case IoStyle.Destination:
                    return IoStyle.Source;
                default:
                    return IoStyle.None;
            }
        }
    }
}
