using System.Collections.Generic;

/// <summary>
/// The level being played and how it went.
/// </summary>
public class LevelModel {
	static LevelModel _instance;
	
	public int current_level;
	public LevelVO level;
	public bool has_advanced_level;
	public bool is_treasure_won;
	public bool has_friend_helped;
	public bool won;
	public bool isBuyer;
	public int cardsLeftInDeck;
	public int score;
	public int gold_won;
	public int active_goal_cards;
	// Task type id to whether it was done.
	public Dictionary<int, bool> tasks_results = new Dictionary<int, bool>();
	public float totalLevelTimeLeft;
	
	public static LevelModel Instance {
		get {
			if(_instance == null) {
				_instance = new LevelModel();
			}
			return _instance;
		}
	}
}
