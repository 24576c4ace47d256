/// <summary>
/// What a request carries. The names travel to the server and back, and go into event names and
/// setting keys.
/// </summary>
public enum RequestObject
{
	Live,
	WorldUnlock,
	Ball
}
