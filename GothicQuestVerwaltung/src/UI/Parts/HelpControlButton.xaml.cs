/*
 * Button whose appearance comes from its XAML; the constructor only loads that markup.
 */
using System.Windows.Controls;

namespace GothicQuestVerwaltung.UI.Parts
{
  /// <summary>
  ///   Interaktionslogik für HelpControlButton.xaml
  /// </summary>
  public partial class HelpControlButton : Button
  {
    public HelpControlButton()
    {
      InitializeComponent();
    }
  }
}
