using System;
using System.Text.RegularExpressions;

namespace CertificateSelector {
	/// <summary>
	/// Represents a wrapper around System.Text.RegularExpressions.Regex.
	/// Think of a regular expression as a way to see if the string you
	/// gave it fits a certain pattern. For example, a regular expression
	/// might be used to test if ### fits the pattern +(### ### ### ### ###)+.
	/// In the case of the Regex class, a given regular expression
	/// object will act in a certain way if the string fits the pattern,
	/// and vice versa.
	/// </summary>
	sealed internal class RegexPattern {
		/// <summary>
		/// Default constructor.
		/// </summary>
		public RegexPattern(/* System.String */ string pattern) : this(pattern, 0) {
		}
		
		/// <summary>
		/// Private member for the RegexOptions associated with this regular expression.
		/// </summary>
		private RegexOptions options = RegexOptions.None;
		
		/// <summary>
		/// Private member for the pattern associated with this regular expression.
		/// </summary>
		private /* System.String */ string pattern = "";

		/// <summary>
		/// Secondary constructor that accepts modifiers
		/// </summary>
		public RegexPattern(/* System.String */ string pattern, /* System.Int32 */ int modifiers) {
			options = RegexOptions.None;

			// Single wins over Multi: when bit 1 is set, bit 2 is ignored, so modifiers 3 gives
			// Singleline only, never both.
			if((modifiers & (1 /* Single */)) == 1 /* Single */) {
				options |= RegexOptions.Singleline;
			}
			else {
				if((modifiers & (2 /* Multi */)) == 2 /* Multi */) {
					options |= RegexOptions.Multiline;
				}
			}
			// Bit 4 is independent of the other two, so modifiers 5 gives Singleline plus
			// IgnoreCase.
			if((modifiers & (4 /* Insensitive */)) == 4 /* Insensitive */) {
				options |= RegexOptions.IgnoreCase;
			}
			
			// Always added, so case-insensitive matching does not depend on the current thread
			// culture.
			options |= RegexOptions.CultureInvariant;

			// The pattern is not parsed here; an invalid or null pattern only throws once IsMatch
			// or Matches runs.
			this.pattern = pattern;
		}

		/// <summary>
		/// Returns a Boolean value which indicates if the string matches
		/// the pattern represented by this regular expression.
		/// </summary>
		public /* System.Boolean */ bool IsMatch(/* System.String */ string source) {
			// A null source throws ArgumentNullException from Regex.
			return Regex.IsMatch(source, pattern, options);
		}

		/// <summary>
		/// Returns a set of matches in the case that the string matches
		/// the pattern represented by this regular expression.
		/// </summary>
		public RegexMatchSet Matches(/* System.String */ string source) {
			return new RegexMatchSet(source, Regex.Matches(source, pattern, options));
		}

		/// <summary>
		/// Replaces part of a string that fits a certain regular expression pattern with a replacement string.
		/// </summary>
		/// <param name="source">
		/// The string to match the regular expression pattern against.
		/// </param>
		/// <param name="pattern">
		/// The regular expression pattern to search for in source.
		/// </param>
		/// <param name="replacement">
		/// The string to replace the matched parts of source with.
		/// </param>
		/// <returns>
		/// If the source does not match the regular expression pattern, returns
		/// source. Otherwise, returns the source string with the pattern replaced with
		/// replacement.
		/// </returns>
		public static string Replace(string source, string pattern, string replacement) {
			// Modifiers 0 means no Single, Multi or Insensitive behaviour; only CultureInvariant
			// applies.
			RegexPattern regex = new RegexPattern(pattern, 0);
			RegexMatchSet matches = regex.Matches(source);
			if(!matches.HasMatches()) {
				return source;
			}
			return matches.Replace(replacement);
		}
	}
}
