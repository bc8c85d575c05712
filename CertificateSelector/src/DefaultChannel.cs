/*
 * Sealed ChannelBase subtype that adds no members; its constructor passes id and name straight
 * through.
 */
namespace CertificateSelector
{
    internal sealed class DefaultChannel : ChannelBase
    {
        public DefaultChannel(int id, string name) : base(id, name)
        {
        }
    }

}
