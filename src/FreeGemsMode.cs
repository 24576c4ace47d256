/// <summary>
/// What the free gems button opens.
/// </summary>
public enum FreeGemsMode
{
	OfferWall,
	Dialog
}
