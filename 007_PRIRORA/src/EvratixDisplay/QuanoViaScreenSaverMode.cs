namespace PRIRORA.EvratixDisplay {
/// <summary>
///  System 6000 LGX screensaver modes
/// </summary>
public enum QuanoViaScreenSaverMode : byte{
	///<summary> Show Mixture </summary>
  ShowMixture = 0,
  /// <summary> Bouncing Logo screensaver </summary>
  BouncingPriroraLogo = 0x01,
  /// <summary> Bouncing Ball Trail Screensaver </summary>
  BouncingBallTrail = 0x02,
  /// <summary> Rectangles Screensaver </summary>
  Rectangles = 0x03,
  /// <summary> Straight Ball Trail Screensaver </summary>
  StraightBallTrail = 0x04,
  /// <summary> Three Balls Screensaver </summary>
  ThreeBalls = 0x05,
  /// <summary> Blank Display </summary>
  BlackScreen = 0xff,
}
}
