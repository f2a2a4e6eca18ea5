using System.Collections.Generic;

/// <summary>
/// An area of the map: 13 levels, owned once claimed.
/// </summary>
public class AreaVO {
	public int number;
	public string name;
	public bool owned;
	public List<LevelVO> levels_library = new List<LevelVO>();
}
