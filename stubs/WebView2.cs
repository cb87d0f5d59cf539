// Stand-in for Microsoft Edge WebView2 (Microsoft.Web.WebView2.WinForms and .Core), a browser
// engine that these machines lack. It runs no script and renders nothing: Navigate shows the HTML
// of the file that a file: URI names as plain read-only text, and raises the events the form uses;
// a double-click on a link's href value navigates to it.
using System.ComponentModel;

namespace Microsoft.Web.WebView2.WinForms
{
    using Microsoft.Web.WebView2.Core;

    public class WebView2 : Control, ISupportInitialize
    {
        internal readonly TextBox Page = new()
        {
            Multiline = true,
            ReadOnly = true,
            ScrollBars = ScrollBars.Both,
            Dock = DockStyle.Fill,
            ContextMenu = new ContextMenu()
        };

        public WebView2()
        {
            Controls.Add(Page);
            Page.MouseUp += (_, e) =>
            {
                if (e.Button == MouseButtons.Right)
                    CoreWebView2?.RaiseContextMenuRequested();
            };
            Page.MouseDoubleClick += (_, e) => CoreWebView2?.FollowLink(Page.GetCharIndexFromPosition(e.Location));
        }

        public bool AllowExternalDrop { get; set; }
        public CoreWebView2CreationProperties CreationProperties { get; set; }
        public Color DefaultBackgroundColor { get; set; }
        public double ZoomFactor { get; set; }

        /// <summary>Null until EnsureCoreWebView2Async has run.</summary>
        public CoreWebView2 CoreWebView2 { get; private set; }

        public Task EnsureCoreWebView2Async()
        {
            CoreWebView2 ??= new CoreWebView2(this);
            return Task.CompletedTask;
        }

        public void BeginInit() { }

        public void EndInit() { }
    }
}

namespace Microsoft.Web.WebView2.Core
{
    using Microsoft.Web.WebView2.WinForms;

    public class CoreWebView2CreationProperties { }

    public class CoreWebView2Settings
    {
        public bool AreDefaultContextMenusEnabled { get; set; } = true;
    }

    public class CoreWebView2NavigationStartingEventArgs(string uri) : EventArgs
    {
        public string Uri { get; } = uri;
        public bool Cancel { get; set; }
    }

    public class CoreWebView2NavigationCompletedEventArgs : EventArgs { }

    public class CoreWebView2ContextMenuRequestedEventArgs : EventArgs
    {
        public bool Handled { get; set; }
    }

    public class CoreWebView2
    {
        private readonly WebView2 _view;
        private string _pageUri;

        internal CoreWebView2(WebView2 view) => _view = view;

        public CoreWebView2Settings Settings { get; } = new();

        public event EventHandler<CoreWebView2NavigationStartingEventArgs> NavigationStarting;
        public event EventHandler<CoreWebView2NavigationCompletedEventArgs> NavigationCompleted;
        public event EventHandler<CoreWebView2ContextMenuRequestedEventArgs> ContextMenuRequested;

        public void Navigate(string uri)
        {
            var starting = new CoreWebView2NavigationStartingEventArgs(uri);
            NavigationStarting?.Invoke(this, starting);
            if (starting.Cancel) return;
            _view.Page.Text = File.ReadAllText(new Uri(uri).LocalPath);
            _pageUri = uri;
            NavigationCompleted?.Invoke(this, new CoreWebView2NavigationCompletedEventArgs());
        }

        /// <summary>There is no script engine: every script answers "null".</summary>
        public Task<string> ExecuteScriptAsync(string javaScript) => Task.FromResult("null");

        /// <summary>
        /// A double-click on the href value of a link in the shown page navigates to it, resolved
        /// against the page's URI, as a click on the link would.
        /// </summary>
        internal void FollowLink(int position)
        {
            string page = _view.Page.Text;
            string before = page.Substring(0, position);
            int tag = before.LastIndexOf("<a ", StringComparison.Ordinal);
            int href = before.LastIndexOf("href=\"", StringComparison.Ordinal);
            if (tag < 0 || href < tag || before.IndexOf('>', tag) >= 0) return;
            int start = href + "href=\"".Length;
            int end = page.IndexOf('"', start);
            if (end < position) return;
            Navigate(new Uri(new Uri(_pageUri), System.Net.WebUtility.HtmlDecode(page.Substring(start, end - start))).AbsoluteUri);
        }

        internal void RaiseContextMenuRequested() =>
            ContextMenuRequested?.Invoke(this, new CoreWebView2ContextMenuRequestedEventArgs());
    }
}
