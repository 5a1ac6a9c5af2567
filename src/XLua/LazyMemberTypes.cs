/*
 * Enumerates member kinds: methods, field and property gets and sets, and events.
 */
namespace XLua
{
	public enum LazyMemberTypes
	{
		Method,
		FieldGet,
		FieldSet,
		PropertyGet,
		PropertySet,
		Event
	}
}
