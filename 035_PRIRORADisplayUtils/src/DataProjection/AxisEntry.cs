/*
 * Wraps any title object as an axis label, shown through the title's own ToString.
 */
namespace PRIRORA.DisplayUtils.DataProjection
{
    public class AxisEntry
    {
        public AxisEntry(object title)
        {
            this.Title = title;
        }

        public object Title { get; }

        public override string ToString()
        {
            return this.Title.ToString();
        }
    }
}
