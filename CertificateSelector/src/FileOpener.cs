/*
 * Opens a FileStream with the given mode, access and sharing, passing each through unchanged.
 */
namespace CertificateSelector {
  internal static class FileOpener {
    internal static System.IO.FileStream Open(string path, System.IO.FileMode mode, System.IO.FileAccess access, System.IO.FileShare share) {
      return new System.IO.FileStream(path, mode, access, share);
    }
  }
}
