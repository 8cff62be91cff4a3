/*
 * Hosts a toolbar whose buttons are registered through IToolBar, fades it out on a 30-second timer
 * and back in on demand, and lets the user reorder buttons by dragging them within the panel.
 * Registered buttons are kept both in _toolBarItems and as children of stackPanel, but drag
 * reordering moves only the panel children, so the two orders can differ. ChangeButtonFunctions
 * swaps each button's Click handlers for one shared handler, saving the original per button in
 * _buttonFunctionHash through reflection, and RestoreButtonsFunctions puts them back and empties
 * that dictionary. SaveButtonsVisibility snapshots which buttons are visible and
 * RestoreButtonsVisibility reapplies the snapshot.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Input;
using System.Windows.Threading;
using System.Reflection;
using CapSure2.Core.UserInterface.ToolBar;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace CapSure2.UserInterface
{
  /// <summary>
  /// Interaction logic for ToolBar.xaml
  /// </summary>
  public partial class ToolBar : UserControl, IToolBar
  {
    /// <summary>
    /// Raised from stackPanel_DragLeave after a dragged non-workflow button is collapsed, carrying
    /// that leave's DragEventArgs.
    /// </summary>
    public event EventHandler DLeaveEvent;
    private DispatcherTimer topFadeOutTimer;

    /// <summary>
    /// Buttons are keyed by tooltip text throughout, and a button with this tooltip is never
    /// re-wired or bulk-hidden.
    /// </summary>
    private readonly string SESSION_CONTROL = "Session Control";
    /// <summary>
    /// These four tooltips mark buttons that keep their original Click handlers alongside the
    /// substitute during edit mode, unless SubstituteButtonFunction is asked to clear all.
    /// </summary>
    private readonly string CAPTURE_ENTIRE_FRAME = "Capture Entire Frame";
    private readonly string CAPTURE_CROPPED_FRAME = "Capture Cropped Frame";
    private readonly string ERASE_ALL = "Erase All";
    private readonly string ERASE_LAST_OBJECT = "Erase Last Object";

    public ToolBar()
    {
      InitializeComponent();
      // The timer starts disabled and is armed only when the mouse leaves the panel or a drag
      // ends; each tick begins the TopBarFadeOut storyboard.
      topFadeOutTimer = new DispatcherTimer();
      topFadeOutTimer.IsEnabled = false;
      topFadeOutTimer.Interval = TimeSpan.FromSeconds(30);
      topFadeOutTimer.Tick += new EventHandler(topFadeOutTimer_Tick);
    }

    protected void OnDLeaveEvent(EventArgs e)
    {
      if (DLeaveEvent != null)
        DLeaveEvent(this, e);
    }

    /// <summary>
    /// Holds registration order; drag reordering does not update it.
    /// </summary>
    private ObservableCollection<ButtonBase> _toolBarItems = new ObservableCollection<ButtonBase>();
    public ObservableCollection<ButtonBase> ToolBarItems
    {
      get { return _toolBarItems; }
    }

    private bool IsDrag;
    /// <summary>
    /// During a drag the fade-out timer is disabled so the bar stays up, and it is re-armed when
    /// the drag ends; either way the bar is faded in at once through the click handler, which
    /// ignores its null arguments.
    /// </summary>
    private void SetDrag(bool bIsDrag)
    {
      IsDrag = bIsDrag;
      topFadeOutTimer.IsEnabled = !IsDrag;
      btnShowTopBar_Click(null, null);
    }

    private void topFadeOutTimer_Tick(object sender, EventArgs e)
    {
      Storyboard storyboard = (Storyboard)FindResource("TopBarFadeOut");
      storyboard.Begin();
    }

    private void stackPanel_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      // While dragging, SetDrag owns the timer, so hovering must not change it.
      if (IsDrag)
        return;
      topFadeOutTimer.IsEnabled = false;
    }

    private void stackPanel_MouseLeave(object sender, System.Windows.Input.MouseEventArgs e)
    {
      if (IsDrag)
        return;
      // Each exit starts a fresh 30-second countdown, because entering the panel disabled the
      // timer.
      topFadeOutTimer.IsEnabled = true;
    }

    private void stackPanel_Drop(object sender, DragEventArgs e)
    {
    }

    private void btnShowTopBar_Click(object sender, RoutedEventArgs e)
    {
      Storyboard storyboard = (Storyboard)FindResource("TopBarFadeIn");
      storyboard.Begin();
    } 

    void IToolBar.RegisterItem(ButtonBase item)
    {
      _toolBarItems.Add(item);

      this.stackPanel.Children.Add(item);
    }

    /// <summary>
    /// Inserts at the same index in both the item list and the panel, so pos must be valid for
    /// both; the name Workflow is what stackPanel_DragLeave checks to keep such buttons visible
    /// when dragged out.
    /// </summary>
    void IToolBar.RegisterWFItem(ButtonBase item, int pos)
    {
      _toolBarItems.Insert(pos, item);
      item.Name = "Workflow";
      this.stackPanel.Children.Insert(pos, item);
    }

    void IToolBar.UnregisterItem(ButtonBase item)
    {
      _toolBarItems.Remove(item);
      this.stackPanel.Children.Remove(item);
    }

    /// <summary>
    /// changes functions of all buttons from toolbar to the one provided
    /// </summary>
    /// <param name="handler"></param>
    public void ChangeButtonFunctions(RoutedEventHandler handler)
    {
      // ToList takes a snapshot before iterating, and items that are not a Button, such as radio
      // buttons, are skipped.
      _toolBarItems.ToList()
        .ForEach(b =>
        {
          Button button = b as Button;
          if (button == null)
            return;
          SubstituteButtonFunction(button, handler);
        });
    }

    /// <summary>
    /// show the whole toolbar again
    /// </summary>
    public void Expand()
    {
      Storyboard storyboard = (Storyboard)FindResource("TopBarFadeIn");
      storyboard.Begin();
    }

    /// <summary>
    /// Restores function of buttons from the toolbar that were changed with ToolBar.SubstituteButtonFunction()
    /// </summary>
    public void RestoreButtonsFunctions()
    {
      //restore function of buttons seleted from toolbar
      _toolBarItems.ToList()
        .ForEach(b =>
        {
          Button button = b as Button;
          RoutedEventHandler buttonHander;
          // Buttons with no saved entry are left unchanged; clearAll makes the substitution remove
          // every current Click handler, including the substitute, before reattaching the saved
          // one, and a null entry reattaches nothing.
          if (button == null || !_buttonFunctionHash.TryGetValue(button, out buttonHander))
            return;
          SubstituteButtonFunction(button, buttonHander, true);
        });
      // Emptied so the next ChangeButtonFunctions records handlers afresh.
      _buttonFunctionHash.Clear();
    }

    /// <summary>
    /// Per button, the Click handler saved before substitution, or null when it had none.
    /// </summary>
    private Dictionary<Button, RoutedEventHandler> _buttonFunctionHash = new Dictionary<Button, RoutedEventHandler>();

    private void SubstituteButtonFunction(Button b, RoutedEventHandler subFunction, bool clearAll = false)
    {
      //session control stuff is not effected by edit mode - neither exit, nor swithc buttons
      if (b.ToolTip.ToString() == SESSION_CONTROL)
        return;

      //there is no easy way to get at button's information - this is a region of madnes   
      Type type1 = b.GetType();
      // Read by reflection because WPF offers no public way to list the handlers of a routed
      // event; the store is null while the button has no handlers.
      PropertyInfo propertyInfo1 = type1.GetProperty("EventHandlersStore",
              BindingFlags.NonPublic | BindingFlags.Instance);

      object eventHandlersStore = propertyInfo1.GetValue(b, null);
      if (eventHandlersStore == null)
      {
        // no handlers stored yet, so there is nothing to save or remove; the empty entry lets
        // the restore take the substitute off again
        _buttonFunctionHash.Add(b, null);
        b.Click += subFunction;
        return;
      }

      Type type2 = eventHandlersStore.GetType();
      MethodInfo method = type2.GetMethod("GetRoutedEventHandlers",
                      BindingFlags.Public | BindingFlags.Instance);

      // Asks the store only for handlers of ButtonBase.ClickEvent.
      object[] parametersArray = new object[] { ButtonBase.ClickEvent };

      RoutedEventHandlerInfo[] invokedEvents = (RoutedEventHandlerInfo[])
              method.Invoke(eventHandlersStore, parametersArray);

      //save handlers to a dictionary for restore later
      foreach (var handlerInfo in invokedEvents ?? new RoutedEventHandlerInfo[0])
      {
        Delegate handlerDelegate = handlerInfo.Handler;

        //save handler to list
        try
        {
          // Dictionary.Add throws when the button already has an entry; the catch keeps the first
          // saved handler and lets the loop go on to the removal step.
          _buttonFunctionHash.Add(b, (RoutedEventHandler)handlerDelegate);
        }
        catch (Exception)
        {
          // a handler for this button is already saved
        }

        //remove handler
        if (clearAll ||
        (b.ToolTip.ToString() != CAPTURE_ENTIRE_FRAME &&
        b.ToolTip.ToString() != CAPTURE_CROPPED_FRAME &&
        b.ToolTip.ToString() != ERASE_ALL &&
        b.ToolTip.ToString() != ERASE_LAST_OBJECT))
        {
          // Example: in edit mode a button with tooltip Erase All keeps its handler and gains the
          // substitute, so a click runs both, while any other button loses its handler and runs
          // only the substitute.
          b.Click -= (RoutedEventHandler)handlerDelegate; // remove existing event handler for clicked event
        }
      }

      // Ensures every processed button has an entry, null when it had no Click handlers, so
      // RestoreButtonsFunctions visits it.
      if (!_buttonFunctionHash.ContainsKey(b))
        _buttonFunctionHash.Add(b, null);

      // attach new function to button (the four buttons above keep their old function as well);
      // an empty entry restores none
      if (subFunction != null)
        b.Click += subFunction;
    }

    /// <summary>
    /// Compares with Equals on the tooltip object, so only a tooltip that is that same string
    /// matches; returns null when none does.
    /// </summary>
    public ButtonBase GetButtonFromToolTip(string toolTip)
    {
      return this.stackPanel.Children.OfType<ButtonBase>()
            .Where(btn => btn.ToolTip.Equals(toolTip))
            .FirstOrDefault();
    }
    private List<ButtonBase> _buttonVisibilityCache = new List<ButtonBase>();
    /// <summary>
    /// Records the visible non-session buttons, replacing any earlier snapshot.
    /// </summary>
    public void SaveButtonsVisibility()
    {
      _buttonVisibilityCache.Clear();

      // save all visible buttons to list
      this.stackPanel.Children.OfType<ButtonBase>().ToList()
        .ForEach(btn =>
        {
          if (btn.ToolTip.ToString() != SESSION_CONTROL &&
            btn.Visibility == Visibility.Visible)
            _buttonVisibilityCache.Add(btn);
        });

    }
    public void RestoreButtonsVisibility()
    {
      // An empty snapshot means nothing was saved, so current visibility is left alone.
      if (_buttonVisibilityCache.Count == 0)
        return;

      // hide all buttons
      SetButtonsVisibility(Visibility.Collapsed);

      // restore saved buttons
      _buttonVisibilityCache.ForEach(btn =>
      {
        // SetButtonVisibility matches by tooltip, so every panel button sharing the cached
        // button's tooltip becomes visible.
        SetButtonVisibility(btn, Visibility.Visible);
      });

      // Cleared so a second restore without a new save does nothing.
      _buttonVisibilityCache.Clear();
    }
    private readonly Thickness _showBorder = new Thickness(1);
    private readonly Thickness _hideBorder = new Thickness(0);

    public void SetButtonsVisibility(Visibility isVisible)
    {
      //also works for hiding workflow buttons
      this.stackPanel.Children.OfType<ButtonBase>().ToList()
        .ForEach(btn =>
        {
          if (btn.ToolTip.ToString() != SESSION_CONTROL) //Excluded session control
            btn.Visibility = isVisible;
        });
    }

    public void SetButtonVisibility(ButtonBase item, int i, Visibility isVisible)
    {
      (this.stackPanel.Children[i] as ButtonBase).Visibility = isVisible;
    }


    public void SetButtonVisibility(ButtonBase item, Visibility isVisible)
    {
      // Checks every child and changes all with an equal tooltip; the cast expects each panel
      // child to be a ButtonBase.
      for (int index = 0; index < this.stackPanel.Children.Count; index++)
      {
        ButtonBase button = this.stackPanel.Children[index] as ButtonBase;

        if (button.ToolTip.Equals(item.ToolTip))
        {
          button.Visibility = isVisible;
        }
      }
    }

    /// <summary>
    /// Unlike the overload above, stops at the first button whose tooltip equals the string.
    /// </summary>
    public void SetButtonVisibilityByToolTip(string toolTip, Visibility isVisible)
    {
      for (int index = 0; index < this.stackPanel.Children.Count; index++)
      {
        ButtonBase button = this.stackPanel.Children[index] as ButtonBase;

        if (button.ToolTip.Equals(toolTip))
        {
          button.Visibility = isVisible;
          return;
        }
      }
    }

    /// <summary>
    /// IsChecked.Value needs each RadioButton in the panel to have a non-null state; the checked
    /// one's tooltip text is returned, or an empty string when none is checked.
    /// </summary>
    public string GetActiveRadioButtonName()
    {
      ButtonBase button = this.stackPanel.Children.OfType<ButtonBase>()
        .Where(b => b is RadioButton && ((RadioButton)b).IsChecked.Value)
        .FirstOrDefault();

      if (button != null)
        return button.ToolTip.ToString();
      return string.Empty;
    }

    #region IToolBar Members


    void IToolBar.DragStart()
    {
      SetDrag(true);
    }

    void IToolBar.DragEnd()
    {
      SetDrag(false);
    }

    void IToolBar.ShowToolbar()
    {
      // Raises a routed Click on btnShowTopBar so its click handling shows the bar.
      btnShowTopBar.RaiseEvent(new RoutedEventArgs(Button.ClickEvent));
    }

    void IToolBar.HideToolbar()
    {
      // Starts the fade-out immediately by calling the tick handler directly, leaving the timer as
      // it was.
      topFadeOutTimer_Tick(this, null);
    }

    #endregion

    /// <summary>
    /// Walks up the visual tree starting with current itself and returns the first T found, or null
    /// once the root is passed.
    /// </summary>
    private static T FindAncestor<T>(DependencyObject current)
      where T : DependencyObject
    {
      do
      {
        if (current is T)
          return (T)current;

        current = VisualTreeHelper.GetParent(current);
      } while (current != null);

      return null;
    }

    Point startPoint = new Point();

    private void PreviewMouseLeftButtonDown_Handler(object sender, MouseButtonEventArgs e)
    {
      // Stored as the origin for the drag threshold checked in MouseMoveStack_Handler.
      startPoint = e.GetPosition(null);
    }

    private void MouseMoveStack_Handler(object sender, MouseEventArgs e)
    {
      Point mousePos = e.GetPosition(null);
      Vector diff = startPoint - mousePos;

      // A drag starts only while the left button is held and the pointer has moved past the system
      // minimum drag distance on either axis; the button is found by walking up from the element
      // under the pointer, such as content inside it.
      if (e.LeftButton == MouseButtonState.Pressed)
      {
        // Get the dragged ButtonBase
        if (Math.Abs(diff.X) > SystemParameters.MinimumHorizontalDragDistance ||
            Math.Abs(diff.Y) > SystemParameters.MinimumVerticalDragDistance)
        {
          ButtonBase bb = FindAncestor<ButtonBase>((DependencyObject)e.OriginalSource);


          if (bb == null)
          {
            return;
          }

          // The format name myFormat is what the drag handlers test for; DoDragDrop does not
          // return until the drop completes or is cancelled.
          DataObject dataObject = new DataObject("myFormat", bb);
          DragDrop.DoDragDrop(bb, dataObject, DragDropEffects.Move);
        }
      }

    }

    private void DragEnter_Handler(object sender, DragEventArgs e)
    {
      // Shows the dragged button again when the drag comes back over the panel, reversing the
      // collapse in stackPanel_DragLeave.
      if (e.Data.GetDataPresent("myFormat"))
      {
        var item = e.Data.GetData("myFormat");

        if (!(item is ButtonBase))
          return;

        var button = (item) as ButtonBase;
        button.Visibility = Visibility.Visible;
      }
      // Refuses the drop when the data is not a dragged button or the event source is the sender
      // itself.
      if (!e.Data.GetDataPresent("myFormat") || sender == e.Source)
      {
        e.Effects = DragDropEffects.None;
      }
    }

    private void Drop_Handler(object sender, DragEventArgs e)
    {
      // Re-arms the fade-out timer and shows the bar, as IToolBar.DragEnd does.
      SetDrag(false);
    }

    private void stackPanel_DragLeave(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent("myFormat"))
      {
        var item = e.Data.GetData("myFormat");

        if (!(item is ButtonBase))
          return;

        var button = (item) as ButtonBase;

        // Workflow buttons stay visible when dragged out; others are collapsed and DLeaveEvent is
        // raised.
        if (button.Name == "Workflow")
          return;

        button.Visibility = Visibility.Collapsed;

        OnDLeaveEvent(e);
      } 
    }

    private void stackPanel_DragOver(object sender, DragEventArgs e)
    {
      if (e.Data.GetDataPresent("myFormat"))
      {
        var item = e.Data.GetData("myFormat");
        var stackPanel = sender as StackPanel;
        
        if (!(item is ButtonBase))
          return;

        // The target is the button under the pointer; over the dragged button itself, the handler
        // returns without moving anything.
        ButtonBase bb = FindAncestor<ButtonBase>((DependencyObject)e.OriginalSource);

        //Ignore the drag if it's coming from the item that it is currently being dragged.
        //Avoid crash when using HID-Mouse to control the UI
        if (bb == (item as ButtonBase))
          return;

        //take the dragged element out of its current position
        if (stackPanel.Children.Contains(item as ButtonBase))
        {
          stackPanel.Children.Remove(item as ButtonBase);
        }

        // Removal comes first so the index is taken without the dragged button. Example: with
        // children A, B, C, dragging C over A removes C, finds A at 0 and inserts C there, giving
        // C, A, B; over no button, dest is -1 and the button goes to the front.
        int dest = stackPanel.Children.IndexOf(bb);
        if (dest == -1)  // if no target button was found
          dest = 0;

        stackPanel.Children.Insert(dest, (item as ButtonBase));
      }
    }

    /// <summary>
    /// Hovering the show button fades the bar in, as clicking it does.
    /// </summary>
    private void btnShowTopBar_MouseEnter(object sender, System.Windows.Input.MouseEventArgs e)
    {
      Storyboard storyboard = (Storyboard)FindResource("TopBarFadeIn");
      storyboard.Begin(); 
    }

  }
}
