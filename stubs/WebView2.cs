// Stands in for WebView2 and its Edge runtime off Windows. It draws no page: it lists a mapped
// page's links as LinkLabels and raises the events that Host handles.
using Microsoft.Web.WebView2.Core;
using System;
using System.IO;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace Microsoft.Web.WebView2.Core {
  public enum CoreWebView2HostResourceAccessKind { DenyCors }
  public enum CoreWebView2PermissionState { Deny }
  public class CoreWebView2EnvironmentOptions { }
  public class CoreWebView2Environment {
    public static Task<CoreWebView2Environment> CreateAsync(string browserExecutableFolder, string userDataFolder, CoreWebView2EnvironmentOptions options) {
      return Task.FromResult(new CoreWebView2Environment());
    }
  }
  public class CoreWebView2Settings {
    /// <summary>
    /// These are plain fields that all start false; in WebView2 they are properties, and most of
    /// them start true.
    /// </summary>
    public bool AreDevToolsEnabled, AreDefaultContextMenusEnabled, IsStatusBarEnabled, AreBrowserAcceleratorKeysEnabled, IsPasswordAutosaveEnabled, IsGeneralAutofillEnabled;
  }
  public class CoreWebView2PermissionRequestedEventArgs {
    public CoreWebView2PermissionState State;
  }
  public class CoreWebView2NavigationStartingEventArgs {
    public string Uri; public bool Cancel;
  }
  public class CoreWebView2NewWindowRequestedEventArgs {
    public string Uri; public bool Handled;
  }
  public class CoreWebView2 {
    internal string host, folder;
    public CoreWebView2Settings Settings { get; } = new CoreWebView2Settings();
    public event EventHandler<CoreWebView2PermissionRequestedEventArgs> PermissionRequested;
    public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
    public event EventHandler<CoreWebView2NewWindowRequestedEventArgs> NewWindowRequested;
    public void SetVirtualHostNameToFolderMapping(string hostName, string folderPath, CoreWebView2HostResourceAccessKind accessKind) {
      host = hostName; folder = folderPath;
    }
    internal bool Navigating(string uri) {
      CoreWebView2NavigationStartingEventArgs e = new CoreWebView2NavigationStartingEventArgs { Uri = uri };
      NavigationStarting?.Invoke(this, e);
      return !e.Cancel;
    }
    internal void NewWindow(string uri) {
      NewWindowRequested?.Invoke(this, new CoreWebView2NewWindowRequestedEventArgs { Uri = uri });
    }
  }
}

namespace Microsoft.Web.WebView2.WinForms {
  public class WebView2 : Control {
    Uri source;
    public CoreWebView2 CoreWebView2 { get; private set; }
    /// <summary>
    /// This stub ignores the environment and starts no browser process, while WebView2 builds its
    /// browser process from that environment.
    /// </summary>
    public Task EnsureCoreWebView2Async(CoreWebView2Environment environment) {
      CoreWebView2 = new CoreWebView2();
      return Task.FromResult(0);
    }
    public Uri Source {
      get { return source; }
      set {
        if (!CoreWebView2.Navigating(value.AbsoluteUri)) return;
        source = value;
        Controls.Clear();
        if (value.Host != CoreWebView2.host) return;
        // Each link becomes a LinkLabel, one below the other in page order.
        foreach (Match a in Regex.Matches(File.ReadAllText(CoreWebView2.folder + value.AbsolutePath), "<a href=\"([^\"]*)\"([^>]*)>([^<]*)</a>")) {
          Uri target = new Uri(value, a.Groups[1].Value);
          bool blank = a.Groups[2].Value.Contains("target=\"_blank\"");
          LinkLabel link = new LinkLabel { Text = a.Groups[3].Value, AutoSize = true, Top = Controls.Count * 24 };
          link.LinkClicked += (s, e) => { if (blank) CoreWebView2.NewWindow(target.AbsoluteUri); else Source = target; };
          Controls.Add(link);
        }
      }
    }
  }
}
