/// <summary>
/// An item of the store, such as a boost.
/// </summary>
public class ItemVO {
	public string id;
	public int price;
}
