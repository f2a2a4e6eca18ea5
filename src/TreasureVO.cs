/// <summary>
/// What a chest holds and the stars it needs.
/// </summary>
public class TreasureVO {
	public int stars;
	public int coins;
	public int cash;
}
