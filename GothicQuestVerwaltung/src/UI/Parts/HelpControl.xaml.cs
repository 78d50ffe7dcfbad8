/*
 * Shows a help button whose visibility follows the help state raised through the hosting window's
 * runtime event hub, and opens an HTML page from the FAQ folder beside the executable when
 * clicked. The control subscribes once it is loaded, because only then is its hosting window
 * known, and unsubscribes when that window closes. After opening the page it switches help off for
 * every listener by calling HelpChanged(false).
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows;
using System.Windows.Controls;
using Microsoft.Win32;
using GothicQuestVerwaltung.Interface;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.UI.Parts
{
  /// <summary>
  ///   Interaktionslogik für HelpControl.xaml
  /// </summary>
  public partial class HelpControl : UserControl
  {
    public HelpControl(string inHelpLink)
      : this()
    {
      HelpLink = inHelpLink;
    }

    public HelpControl()
    {
      InitializeComponent();
      // The button starts hidden whatever the current help state is, and becomes visible only on
      // the next help change.
      VisibleChanged(false);
      Loaded                          += HelpControlLoaded;
    }

    private void HelpControlLoaded(object sender, RoutedEventArgs e)
    {
      var tmpWindow = Window.GetWindow(this);
      var tmpData   = tmpWindow as IHasRuntimeData;
      // The hosting window must implement IHasRuntimeData; any other window leaves tmpData null
      // here.
      tmpData.RuntimeData.Event.HelpChangedEvent += VisibleChanged;
      tmpWindow.Closing                          += FormClosing;

    }

    public string Text
    {
      get => TextLabel.Content?.ToString();
      set => TextLabel.Content = value;
    }

    /// <summary>
    /// Helpfile Path
    /// </summary>
    public string HelpLink { get; set; }

    private void FormClosing(object sender, EventArgs e)
    {
      var tmpWindow = Window.GetWindow(this) as IHasRuntimeData;
      tmpWindow.RuntimeData.Event.HelpChangedEvent -= VisibleChanged;
    }

    private void VisibleChanged(bool inVisibility)
    {
      if (inVisibility)
        HelpButton.Visibility = Visibility.Visible;
      else
        HelpButton.Visibility = Visibility.Hidden;
    }

    private void HelpButtonClicked(object sender, RoutedEventArgs e)
    {
      // HelpLink is relative to the FAQ folder next to the entry assembly, so a link of items.html
      // resolves to the executable's folder plus FAQ\items.html.
      var tmpPath = Path.Combine(Path.GetDirectoryName(Assembly.GetEntryAssembly().Location), "FAQ", HelpLink);
      var tmpUrl  = "file://" + tmpPath;
      var tmpBrowserPath = GetDefaultBrowserPath();
      // Without a stored browser choice the system opens the page with its own default.
      if (tmpBrowserPath == null)
        Process.Start(tmpUrl);
      else
        Process.Start(tmpBrowserPath, "\"" + tmpUrl + "\"");

      var tmpWindow = Window.GetWindow(this) as IHasRuntimeData;
      tmpWindow.RuntimeData.Event.HelpChanged(false);
    }


    /// <summary>
    ///   Returns the path of the default browser.
    /// </summary>
    /// <see cref="https://stackoverflow.com/a/8833188" />
    /// <returns>
    ///   Returns the path of the default browser. (i.e. C:\Program Files\Internet Explorer\iexplore.exe)
    /// </returns>
    private static string GetDefaultBrowserPath()
    {
      using (var tmpUserChoiceKey =
          Registry.CurrentUser.OpenSubKey(@"Software\Microsoft\Windows\Shell\Associations\UrlAssociations\http\UserChoice"))
      {
        if (tmpUserChoiceKey != null)
        {
          var tmpProgIdObject = tmpUserChoiceKey.GetValue("Progid");
          if (tmpProgIdObject != null)
          {
            var tmpKey = tmpProgIdObject.ToString() + @"\shell\open\command";
            using (var tmpKeyResult = Registry.ClassesRoot.OpenSubKey(tmpKey))
            {
              if (tmpKeyResult != null)
              {
                // The open command is lower-cased and stripped of quotes. When arguments follow
                // the executable, everything after the last .exe is cut off, so c:\browser\app.exe
                // -- %1 becomes c:\browser\app.exe.
                var tmpPath = tmpKeyResult.GetValue(null).ToString().ToLower().Replace("\"", "");
                if (!tmpPath.EndsWith(".exe"))
                  tmpPath = tmpPath.Substring(0, tmpPath.LastIndexOf(".exe", StringComparison.Ordinal) + ".exe".Length);
                return tmpPath;
              }
            }
          }
        }
      }
      // Reached when no user choice, ProgId or open command is registered.
      return null;
    }
  }
}
