/*
 * Toggle button that opens its context menu below itself when clicked, and shows as checked while
 * the menu is open because IsChecked is bound to Menu.IsOpen. The menu receives the button's
 * DataContext when the menu is assigned and again whenever the button's DataContext changes, so
 * bindings inside the menu resolve against the same data.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;


namespace GothicQuestVerwaltung.UI.Parts
{
  public class DropDownButton : ToggleButton
  {
    public DropDownButton()
    {
      var tmpBinding = new System.Windows.Data.Binding("Menu.IsOpen") {Source = this};
      SetBinding(IsCheckedProperty, tmpBinding);

      // attach the context menu to the drop down button on databindings
      DataContextChanged += (sender, args) =>
                            {
                              if (Menu != null)
                                Menu.DataContext = DataContext;
                            };
    }

    public ContextMenu Menu
    {
      get { return (ContextMenu) GetValue(MenuProperty); }
      set { SetValue(MenuProperty, value); }
    }

    public static readonly DependencyProperty MenuProperty =
      DependencyProperty.Register("Menu", typeof(ContextMenu), typeof(DropDownButton),
                                  new UIPropertyMetadata(null, OnMenuChanged));

    private static void OnMenuChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
    {
      var tmpDropDownButton     = (DropDownButton) d;
      var tmpContextMenu        = (ContextMenu) e.NewValue;
      tmpContextMenu.DataContext = tmpDropDownButton.DataContext;
    }

    protected override void OnClick()
    {
      // OnClick is overridden without calling the base, so a click does not toggle IsChecked
      // directly; the checked state follows the menu through the binding.
      if (Menu != null)
      {
        Menu.PlacementTarget = this;
        Menu.Placement       = PlacementMode.Bottom;
        Menu.IsOpen          = true;
      }
    }
  }
}
