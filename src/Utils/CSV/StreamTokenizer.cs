/*
 * Turns text, read line by line from a TextReader, into tokens. Runs of ordinary characters become
 * Value tokens, each comma becomes a Comma token and each double quote a Quote token. Every line,
 * empty ones included, ends with an EOL token whose Value is null. Tokens are produced lazily as
 * the enumerator advances.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;

namespace Scripts.Utils.CSV
{
    internal class StreamTokenizer : IEnumerable<Token>
    {
        readonly TextReader _reader;
   
        public StreamTokenizer(TextReader reader)
        {
            _reader = reader;
        }
 
        public IEnumerator<Token> GetEnumerator()
        {
            var value = new StringBuilder();
 
            while (true)
            {
                // ReadLine drops the line terminator, so line breaks reach the parser only as EOL
                // tokens; null means the input is exhausted.
                string line = _reader.ReadLine();
				
                if(line != null)
                {   
                    foreach (char c in line) {
                        if (c == '\"') {
                            if (value.Length > 0) {
                                yield return new Token(TokenType.Value, value.ToString());
                                value.Length = 0;
                            }
                             
                            // The quote is also kept as the first character of the next Value
                            // token, which is how quotes survive into the parser's field text.
                            value.Append(c);
                            yield return new Token(TokenType.Quote, c.ToString());
                        }
                        else if (c == ',') {
                            if (value.Length > 0) {
                                yield return new Token(TokenType.Value, value.ToString());
                                value.Length = 0;
                            }
                             
                            yield return new Token(TokenType.Comma, c.ToString());
                        }
                        else {
                            value.Append(c);
                        }   
                    }

                    if (value.Length > 0) {
                        yield return new Token(TokenType.Value, value.ToString());
                        value.Length = 0;
                    }
                     
                    yield return new Token(TokenType.EOL, null);
                    continue;
                }
                break;
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
