namespace PRIRORA.DrameTia
{
  using System;

  public static class CommsConstants
  {
    public enum EAR_AuthorizationResponse
    {
      EAR_Success = 0,
      EAR_BadCredentials = 1,
      EAR_NotAccepting_MaxConnections = 2
    }

    /// <summary>
    /// Fixed packet header length in bytes.
    /// </summary>
    public const UInt32 HeaderSize = 16;

    public const UInt16 PacketVersionMajor = 1;

    public const UInt16 PacketVersionMinor = 0;

    /// <summary>
    /// Used to pad the heading that we insert for our TCP packet messages.
    /// 
    /// The original icode comms code inserted a padded heading so that when
    /// combined with the Juce messages (which involved regular use of pointers) all data
    /// would be aligned on a 8 byte boundary for performance, or (more likely) so
    /// bugs in parsing its structure wouldn't result in memory errors.
    /// 
    /// Even though we're not inserting JUCE messages anymore, we'll
    /// leave this in to keep all data aligned on an 8 byte boundary
    /// for performance. If it starts causing problems in the future we can take
    /// it out but the chances of the connection remaining working are minimal...
    /// </summary>
    public const Int32 JuceHeaderSize = 8;
    /// <summary>
    /// Byte offset of the UInt32 frame size within each message; the receiver reads sizes here.
    /// </summary>
    public const Int32 MessageSizePosition = 4;
    public const UInt32 MagicJuceHeaderNumber = 0x51BCEF;
    /// <summary>
    /// Three 8-byte fields, so 24 bytes.
    /// </summary>
    public const Int32 PacketHeaderSize = sizeof(UInt64) + sizeof(UInt64) + sizeof(Int64);
  }
}
