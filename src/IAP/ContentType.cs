/*
 * Lists the content categories Literacy, Game and Read, plus All.
 */
namespace IAP
{
	public enum ContentType
	{
		Literacy,
		Game,
		Read,
		All
	}
}
