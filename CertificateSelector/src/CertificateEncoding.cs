namespace CertificateSelector {
  /// <summary>
  /// Turns store names, paths and key text into the bytes a store or an item keeps, and back.
  /// </summary>
  internal static class CertificateEncoding {
    internal static byte[] ToBytes(string text) { return System.Text.Encoding.UTF8.GetBytes(text); }

    internal static string ToText(byte[] bytes) { return bytes == null ? "" : System.Text.Encoding.UTF8.GetString(bytes); }

    /// <summary>Whether two subjects are the same.</summary>
    internal static bool SameSubject(string subject, string other) { return string.Equals(subject, other, System.StringComparison.Ordinal); }
  }
}
