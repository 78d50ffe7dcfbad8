/*
 * Central event hub for the program. Callers raise progress, item, loading, action and help
 * notifications through the public methods, and each method forwards to its event only when a
 * handler is attached. ActionStarted and ActionFinished share a counter under a lock, so
 * ActionRunningStarted fires only when the count goes from zero to one, and AllRunningActionsEnded
 * fires only when it falls back to zero. These two calls are expected to come in pairs.
 * HelpChanged records the last visibility so CurrentHelpState can report it later.
 */
using GothicQuestVerwaltung.Helper;
using GothicQuestVerwaltung.Model;

namespace GothicQuestVerwaltung.Model
{
  public class Events
  {
    public delegate void UpdateProgressBarEvent(string inProgressBarIdentifier, int inCurrent, int inMax, string inDescription);

    public event UpdateProgressBarEvent ProgressBarUpdated;

    public void UpdatedProgressBar(string inProgressBarIdentifier, int inCurrent, int inMax, string inDescription)
    {
      if (ProgressBarUpdated != null)
        ProgressBarUpdated(inProgressBarIdentifier, inCurrent, inMax, inDescription);
    }

    public delegate void ItemUpdatedEvent(GothicItem inItem);
    public event ItemUpdatedEvent ItemUpdated;
    public void UpdateItem(GothicItem inItem)
    {
      if (ItemUpdated != null)
        ItemUpdated(inItem);
    }

    public delegate void StateChangedEvent();
    public event StateChangedEvent DataLoading;

    public void LoadingData()
    {
      if (DataLoading != null)
        DataLoading();
    }

    public event StateChangedEvent DataLoaded;
    public void LoadingDataFinished()
    {
      if (DataLoaded != null)
        DataLoaded();
    }

    public event StateChangedEvent ActionRunningStarted;
    /// <summary>
    /// Number of actions started and not yet finished, guarded by _actionLock. For example, start,
    /// start, finish raises the start event once and the end event not at all.
    /// </summary>
    private int ActionCounter = 0;
    private readonly object _actionLock = new object();
    public void ActionStarted()
    {
      lock (_actionLock)
      {
        ActionCounter++;
        if (ActionCounter > 1)
          return;
      }
      if (ActionRunningStarted != null)
        ActionRunningStarted();
    }

    public event StateChangedEvent AllRunningActionsEnded;
    public void ActionFinished()
    {
      lock (_actionLock)
      {
        ActionCounter--;
        if (ActionCounter > 0)
          return;
        // A finish without a matching start would push the count below zero, so it is reset to
        // zero and no end event is raised.
        if (ActionCounter < 0)
        {
          ActionCounter = 0;
          return;
        }
      }
      if (AllRunningActionsEnded != null)
        AllRunningActionsEnded();
    }

    public delegate void HelpChangedDelegate(bool inVisibility);
    public event HelpChangedDelegate HelpChangedEvent;
    private bool _currentHelpState = false;
    private readonly object _helpLock = new object();

    public bool CurrentHelpState
    {
      get { return _currentHelpState; }
    }

    public void HelpChanged(bool inVisibility)
    {
      lock (_helpLock)
      {
        _currentHelpState = inVisibility;
        // The handler runs inside the lock, so concurrent HelpChanged calls deliver their
        // notifications one after another.
        HelpChangedEvent?.Invoke(inVisibility);
      }
    }
  }
}
