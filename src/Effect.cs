/// <summary>
/// Byte keys of the "Effect" pool and their prefab names in Prefabs/Effect/ (keys[i] names
/// names[i]). MainScript hands both to its effect MemberManager and preheats every key.
/// </summary>
public static class Effect
{
	// With isFast the pool is made without names, so every byte key would miss.
	public static bool isFast = false;

	public static byte[] keys = new byte[]
	{
		0,							// bullet hit on an enemy (BulletBase)
		3, 4, 6, 7,					// enemy explosions: other, boss, bullet enemy, normal (Enemy)
		Effecter.BOMB,				// limb and player bomb
		10,							// boss limb shock wave (Limb)
		13,							// sprint keeper during a puzzle (MainScript)
		Effecter.UPGRADE,
		Effecter.PLANE_DEATH_BOMB,
		Effecter.PLAYER_DEATH
	};

	public static string[] names = new string[]
	{
		"bounce",
		"Bomb Small", "Bomb Boss", "Bomb Bullet", "Bomb Normal",
		"Bomb",
		"ShockWave",
		"Sprint",
		"Upgrade",
		"Plane Death Bomb",
		"Death"
	};
}
