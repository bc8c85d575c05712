/*
 * Opens a file for writing, either replacing it or appending to it, and keeps the opened stream
 * for the base writer.
 */
namespace CertificateSelector {
internal sealed class SafeFileWriter : StreamWriterBase {

	internal SafeFileWriter(string path) : this(path, false) {}

	/// <summary>
	/// Defaults to FileShare.None, so other handles cannot share the file while it is open.
	/// </summary>
	internal SafeFileWriter(string path, bool append) : this(path, append, System.IO.FileShare.None) {}

	internal SafeFileWriter(string path, bool append, System.IO.FileShare share) {
		try {
			stream = FileOpener.Open(path, append ? System.IO.FileMode.Append : System.IO.FileMode.Create, System.IO.FileAccess.Write, share);
		}
		catch (System.Exception exception) {
			// Any failure surfaces as an IOException with the same message, keeping the original
			// as the inner exception.
			throw new System.IO.IOException(exception.Message, exception);
		}
	}
}
}
