using System.Collections.Generic;

/// <summary>
/// A player or a friend.
/// </summary>
public class UserVO {
	public string user_id;
	public string photo_Path;
	public int max_level;
	public int current_level;
	public int lives;
	public int life_slots;
	public int coins;
	public int cash;
	public int overall_stars;
	// Stars by zero-based level index: level n is under n-1.
	public Dictionary<int, int> stars = new Dictionary<int, int>();
}
