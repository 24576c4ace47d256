// Stand-in for the in-app billing plug-in's product: one store.json entry.
public class QuavilixProduct
{
	public string code;
	public string price;
	public bool is_active;

	public string GetLocalizedPrice()
	{
		return price;
	}
}
