/*
 * Immutable pair of a token type and its text, produced by StreamTokenizer; EOL tokens carry a
 * null Value.
 */
namespace Scripts.Utils.CSV
{
    internal class Token
    {
        public Token(TokenType type, string value)
        {
            Value = value;
            Type = type;
        }
		
        public string Value { get; private set; }
        public TokenType Type { get; private set; }
    }
}
