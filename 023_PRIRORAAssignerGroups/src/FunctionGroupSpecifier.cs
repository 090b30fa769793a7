/*
 * Carries a function group's regularity, regular and index without a name, turning them into a
 * FunctionGroupId once a name is supplied, and compares by those three values; an extension method
 * extracts one from an existing FunctionGroupId.
 */
using System;
using System.Globalization;
using System.Linq;
using PRIRORA.NetworkTypes;

namespace PRIRORA.AssignerGroups
{
  /// <summary>
  /// Provides a Function Group identifier... same as FunctionGroupId but without the name
  /// </summary>
  public class FunctionGroupSpecifier : IConvertsToFunctionGroupId
  {
    public FunctionGroupSpecifier(AssignerRegularity regularity, int regular, int index = 0)
    {
      Regularity = regularity;
      Regular = regular;
      Index = index;
    }

    public AssignerRegularity Regularity { get; }

    public int Regular { get; }

    public int Index { get; }

    public FunctionGroupId ToFunctionGroupId(String functionGroupName)
    {
      return new FunctionGroupId(functionGroupName, this.Regularity, this.Regular, this.Index);
    }

    public FunctionGroupId ToFunctionGroupId(String functionGroupName,
                                             int groupIndex)
    {
      // Keeps regularity and regular but takes groupIndex in place of this specifier's Index.
      return new FunctionGroupId(functionGroupName, this.Regularity, this.Regular, groupIndex);
    }

    #region Equality members
    
    public bool Equals(FunctionGroupSpecifier other)
    {
      if (other == null)
      {
        return false;
      }
      if (ReferenceEquals(this, other))
      {
        return true;
      }
      // Exact type match, so a derived specifier never equals a base one even with the same
      // values.
      if (other.GetType() != this.GetType())
      {
        return false;
      }

      return this.Regularity == other.Regularity &&
             this.Regular    == other.Regular    &&
             this.Index      == other.Index;
    }

    public override bool Equals(Object obj)
    {
      return Equals(obj as FunctionGroupSpecifier);
    }

    public override int GetHashCode()
    {
      // XOR of the enum's integer value, Regular and Index; equal specifiers hash alike, though
      // swapped values collide: regular 1 with index 2 hashes the same as regular 2 with index 1.
      return Convert.ToInt32(Regularity, CultureInfo.InvariantCulture) ^ Regular ^ Index;
    }

    #endregion
    
  }

  public static class FunctionGroupSpecifierHelpers
  {
    public static FunctionGroupSpecifier GetFunctionGroupSpecifier(this FunctionGroupId functionGroupId)
    {
      return new FunctionGroupSpecifier(functionGroupId.Regularity, functionGroupId.Regular, functionGroupId.Index);
    }
  }
}
