/// <summary>
/// Kinds of trap, numbered 0 to 3 in the order listed.
/// </summary>
public enum TrapType
{
	Mine,
	Pillar,
	FireBarrel,
	Lava
}
