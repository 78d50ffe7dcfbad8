/*
 * Lets the user pick a folder, or a file when Extensions holds a dialog filter, by typing, through
 * a dialog, or by dropping a single item on the control. PathChangedEvent is raised only when the
 * text differs from the last known path in _oldPath. That check runs after a dialog, after a drop
 * and when keyboard focus changes. Setting Path in code does not raise the event unless the value
 * is empty and DefaultPath fills it in.
 */
using System;
using System.IO;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GothicQuestVerwaltung.UI.Parts
{
  /// <summary>
  ///   Interaktionslogik für PathSelector.xaml
  /// </summary>
  public partial class PathSelector : UserControl
  {
    private string _extensions;

    /// <summary>
    /// Last path that was reported or assigned; PathUpdated compares against it to suppress
    /// repeated events.
    /// </summary>
    private string _oldPath;

    public delegate void PathChanged(PathSelector inSender);

    public PathSelector()
    {
      InitializeComponent();
    }

    public PathSelector(string inPath)
      : this()
    {
      Path = inPath;
    }

    public string HelpLink { get { return Title.HelpLink; } set { Title.HelpLink = value; } }

    public string Text { get { return Title.Text?.ToString(); } set { Title.Text = value; } }

    public string ButtonText { get { return SelectFolder.Content?.ToString(); } set { SelectFolder.Content = value; } }

    public string TextWidth
    {
      get { return TextWidthColumn.Width.Value.ToString(); }
      set
      {
        double tmpValue;
        // Text that is not a number leaves the column width unchanged.
        if (Double.TryParse(value, out tmpValue))
          TextWidthColumn.Width = new GridLength(tmpValue);
      }
    }

    public string Path
    {
      get { return PathText.Text; }
      set
      {
        PathText.Text =  value;
        if (String.IsNullOrEmpty(PathText.Text))
        {
          // An empty value falls back to DefaultPath, and the event fires if the filled-in result
          // differs from _oldPath.
          PathText.Text =  DefaultPath?.Invoke();
          PathUpdated();
        }
        _oldPath = Path;
      }
    }

    public string Extensions
    {
      get { return _extensions; }
      set
      {
        _extensions = value;
        // An empty filter means folder mode, so the button caption switches between Pfad for
        // folders and Datei for files.
        if (String.IsNullOrEmpty(_extensions))
          ButtonText = "Pfad";
        else
          ButtonText = "Datei";
      }
    }

    public Func<string> DefaultPath { get; set; }

    public event PathChanged PathChangedEvent;

    private void OpenFolderSelection(object sender, RoutedEventArgs e)
    {
      if (String.IsNullOrEmpty(Extensions))
      {
        var tmpFolderBrowserDialog = new System.Windows.Forms.FolderBrowserDialog {SelectedPath = Path};
        if (tmpFolderBrowserDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
          PathText.Text = tmpFolderBrowserDialog.SelectedPath;
      }
      else
      {
        var tmpDialog = new System.Windows.Forms.OpenFileDialog
                        {
                          FileName         = Path,
                          Filter           = Extensions,
                          InitialDirectory = System.IO.Path.GetDirectoryName(Path)
                        };
        if (tmpDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK) 
          PathText.Text = tmpDialog.FileName;
      }
      // A chosen path is reported and saved like a typed one.
      PathUpdated();
    }

    private void SaveSettingsEvent(object sender, KeyboardFocusChangedEventArgs e) { PathUpdated(); }

    /// <summary>
    /// Updates the Settings.
    /// </summary>
    private void PathUpdated()
    {
      // Unchanged text raises nothing, so repeated focus changes after a single edit report it
      // only once.
      if (_oldPath == Path)
        return;

      PathChangedEvent?.Invoke(this);
      _oldPath  = Path;
    }

    private void SomethingDropped(object sender, DragEventArgs e)
    {
      var tmpFiles = (string[]) e.Data.GetData(DataFormats.FileDrop);
      // Only a single dropped item is accepted. It must be an existing folder in folder mode or an
      // existing file in file mode; otherwise the text stays as it is and the check below finds no
      // change.
      if (tmpFiles?.Length == 1)
      {
        var tmpPath = tmpFiles[0];
        if (String.IsNullOrEmpty(Extensions))
        {
          if (Directory.Exists(tmpPath))
          {
            PathText.Text = tmpPath;
            e.Handled = true;
          }
        }
        else if (File.Exists(tmpPath))
        {
          PathText.Text = tmpPath;
          e.Handled = true;
        }
        PathUpdated();
      }
    }
  }
}
