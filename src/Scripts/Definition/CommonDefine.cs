/// <summary>
/// 共通の定義.
/// </summary>
public static class CommonDefine {
	/// <summary>
	/// ユニットのランク (PlayerUnitMast.rank).
	/// </summary>
	public enum UnitRank {
		R = 1,
		SR = 2,
		UR = 3,
	}
}
