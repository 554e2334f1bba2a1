/// <summary>
/// One bit each; the bit index picks the prefab in PowerupSettings.mPowerupPrefabs and the sprite
/// in BuffIndicator.mSpriteNames.
/// </summary>
[System.Flags]
public enum PowerupType
{
	Shield = 1 << 0,
	RageMeterChargeRateUp = 1 << 1,
	CoinMultiplier = 1 << 2,
	CoinMagnet = 1 << 3,
	All = Shield | RageMeterChargeRateUp | CoinMultiplier | CoinMagnet
}
