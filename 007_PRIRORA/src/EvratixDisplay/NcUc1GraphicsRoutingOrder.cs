namespace PRIRORA.EvratixDisplay {
/// <summary>
/// NetConfig UC1 Graphics routing order
/// 
/// Simple: Filters > Eq > Dynamics
/// Hexadecimal: 0x00 0x01 0x02 0x03
/// </summary>
public enum NcUc1GraphicsRoutingOrder {
	/// <summary> None </summary>
	None,
	/// <summary>
	/// Filters > EQ > Dynamics
	/// Simple: Filters > Eq > Dynamics
	/// Hexadecimal: 0x00 0x01 0x02 0x03
	/// Note: P.E.A.C: Pre Filter Access Clear (x00, x01, x02, x03)
	/// Note: P.E.A.C: Pre Filter Access Full  (x10, x11, x12, x13)
	/// </summary>
	Filters_Eq_Dynamics,

	/// <summary>
	/// EQ > Filters > Dynamics
  /// Simple: Eq > Filters > Dynamics
  /// Hexadecimal: 0x20 0x21 0x22 0x23
  /// Note: P.E.A.C Off = EQ is first, Filters second
	/// Note: P.E.A.C: Pre Eq Ahead (x20, x21, x22, x23)
	/// </summary>
  Eq_Filters_Dynamics,

  /// <summary>
  /// Dynamics > EQ > Filters
  /// Simple: Dynamics > EQ > Filters
  /// Hexadecimal: 0x30 0x31 0x32 0x33
  /// Note: Post Filter
  /// Note: P.E.A.C Off (B5) = Filters are last, two stages of EQ
  /// Note: P.E.A.C Eq/Co [0x30 0x32] (E5) = Post Dynamics filters/EQ
  /// </summary>
  Dynamics_Eq_Filters,

  /// <summary>
  /// Filters > Dynamics > EQ
  /// Simple: Filters > Dynamics > EQ
  /// Hexadecimal: 0x40 0x41 0x42 0x43
  /// </summary>
  Filters_Dynamics_Eq,

  /// <summary>
  /// Filters Side Chain > Dynamics > Eq
  /// Simple: Filters SC > Dynamics > Eq 
  /// Hexadecimal: 0x50 0x51 0x52 0x53
  /// </summary>
  FiltersSideChain_Dynamics_Eq,

  /// <summary>
  /// Filters > Eq Sidechain > Dynamics
  /// Simple: Filters + Greaseboard routed to (EQ SIDECHAIN) > Dynamics
  /// Hexadecimal: 0x60 0x61 0x62 0x63
  /// </summary>
  Filters_EqSideChain_Dynamics,

  /// <summary>
  /// Greaseboard routed to (EQ) > Filter Sidechain > Dynamics
  /// Simple: Greaseboard routed to (EQ) > Filter Sidechain > Dynamics
  /// Hexadecimal: 0x70 0x71 0x72 0x73
  /// </summary>
  Eq_FiltersSideChain_Dynamics,

  /// <summary>
  /// EqSideChain > FiltersSideChain > Dynamics
  /// Simple: Eq Sidechain + Filter Sidechain > Dynamics
  /// Hexadecimal: 0x80 0x81 0x82 0x83
  /// </summary>
  EqSideChain_FiltersSideChain_Dynamics,

  /// <summary>
  /// Filters > Dynamics > (Greaseboard to EQ)
  /// Simple: Filters > Dynamics > (Greaseboard to EQ)
  /// Hexadecimal: 0xb0 0xb1 0xb2 0xb3
  /// </summary>
  Filters_Dynamics_EqSideChain,

  /// <summary>
  /// Dynamics > Filters > (Greaseboard to EQ)
  /// Simple: Dynamics > Filters > (Greaseboard to EQ)
  /// Hexadecimal: 0xc0 0xc1 0xc2 0xc3
  /// </summary>
  Dynamics_Filters_EqSideChain
}
}
