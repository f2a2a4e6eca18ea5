/// <summary>
/// The clock of lives: now, when the next life comes and when unlimited lives end, in seconds.
/// </summary>
public class ChronoModel {
	static ChronoModel _instance;
	
	public int current_time;
	public int life_refill_time;
	// -1 when there are no unlimited lives.
	public int unlimited_lifes_time = -1;
	
	public static ChronoModel Instance {
		get {
			if(_instance == null) {
				_instance = new ChronoModel();
				_instance.InitTimer();
			}
			return _instance;
		}
	}
	
	public void InitTimer() {
		current_time = (int)System.DateTimeOffset.UtcNow.ToUnixTimeSeconds();
	}
	
	public void SetUnlimitedLivesTime(int seconds) {
		unlimited_lifes_time = seconds > 0 ? current_time + seconds : -1;
	}
}
