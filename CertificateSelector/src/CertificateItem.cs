using System;
using System.IO;
using System.Security.Cryptography;
using System.Security.Cryptography.X509Certificates;
using Org.BouncyCastle.Crypto;
using Org.BouncyCastle.Crypto.Parameters;
using Org.BouncyCastle.Crypto.Utilities;
using Org.BouncyCastle.OpenSsl;
using BcCertificate = Org.BouncyCastle.X509.X509Certificate;

namespace CertificateSelector {
  /// <summary>
  /// One selectable entry: a certificate of a store or PFX file, or a key read from a PEM, PPK,
  /// public key or SSH public key source. GetStoreType() is its type code, GetStore() its store,
  /// path or data, GetPassword() its password, GetSubject(), GetIssuer() and GetExpirationDate() the
  /// subject, issuer and expiration of its certificate, GetEncoded() the encoded certificate or key,
  /// GetPublicKey() its public key in PEM.
  /// </summary>
  internal class CertificateItem {
    private int type;
    private byte[] store;
    private string password;
    private string subject;
    private string issuer = "";
    private string expiration = "";
    private byte[] encoded = new byte[0];
    private AsymmetricKeyParameter publicKey = null;

    /// <summary>The path is kept as the store.</summary>
    public CertificateItem(int type, string path, string password, string subject) : this(type, CertificateEncoding.ToBytes(path), password, subject) {}

    /// <summary>
    /// Stores (0, 1) and PFX files (2) are searched for the subject ("*": the first certificate);
    /// the key kinds read their file (6 PEM, 14 PPK, 13 SSH) or data (10 SSH).
    /// </summary>
    public CertificateItem(int type, byte[] store, string password, string subject) {
      this.type = type;
      this.store = store;
      this.password = password;
      this.subject = subject;
      switch (type) {
        case 6: ReadPemKey(File.ReadAllText(CertificateEncoding.ToText(store))); return;
        case 14: ReadPpkKey(File.ReadAllLines(CertificateEncoding.ToText(store))); return;
        case 13: ReadSshKey(File.ReadAllText(CertificateEncoding.ToText(store))); return;
        case 10: ReadSshKey(CertificateEncoding.ToText(store)); return;
      }
      foreach (X509Certificate2 certificate in CertificateStore.Certificates(type, store, password)) {
        if (subject == "*" || CertificateEncoding.SameSubject(subject, certificate.Subject)) {
          Take(certificate);
          encoded = certificate.RawData;
          return;
        }
      }
      throw new CryptographicException("No certificate of " + subject + " was found.");
    }

    /// <summary>A public key file (type 8): a certificate, DER or PEM, or a PEM public key.</summary>
    public CertificateItem(string path) {
      type = 8;
      store = CertificateEncoding.ToBytes(path);
      password = "";
      subject = "";
      ReadPublicKey(File.ReadAllBytes(path));
    }

    /// <summary>Public key data (type 9), parsed as a public key file is; GetStore() keeps it as given.</summary>
    public CertificateItem(byte[] data) {
      type = 9;
      store = data;
      password = "";
      subject = "";
      ReadPublicKey(data);
    }

    public int GetStoreType() { return type; }
    public byte[] GetStore() { return store; }
    public string GetPassword() { return password; }
    public string GetSubject() { return subject; }
    public string GetIssuer() { return issuer; }
    public string GetExpirationDate() { return expiration; }
    public byte[] GetEncoded() { return encoded; }

    /// <summary>A store entry's key is read from its certificate only when asked for, as that is slow.</summary>
    public string GetPublicKey() {
      if (publicKey == null && type <= 2) {
        publicKey = CertificateParser.ReadCertificate(encoded).GetPublicKey();
      }
      return publicKey == null ? "" : Pem(publicKey);
    }

    private static readonly Org.BouncyCastle.X509.X509CertificateParser CertificateParser = new Org.BouncyCastle.X509.X509CertificateParser();

    private void Take(X509Certificate2 certificate) {
      subject = certificate.Subject;
      issuer = certificate.Issuer;
      expiration = certificate.NotAfter.ToString("dd-MMM-yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);
    }

    private static string Pem(object value) {
      StringWriter text = new StringWriter();
      PemWriter writer = new PemWriter(text);
      writer.WriteObject(value);
      writer.Writer.Flush();
      return text.ToString();
    }

    private class PasswordFinder : IPasswordFinder {
      private string password;
      public PasswordFinder(string password) { this.password = password; }
      public char[] GetPassword() { return password.ToCharArray(); }
    }

    /// <summary>
    /// A PEM file, plain or encrypted with the password: the key's public part, and the
    /// certificate when the file holds one.
    /// </summary>
    private void ReadPemKey(string text) {
      PemReader reader = new PemReader(new StringReader(text), new PasswordFinder(password));
      object value;
      while ((value = reader.ReadObject()) != null) {
        if (value is AsymmetricCipherKeyPair) {
          publicKey = ((AsymmetricCipherKeyPair)value).Public;
        } else if (value is AsymmetricKeyParameter) {
          publicKey = PublicPart((AsymmetricKeyParameter)value);
        } else if (value is BcCertificate) {
          Take(new X509Certificate2(((BcCertificate)value).GetEncoded()));
          encoded = CertificateEncoding.ToBytes(Pem(value));
        }
      }
      if (publicKey == null) {
        throw new InvalidDataException("The file holds no key.");
      }
    }

    /// <summary>A PKCS#8 private key comes without its public part, which is worked out here.</summary>
    private static AsymmetricKeyParameter PublicPart(AsymmetricKeyParameter key) {
      if (!key.IsPrivate) {
        return key;
      }
      if (key is RsaPrivateCrtKeyParameters) {
        RsaPrivateCrtKeyParameters rsa = (RsaPrivateCrtKeyParameters)key;
        return new RsaKeyParameters(false, rsa.Modulus, rsa.PublicExponent);
      }
      if (key is ECPrivateKeyParameters) {
        ECPrivateKeyParameters ec = (ECPrivateKeyParameters)key;
        return new ECPublicKeyParameters(ec.AlgorithmName, ec.Parameters.G.Multiply(ec.D).Normalize(), ec.Parameters);
      }
      if (key is Ed25519PrivateKeyParameters) {
        return ((Ed25519PrivateKeyParameters)key).GeneratePublicKey();
      }
      throw new NotSupportedException("Keys of type " + key.GetType().Name + " are not supported.");
    }

    /// <summary>A PuTTY private key file: its public key is the SSH blob of the Public-Lines.</summary>
    private void ReadPpkKey(string[] lines) {
      if (lines.Length == 0 || !lines[0].StartsWith("PuTTY-User-Key-File-")) {
        throw new InvalidDataException("The file is not a PuTTY private key file.");
      }
      int start = Array.FindIndex(lines, line => line.StartsWith("Public-Lines:"));
      int count = int.Parse(lines[start].Substring("Public-Lines:".Length).Trim());
      publicKey = OpenSshPublicKeyUtilities.ParsePublicKey(Convert.FromBase64String(string.Join("", lines, start + 1, count)));
    }

    /// <summary>An OpenSSH public key line, "type base64-blob comment"; GetEncoded() is that line.</summary>
    private void ReadSshKey(string text) {
      string line = text.Trim().Split('\n')[0].Trim();
      string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
      if (parts.Length < 2) {
        throw new FormatException("The data is not an SSH public key.");
      }
      publicKey = OpenSshPublicKeyUtilities.ParsePublicKey(Convert.FromBase64String(parts[1]));
      encoded = CertificateEncoding.ToBytes(line);
    }

    /// <summary>A certificate (DER or PEM) or a PEM public key; GetEncoded() is it in PEM.</summary>
    private void ReadPublicKey(byte[] data) {
      string text = CertificateEncoding.ToText(data);
      object value = text.Contains("-----BEGIN") ? new PemReader(new StringReader(text)).ReadObject() : CertificateParser.ReadCertificate(data);
      if (value is BcCertificate) {
        Take(new X509Certificate2(((BcCertificate)value).GetEncoded()));
        publicKey = ((BcCertificate)value).GetPublicKey();
      } else if (value is AsymmetricKeyParameter && !((AsymmetricKeyParameter)value).IsPrivate) {
        publicKey = (AsymmetricKeyParameter)value;
      } else {
        throw new FormatException("The data is neither a public key nor a certificate.");
      }
      encoded = CertificateEncoding.ToBytes(Pem(value));
    }
  }
}
