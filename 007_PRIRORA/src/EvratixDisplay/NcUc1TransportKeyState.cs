using System;

namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Transport Key State flags
/// </summary>
[Flags]
public enum NcUc1TransportKeyState : byte {
  /// <summary> Stop </summary>
  STOP  = 0x01,
  /// <summary> Play </summary>
  PLAY  = 0x02
}
}
