using System.Security.Principal;

namespace CertificateSelector {
  /// <summary>
  /// Lets the process act as another account through the framework's WindowsIdentity.
  /// </summary>
  internal class UserIdentity {
    private WindowsImpersonationContext context;

    /// <summary>
    /// Acts as the account; an unknown account throws. WindowsIdentity takes the account alone, so the
    /// password is not checked here.
    /// </summary>
    internal void Impersonate(string account, string password) {
      WindowsIdentity identity = new WindowsIdentity(account);
      // Mono gives an unknown account an identity with no name rather than throwing.
      if (identity.Name.Length == 0) {
        throw new System.Security.SecurityException("The account " + account + " is unknown.");
      }
      Undo();
      context = identity.Impersonate();
    }

    /// <summary>Goes back to the process's own identity.</summary>
    internal void Undo() {
      if (context != null) {
        context.Undo();
        context = null;
      }
    }
  }
}
