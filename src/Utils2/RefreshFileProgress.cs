/*
 * Declares a callback signature reporting progress as a value against a maximum.
 */
namespace Utils2
{
	public delegate void RefreshFileProgress(int max, int value);
}
