namespace CertificateSelector {
  /// <summary>
  /// A TextWriter over the stream that the derived class opens into the field stream; disposing it
  /// closes the stream.
  /// </summary>
  internal abstract class StreamWriterBase : System.IO.TextWriter {
    protected System.IO.Stream stream;
    private System.IO.StreamWriter writer;

    private System.IO.StreamWriter Writer {
      get { return writer ?? (writer = new System.IO.StreamWriter(stream)); }
    }

    public override System.Text.Encoding Encoding { get { return Writer.Encoding; } }

    public override void Write(char value) { Writer.Write(value); }

    public override void Write(string value) { Writer.Write(value); }

    public override void Flush() { Writer.Flush(); }

    protected override void Dispose(bool disposing) {
      if (disposing && stream != null) {
        if (writer != null) writer.Dispose();
        stream.Dispose();
      }
      base.Dispose(disposing);
    }
  }
}
