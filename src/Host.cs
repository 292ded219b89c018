/*
 * Runs a desktop window that hosts a single-page web app from HTML files packed inside the
 * executable. On load, the embedded "web.zip" resource is extracted into a per-user folder, a
 * WebView2 environment is created, and that folder is served under one virtual https host. Browser
 * features such as dev tools, context menus, autofill and permissions are turned off. Navigation
 * is kept to the virtual host, and other links go to External, which opens only one fixed https
 * host or one mailto address.
 */
using Microsoft.Web.WebView2.Core;
using Microsoft.Web.WebView2.WinForms;
using System;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Reflection;
using System.Windows.Forms;

static class Entry {
  [STAThread]
  static void Main() {
    Application.EnableVisualStyles();
    Application.SetCompatibleTextRenderingDefault(false);
    Application.Run(new Host());
  }
}

class Host : Form {
  readonly WebView2 web = new WebView2();
  readonly string root = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BeldeTec", "AparaturaPublicDemo4");
  public Host() {
    Text = "MediModuł — Aparatura i sprzęt DEMO 4.0";
    Width = 1360; Height = 920; MinimumSize = new Size(400, 550); StartPosition = FormStartPosition.CenterScreen;
    web.Dock = DockStyle.Fill; Controls.Add(web);
    Load += Loaded;
    FormClosed += (s, e) => web.Dispose();
  }
  /// <summary>
  /// Any failure during extraction or WebView2 setup lands in the catch, which reports it and
  /// closes the form.
  /// </summary>
  async void Loaded(object sender, EventArgs ev) {
    try {
      Directory.CreateDirectory(root);
      string assets = Path.Combine(root, "assets-4.0.0");
      Directory.CreateDirectory(assets);
      using (Stream input = Assembly.GetExecutingAssembly().GetManifestResourceStream("web.zip"))
      using (ZipArchive archive = new ZipArchive(input, ZipArchiveMode.Read))
        foreach (ZipArchiveEntry entry in archive.Entries) {
          string destination = Path.GetFullPath(Path.Combine(assets, entry.FullName));
          // Entries whose resolved path falls outside the assets folder, and directory entries
          // (empty Name), are skipped.
          if (!destination.StartsWith(assets + Path.DirectorySeparatorChar, StringComparison.OrdinalIgnoreCase) || string.IsNullOrEmpty(entry.Name)) continue;
          Directory.CreateDirectory(Path.GetDirectoryName(destination));
          // File.Create overwrites, so files are rewritten from the resource on every launch.
          using (Stream source = entry.Open()) using (FileStream output = File.Create(destination)) source.CopyTo(output);
        }
      // A null browser folder selects the installed runtime, and the user data goes under root.
      CoreWebView2Environment env = await CoreWebView2Environment.CreateAsync(null, Path.Combine(root, "WebView"), new CoreWebView2EnvironmentOptions());
      await web.EnsureCoreWebView2Async(env);
      // CoreWebView2 exists only after EnsureCoreWebView2Async, so mapping and settings must
      // follow it.
      web.CoreWebView2.SetVirtualHostNameToFolderMapping("aparatura.beldetec.local", assets, CoreWebView2HostResourceAccessKind.DenyCors);
      CoreWebView2Settings settings = web.CoreWebView2.Settings;
      settings.AreDevToolsEnabled = false;
      settings.AreDefaultContextMenusEnabled = false;
      settings.IsStatusBarEnabled = false;
      settings.AreBrowserAcceleratorKeysEnabled = false;
      settings.IsPasswordAutosaveEnabled = false;
      settings.IsGeneralAutofillEnabled = false;
      web.CoreWebView2.PermissionRequested += (s, e) => e.State = CoreWebView2PermissionState.Deny;
      web.CoreWebView2.NavigationStarting += (s, e) => {
        Uri uri;
        // Anything that is not https on the mapped host is cancelled and passed to External
        // instead.
        if (!Uri.TryCreate(e.Uri, UriKind.Absolute, out uri) || uri.Scheme != "https" || uri.Host != "aparatura.beldetec.local") { e.Cancel = true; External(e.Uri); }
      };
      web.CoreWebView2.NewWindowRequested += (s, e) => { e.Handled = true; External(e.Uri); };
      // Source is set last so the handlers above already check the first navigation.
      web.Source = new Uri("https://aparatura.beldetec.local/index.html");
    } catch (Exception ex) {
      MessageBox.Show(this, "Nie można uruchomić demonstracji. Wymagany Microsoft Edge WebView2 Runtime x64.\n" + ex.Message, "Aparatura i sprzęt");
      Close();
    }
  }
  /// <summary>
  /// URLs that do not match are silently dropped, and matches open in the system's default handler.
  /// </summary>
  void External(string value) {
    Uri uri;
    if (Uri.TryCreate(value, UriKind.Absolute, out uri) && ((uri.Scheme == "https" && uri.Host == "vendor-site.example") || value == "mailto:service@vendor-site.example"))
      Process.Start(new ProcessStartInfo(value) { UseShellExecute = true });
  }
}
