namespace CertificateSelector {
  /// <summary>
  /// Receives what a CertificateStore reports: store names, certificates, keys, chains and errors.
  /// </summary>
  internal interface ICertificateSink {
    void FireCertChain(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, int trustStatus, int trustInfo);
    void FireCertList(byte[] certEncoded, string certSubject, string certIssuer, string certSerialNumber, bool hasPrivateKey);
    void FireKeyList(string keyContainer, int keyType, string algId, int keyLen);
    void FireError(int errorCode, string description);
    void FireStoreList(string certStore);
  }
}
