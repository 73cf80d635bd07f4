/*
 * Splits CSV text into a flat sequence of field values. StreamTokenizer turns each input line into
 * Value, Comma, Quote and EOL tokens, and GetEnumerator walks those tokens, collecting text in one
 * StringBuilder until a comma or line end outside quotes closes the field. Line ends separate
 * fields just as commas do, so the caller cannot see row boundaries. Each finished field passes
 * through PostProcessValue, which reduces repeated quotes around a run of text to one pair and
 * strips the outer pair. The tokenizer is read lazily and only once, so a second enumeration
 * continues from wherever the reader stopped.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;

namespace Scripts.Utils.CSV
{
    public class CsvParser : IEnumerable<string>
    {
        /// <summary>
        /// Formatted with a count n, this becomes a regex for n quotes, a run of non-quote text and
        /// n more quotes; PostProcessValue uses it for n from 4 down to 2.
        /// </summary>
        private const string ReplaceMultipleQuotesRegExPattern = "\"{{{0}}}[^\"]+\"{{{0}}}";
        private const string MatchEnquotedStringRegExPattern = "^\"([\\n]|.)+\"$";

        private const int RemoveQuotesDepth = 4;

        private readonly StreamTokenizer _tokenizer;
        
        public CsvParser(Stream data)
        {
            _tokenizer = new StreamTokenizer(new StreamReader(data));
        }
        
        public CsvParser(string data)
        {
            _tokenizer = new StreamTokenizer(new StringReader(data));
        }
        
        public IEnumerator<string> GetEnumerator()
        {
            var result = new StringBuilder();
            // quoteDepth is the current quoting level and quoteStreak counts consecutive Quote
            // tokens; commas and line ends are kept as field text while quoteDepth is above zero.
            int quoteDepth = 0;
            int quoteStreak = 0;
            bool enquotedString = false;
            var lastTokenType = TokenType.EOL;
             
            foreach (var token in _tokenizer) {
                // A field counts as quoted only when a quote is the first token of a field.
                if ((lastTokenType == TokenType.EOL || lastTokenType == TokenType.Comma) && token.Type == TokenType.Quote && result.Length == 0) {
                    enquotedString = true;
                }
                 
                // A run of quotes has just ended. If the run is longer than the current depth, the
                // depth becomes the run length; otherwise it becomes one less than the run. For
                // "a,b",c the opening quote sets depth 1 and the closing one sets 0, so only the
                // last comma splits.
                if (lastTokenType == TokenType.Quote && token.Type != TokenType.Quote) {
                    if (quoteDepth < quoteStreak) {
                        quoteDepth = quoteStreak;
                    }
                    else {
                        quoteDepth = quoteStreak - 1;
                    }
 
                    quoteStreak = 0;
                }
                 
                switch(token.Type)
                {
                    case TokenType.EOL:
                        // Outside quotes a line end finishes the field, so an empty line yields an
                        // empty string. Inside an open quoted field the break is kept as NewLine
                        // and the field continues on the next line.
                        if (enquotedString == false || quoteDepth == 0) {
                            yield return PostProcessValue(result.ToString());
                            result.Length = 0;
                            enquotedString = false;
                        }
                        else {
                            result.Append(System.Environment.NewLine);
                        }
                        break;
                         
                    case TokenType.Comma:
                        if (quoteDepth > 0 || quoteStreak > 0) {
                            result.Append(token.Value);
                        }
                        else {
                            yield return PostProcessValue(result.ToString());
                            result.Length = 0;
                            enquotedString = false;
                        }
                        break;
					
                    case TokenType.Quote:
                        quoteStreak++;
                        break;
					
                    case TokenType.Value:
                        result.Append(token.Value);
                        break;
					
                    default:
                        throw new System.InvalidOperationException("Unknown token type: " + token.Type);
                }
                 
                lastTokenType = token.Type;
            }
             
            // The tokenizer ends every line with EOL, so text is left here only when a quoted
            // field was still open when the input ended; that text is returned as the last value.
            if (result.Length > 0) {
                yield return PostProcessValue(result.ToString());
            }
        }
        
        private string PostProcessValue(string val)
        {
            // Example: four quotes on each side of x become one quote on each side, because the
            // evaluator trims all the surrounding quotes and adds back a single pair.
            for (int i = RemoveQuotesDepth; i > 1; i--) {
                string pattern = string.Format(ReplaceMultipleQuotesRegExPattern, i);
                val = Regex.Replace(val, pattern, QuoteMatchEvaluator);
            }
             
            // A value that still starts and ends with a quote loses those two characters, so "a,b"
            // comes out as a,b.
            if (Regex.IsMatch(val, MatchEnquotedStringRegExPattern)) {
                val = val.Remove(0, 1);
                val = val.Remove(val.Length - 1);
            }
 
            return val;
        }
        
        private string QuoteMatchEvaluator(Match match)
        {
            var innerValue = match.Value.Trim('\"');
            return $"\"{innerValue}\"";
        }
        
        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }
    }
}
