/// <summary>
/// Lists the two payment providers, ali and wx, as enum values.
/// </summary>
public enum PayType
{
	ali,
	wx
}
