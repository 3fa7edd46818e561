/*
 * Exposes a chapter's localized name, icon and description and whether it is locked. The lock
 * state compares the chapter's Level against the player's level held in a LevelMessage. SetMessage
 * swaps that message and its change subscription, and a Level change re-notifies CurrentState.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
public class ChapterItemModel : BindableObject
{
    public string Name => global::Localization.Instance.Get(nestData?.Name);

    public string IconName => nestData.IconName;

    public string Description => global::Localization.Instance.Get(nestData?.Description);

    public State CurrentState => ItemState();
    private ChapterData nestData;
    private LevelMessage nestMessage;
    public enum State{Lock,Unlock}
    public ChapterItemModel(ChapterData data)
    {
        nestData = data;
    }

    public ChapterItemModel(ChapterData data,LevelMessage message)
    {
        nestData = data;
        SetMessage(message);
    }

    public void Release()
    {
        SetMessage(null);
    }

    public void ResetState()
    {
        
    }
    
    /// <summary>
    /// Detaches from the previous message before attaching the new one, so Release, which passes
    /// null, leaves no handler behind.
    /// </summary>
    public void SetMessage(LevelMessage message)
    {
        if (nestMessage != null)
        {
            nestMessage.PropertyChanged -= NestMessageOnPropertyChanged;
        }
        nestMessage = message;
        if (nestMessage != null)
        {
            nestMessage.PropertyChanged += NestMessageOnPropertyChanged;
        }
        NotifyAllPropertiesChanged();
    }

    private void NestMessageOnPropertyChanged(object sender, string property)
    {
        if (property == "Level")
        {
            NotifyPropertyChanged("CurrentState");
        }
    }
    
    /// <summary>
    /// Locked only when the chapter's level exceeds the message level: chapter 5 with level 4 is
    /// Lock, and with level 5 is Unlock. A message must be set first.
    /// </summary>
    State ItemState()
    {
        if (nestData.Level > nestMessage.Level)
        {
            return State.Lock;
        }
        else
        {
            return State.Unlock;
        }
    }
}
}
