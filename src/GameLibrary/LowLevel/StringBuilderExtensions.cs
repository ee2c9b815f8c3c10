using System.Text;

namespace GameLibrary.LowLevel
{
	public static class StringBuilderExtensions
	{
		/// <summary>
		/// Appends a formatted value, as AppendFormat.
		/// </summary>
		public static StringBuilder ConcatFormat(this StringBuilder _sb, string _format, int _arg)
		{
			return _sb.AppendFormat(_format, _arg);
		}
	}
}
