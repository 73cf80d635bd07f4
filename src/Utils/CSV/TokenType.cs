/*
 * Internal token kinds for CSV parsing: comma, quote, value, end of line.
 */
namespace Scripts.Utils.CSV
{
#pragma warning disable
    internal enum TokenType
    {
        Comma,
        Quote,
        Value,
        EOL
    }
#pragma warning restore
}
