using System.Text;
using System.Text.RegularExpressions;

namespace CertificateSelector {
  /// <summary>
  /// The matches of a RegexPattern in its source string.
  /// </summary>
  sealed internal class RegexMatchSet {
    private string source;
    private MatchCollection matches;

    public RegexMatchSet(string source, MatchCollection matches) {
      this.source = source;
      this.matches = matches;
    }

    /// <summary>Whether anything matched.</summary>
    public bool HasMatches() { return matches.Count > 0; }

    /// <summary>The source with every match replaced; substitutions such as $1 are honoured.</summary>
    public string Replace(string replacement) {
      StringBuilder result = new StringBuilder();
      int last = 0;
      foreach (Match match in matches) {
        result.Append(source, last, match.Index - last).Append(match.Result(replacement));
        last = match.Index + match.Length;
      }
      return result.Append(source, last, source.Length - last).ToString();
    }
  }
}
