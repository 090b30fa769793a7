namespace PRIRORA.NetworkTypes
{
  /// <summary>
  /// Switch groups - have to feed the facia in the same combinations as the servre for switch independence
  /// </summary>
  public enum KvmFunctions
  {
    /// <summary>
    /// Sixteen combinations numbered 0 to 15; the facia has to use the same values as the server,
    /// so no entry may be renumbered.
    /// </summary>
    Internal1LeftInternal2Right = 0,
    Internal1LeftAuxScreenRight = 1,
    Internal1LeftUserPc1WithTouchRight = 2,
    Internal1LeftUserPc2WithTouchRight = 3,
    UserPc2WithTouchLeftInternal2Right = 4,
    Internal2LeftAuxScreenRight = 5,
    Internal2LeftUserPc1WithTouchRight = 6,
    Internal2LeftUserPc2WithTouchRight = 7,
    AuxScreenLeftInternal1Right = 8,

    /// <summary>
    /// Values from 9 upward continue the same matrix, so a new combination goes after 15.
    /// </summary>
    Internal1LeftInternal2RightExtPc1 = 9,
    UserPc1WithTouchLeftInternal1Right = 10,
    UserPc2WithTouchLeftInternal1Right = 11,
    AuxScreenLeftInternal2Right = 12,
    Internal2LeftInternal1RightExtPc1 = 13,
    UserPc1WithTouchLeftInternal2Right = 14,
    Internal2LeftInternal1Right = 15,
  };

  /// <summary>
  /// The Switch groups screen show which video sourecs are switchable to where
  /// The Star command applies these as video input EG 'Internal_1_Left' or 'Internal_1_Right'
  /// to give a 16 switch option matrix
  /// Any SwitchGroup related quereies should use one of the following values
  /// </summary>
  [System.Reflection.Obfuscation(Exclude = true)]
  public enum KvmVideoInputType
  {
    /// <summary>
    /// No explicit values, so order defines the numbers; insert only at the end. Excluded from
    /// renaming, so names are kept.
    /// </summary>
    Internal1,
    Internal3,
    UserPc1,
    UserPc2,
    AuxInput
  };

  /// <summary>
  /// Front Panel Screen Types
  /// </summary>
  public enum KvmInternalScreenType
  {
    /// <summary>
    /// Zero is None, so an unset screen type means no screen.
    /// </summary>
    None = 0,
    All = 1,
    Internal1 = 2,
    Internal3 = 3
  }
}
