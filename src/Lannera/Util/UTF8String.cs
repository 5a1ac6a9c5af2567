/*
 * Holds a string read from a UTF-8 response. ValueOf drops a leading byte order mark, so the text
 * can be parsed as JSON or compared as it is; ToString gives the text back.
 */
namespace Lannera.Util
{
    public class UTF8String
    {
        private readonly string value;

        private UTF8String(string value)
        {
            this.value = value ?? "";
        }

        public static UTF8String ValueOf(string str)
        {
            return new UTF8String(str?.TrimStart('\uFEFF'));
        }

        public override string ToString()
        {
            return value;
        }
    }
}
