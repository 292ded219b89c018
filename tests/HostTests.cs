/*
 * Two tests run Host against the WebView2 stub. One checks that showing Host rewrites a damaged
 * index.html in the per-user assets folder and opens it on the mapped host. The other checks that
 * only the vendor site and the service mail address are handed on outside the view.
 */
using Microsoft.Web.WebView2.WinForms;
using System;
using System.ComponentModel;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;

public class HostTests {
  [Fact]
  public void StartRestoresTheBundleAndShowsIndex() {
    string page = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.LocalApplicationData), "BeldeTec", "AparaturaPublicDemo4", "assets-4.0.0", "index.html");
    Directory.CreateDirectory(Path.GetDirectoryName(page));
    // Overwrites the page so the next assertion proves that showing Host wrote the bundle again.
    File.WriteAllText(page, "changed");
    using (Host host = new Host()) {
      host.Show();
      WebView2 web = (WebView2)host.Controls[0];
      Assert.Contains("mailto:service@vendor-site.example", File.ReadAllText(page));
      Assert.Equal("https://aparatura.beldetec.local/index.html", web.Source.AbsoluteUri);
      // These are the LinkLabels the stub built from the restored page, in page order, labelled
      // with the link texts.
      Assert.Equal(new[] { "vendor-site.example", "service@vendor-site.example" }, web.Controls.Cast<Control>().Select(c => c.Text));
    }
  }

  [Fact]
  public void OnlyVendorLinksAndServiceMailLeaveTheView() {
    using (Host host = new Host()) {
      host.Show();
      WebView2 web = (WebView2)host.Controls[0];
      web.Source = new Uri("https://elsewhere.example/");
      web.Source = new Uri("mailto:other@vendor-site.example");
      // NavigationStarting cancelled both navigations, so the stub kept the start page.
      Assert.Equal("https://aparatura.beldetec.local/index.html", web.Source.AbsoluteUri);
      // Under Mono, Process.Start throws Win32Exception for any URL: the sign that External handed it on.
      Assert.Throws<Win32Exception>(() => web.Source = new Uri("mailto:service@vendor-site.example"));
      LinkLabel vendor = (LinkLabel)web.Controls[0];
      // OnLinkClicked is protected, so it is called by reflection; Invoke wraps the handler's
      // Win32Exception in a TargetInvocationException.
      MethodInfo click = typeof(LinkLabel).GetMethod("OnLinkClicked", BindingFlags.NonPublic | BindingFlags.Instance);
      Exception thrown = Assert.Throws<TargetInvocationException>(() => click.Invoke(vendor, new object[] { new LinkLabelLinkClickedEventArgs(vendor.Links[0]) }));
      Assert.IsType<Win32Exception>(thrown.InnerException);
    }
  }
}
