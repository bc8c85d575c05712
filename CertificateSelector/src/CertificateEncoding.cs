namespace CertificateSelector {
  /// <summary>
  /// Turns store names, paths and key text into the bytes a store or an item keeps, and back.
  /// </summary>
  internal static class CertificateEncoding {
    internal static byte[] wp(string a) { return System.Text.Encoding.UTF8.GetBytes(a); }

    internal static string wc(byte[] a) { return a == null ? "" : System.Text.Encoding.UTF8.GetString(a); }

    /// <summary>Whether two subjects are the same.</summary>
    internal static bool K(string a, string h) { return string.Equals(a, h, System.StringComparison.Ordinal); }
  }
}
