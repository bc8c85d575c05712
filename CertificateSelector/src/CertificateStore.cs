using System.Security.Cryptography.X509Certificates;

namespace CertificateSelector {
  /// <summary>
  /// The store the form browses: SetStoreType() sets its type (0 the current user's X509 stores,
  /// 1 the machine's, 2 a PFX file), SetStore() its name or path, SetPassword() its password. What
  /// it finds is reported to the sink.
  /// </summary>
  internal class CertificateStore {
    private ICertificateSink sink;
    private int storeType = 0;
    private byte[] store = new byte[0];
    private string password = "";
    private CertificateItem selected = null;

    public CertificateStore(ICertificateSink sink, object owner) {
      this.sink = sink;
    }

    public void SetStoreType(int storeType) { this.storeType = storeType; }
    public void SetPassword(string password) { this.password = password; }
    public void SetStore(byte[] store) { this.store = store; }
    public int GetStoreType() { return storeType; }
    public byte[] GetStore() { return store; }
    public string GetPassword() { return password; }
    public void SetSelectedCertificate(CertificateItem certificate) { selected = certificate; }

    /// <summary>Reports the names of the current user's stores.</summary>
    public void ListUserStores() { ListStores(StoreLocation.CurrentUser); }

    /// <summary>Reports the names of the machine's stores.</summary>
    public void ListSystemStores() { ListStores(StoreLocation.LocalMachine); }

    /// <summary>The personal store "My" comes first, as the form opens the first store reported.</summary>
    private void ListStores(StoreLocation location) {
      sink.FireStoreList(new X509Store(StoreName.My, location).Name);
      foreach (StoreName name in System.Enum.GetValues(typeof(StoreName))) {
        if (name != StoreName.My) sink.FireStoreList(new X509Store(name, location).Name);
      }
    }

    /// <summary>Reports every certificate of the set store, read afresh.</summary>
    public void ListCertificates() {
      loadedKey = null;
      foreach (X509Certificate2 certificate in Certificates(storeType, store, password)) {
        sink.FireCertList(certificate.RawData, certificate.Subject, certificate.Issuer, certificate.SerialNumber, certificate.HasPrivateKey);
      }
    }

    // The store read last: each entry that ListCertificates() reports looks its certificate up in it
    // again.
    private static string loadedKey = null;
    private static X509Certificate2Collection loaded = null;

    /// <summary>
    /// The certificates of an X509 store (type 0 or 1) or of a PFX file (type 2), which a wrong or
    /// missing password fails to open.
    /// </summary>
    internal static X509Certificate2Collection Certificates(int storeType, byte[] store, string password) {
      string key = storeType + "\n" + CertificateEncoding.ToText(store) + "\n" + password;
      if (key != loadedKey) {
        loaded = Load(storeType, store, password);
        loadedKey = key;
      }
      return loaded;
    }

    private static X509Certificate2Collection Load(int storeType, byte[] store, string password) {
      if (storeType == 2) {
        X509Certificate2Collection certificates = new X509Certificate2Collection();
        certificates.Import(CertificateEncoding.ToText(store), password, X509KeyStorageFlags.DefaultKeySet);
        return certificates;
      }
      X509Store x509Store = new X509Store(CertificateEncoding.ToText(store), storeType == 0 ? StoreLocation.CurrentUser : StoreLocation.LocalMachine);
      x509Store.Open(OpenFlags.ReadOnly);
      try {
        return new X509Certificate2Collection(x509Store.Certificates);
      }
      finally {
        x509Store.Close();
      }
    }
  }
}
