/*
 * Gives derived classes an id and a name, fixed once by the protected constructor.
 */
namespace CertificateSelector {
  internal abstract class ChannelBase {
    internal readonly int id;
    internal readonly string name;

    protected ChannelBase(int id, string name) {
      this.id = id;
      this.name = name;
    }
  }
}
