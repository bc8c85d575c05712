using System;
using System.Windows.Forms;

namespace CertificateSelector.Example {
  /// <summary>
  /// Reaches the selector's protected choice, as a caller of the dialog library does.
  /// </summary>
  internal class ExampleForm : CertificateSelectorForm {
    public ExampleForm(bool privateKeyOnly) : base(privateKeyOnly) {}

    public CertificateItem Choice {
      get { return GetSelectedCertificate(); }
      set { SetSelectedCertificate(value); }
    }
  }

  /// <summary>
  /// Shows the dialog ("private" as the argument picks private-key mode), prints the chosen entry's
  /// type, store and subject, then shows it again with that entry restored and prints the choice again.
  /// </summary>
  internal static class Program {
    [STAThread]
    private static void Main(string[] args) {
      bool privateKeyOnly = args.Length > 0 && args[0] == "private";
      CertificateItem choice = null;
      for (int pass = 0; pass < 2; pass++) {
        using (ExampleForm form = new ExampleForm(privateKeyOnly)) {
          if (choice != null) {
            form.Choice = choice;
          }
          if (form.ShowDialog() != DialogResult.OK || form.Choice == null) {
            return;
          }
          choice = form.Choice;
          Console.WriteLine("Type {0}, store {1}, subject {2}", choice.GetStoreType(), CertificateEncoding.ToText(choice.GetStore()), choice.GetSubject());
        }
      }
    }
  }
}
