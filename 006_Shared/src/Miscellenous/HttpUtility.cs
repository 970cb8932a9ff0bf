/*
 * URL-encodes the values the editors store. A stored value is a list of encoded fields joined by
 * ';' (for example "true;Well%20done"), so encoding keeps ';', '&', '=' and line breaks out of a
 * field. ExtractUrlEncodedValue gives one decoded field; a field past the end is empty.
 */
namespace Shared.Miscellenous
{
	public static class HttpUtility
	{
		public static string UrlEncode(string s)
		{
			return System.Web.HttpUtility.UrlEncode(s);
		}

		public static string UrlDecode(string s)
		{
			return System.Web.HttpUtility.UrlDecode(s);
		}

		public static string ExtractUrlEncodedValue(string value, string delimiter, int index)
		{
			if(value == null)
				return "";
			string[] fields = value.Split(new string[]{delimiter}, System.StringSplitOptions.None);
			return index < fields.Length ? UrlDecode(fields[index]) : "";
		}
	}
}
