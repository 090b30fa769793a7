/*
 * Mutable wrapper around a double, which defaults to 0 when built without an argument.
 */
namespace PRIRORA.DisplayUtils
{
  public class DbValue
  {
    public DbValue( )
    {
    }

    public DbValue( double value )
    {
      m_value = value ;
    }

    private double m_value;

    public double Value { get => m_value ;
      set => m_value = value ;
    }
  }
}
