using System.Collections.Generic;

/// <summary>
/// The player and the friends, by user id and by the level they are on.
/// </summary>
public class PlayerModel {
	public delegate void UpdateHandler(GameEventArgs gea);
	public event UpdateHandler PlayerUpdate;
	
	static PlayerModel _instance;
	
	public UserVO player = new UserVO();
	public Dictionary<string, UserVO> friends = new Dictionary<string, UserVO>();
	public Dictionary<string, UserVO> random_friends = new Dictionary<string, UserVO>();
	public List<UserVO> facebook_friends = new List<UserVO>();
	public Dictionary<int, UserVO> friendsToLevels = new Dictionary<int, UserVO>();
	
	public static PlayerModel Instance {
		get {
			if(_instance == null) {
				_instance = new PlayerModel();
			}
			return _instance;
		}
	}
	
	public void Updated() {
		if(PlayerUpdate != null) {
			PlayerUpdate(new GameEventArgs());
		}
	}
}
