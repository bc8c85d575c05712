namespace CertificateSelector {
  /// <summary>
  /// A TextWriter over the stream that the derived class opens into f; disposing it closes the stream.
  /// </summary>
  internal abstract class StreamWriterBase : System.IO.TextWriter {
    protected System.IO.Stream f;
    private System.IO.StreamWriter writer;

    private System.IO.StreamWriter Writer {
      get { return writer ?? (writer = new System.IO.StreamWriter(f)); }
    }

    public override System.Text.Encoding Encoding { get { return Writer.Encoding; } }

    public override void Write(char value) { Writer.Write(value); }

    public override void Write(string value) { Writer.Write(value); }

    public override void Flush() { Writer.Flush(); }

    protected override void Dispose(bool disposing) {
      if (disposing && f != null) {
        if (writer != null) writer.Dispose();
        f.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
