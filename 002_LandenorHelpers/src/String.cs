/*
 * String helpers: Format forwards to string.Format, and GetUTF8StringWithoutBOM decodes UTF-8
 * bytes past a leading byte order mark.
 */
using System.Text;

namespace Landenor.Helpers
{
	public static class String
	{
		static readonly byte[] utf8BOM = new byte[] { 0xEF, 0xBB, 0xBF };

		public static string Format( string format, params object[] args )
		{
			return string.Format( format, args );
		}

		/// <summary>
		/// Decodes UTF-8 bytes, skipping the byte order mark if any.
		/// </summary>
		public static string GetUTF8StringWithoutBOM( byte[] bytes )
		{
			// Arrays shorter than the three-byte mark are decoded whole from offset 0.
			int offset = ( bytes.Length >= utf8BOM.Length && bytes[ 0 ] == utf8BOM[ 0 ] && bytes[ 1 ] == utf8BOM[ 1 ] && bytes[ 2 ] == utf8BOM[ 2 ] ) ? utf8BOM.Length : 0;
			return Encoding.UTF8.GetString( bytes, offset, bytes.Length - offset );
		}
	}
}
