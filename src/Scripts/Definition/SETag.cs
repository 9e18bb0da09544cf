/// <summary>
/// SE名の定義.
/// </summary>
public static class SETag {
	/// <summary>
	/// Each value matches its identifier character for character, so a rename must change both to
	/// keep them equal; as const fields, the strings are compiled into the code that uses them, and
	/// any caller built separately must be rebuilt after a value changes.
	/// </summary>
	public const string SE_TAP001 = "SE_TAP001";
	public const string SE_BATTLE_DAMAGE_UNIT001 = "SE_BATTLE_DAMAGE_UNIT001";
	public const string SE_BATTLE_DEAD = "SE_BATTLE_DEAD";
	public const string SE_BATTLE_DAMAGE_TOWER = "SE_BATTLE_DAMAGE_TOWER";
	public const string SE_BATTLE_DECIDE = "SE_BATTLE_DECIDE";
	public const string SE_BATTLE_APPEAR_BOSS = "SE_BATTLE_APPEAR_BOSS";
	public const string SE_BATTLE_START = "SE_BATTLE_START";
	public const string SE_BATTLE_BOMB001 = "SE_BATTLE_BOMB001";
	public const string SE_BATTLE_BOMB002 = "SE_BATTLE_BOMB002";
	public const string SE_BATTLE_UNIT_MAKE_OK = "SE_BATTLE_UNIT_MAKE_OK";
	/// <summary>
	/// The remaining entries use the HOME prefix, while those from SE_BATTLE_DAMAGE_UNIT001 up to
	/// here use BATTLE.
	/// </summary>
	public const string SE_HOME_GACHA_RESULT = "SE_HOME_GACHA_RESULT";
	public const string SE_HOME_HAPPY = "SE_HOME_HAPPY";
	public const string SE_HOME_POWERUP = "SE_HOME_POWERUP";
}
