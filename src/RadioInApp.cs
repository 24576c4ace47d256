using UnityEngine;

/// <summary>
/// One store product on a radio button: its price label and check mark.
/// </summary>
public class RadioInApp : MonoBehaviour
{
	public tk2dTextMesh PriceTextMesh;
	public GameObject CheckMark;

	bool isChecked;
	QuavilixProduct product;

	public bool IsChecked
	{
		get { return isChecked; }
	}

	public QuavilixProduct Product
	{
		get { return product; }
	}

	void Awake()
	{
		SetChecked(false);
	}

	public void SetChecked(bool value)
	{
		isChecked = value;
		CheckMark.SetActive(value);
	}

	public void SetProductData(QuavilixProduct product)
	{
		this.product = product;
		PriceTextMesh.text = product.GetLocalizedPrice();
	}

	/// <summary>
	/// Scales the price label and moves it up by offset.
	/// </summary>
	public void SetPriceSize(float scale, float offset)
	{
		PriceTextMesh.transform.localScale = Vector3.one * scale;
		PriceTextMesh.transform.localPosition = PriceTextMesh.transform.localPosition + new Vector3(0f, offset, 0f);
	}
}
