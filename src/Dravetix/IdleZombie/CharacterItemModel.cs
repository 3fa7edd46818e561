/*
 * Binds a character's static CharacterData and its CharacterItem state for display, hiding name
 * and description until unlocked. It also carries per-character task info (type, progress, icon)
 * and projects the linked CharacterEntity to screen space for overlays. The NewFlag is mirrored
 * into the red point view model. Changes on the CharacterItem are forwarded as property
 * notifications, and Release detaches that handler and drops the entity.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;
using UnityEngine;

namespace Dravetix.IdleZombie
{
public class CharacterItemModel : BindableObject
{
    private CharacterData nestData;
    public CharacterData NestData => nestData;
    private CharacterItem nestMessage;
    public CharacterItem NestMessage => nestMessage;
    public string Name
    {
        get
        {
            if (!Unlocked)
            {
                return "???";
            }
            return global::Localization.Instance.Get(nestData.Name);
        }
    }

    public string IconName => nestData.IconName;

    public string Description
    {
        get
        {
            if (!Unlocked)
            {
                return "??????";
            }

            return global::Localization.Instance.Get(nestData.Description);
        }
    }

    public string PrefabName => nestData.PrefabName;

    public Dravetix.Data.Grade Grade => nestData.Grade;

    /// <summary>
    /// Relies on CharacterState ordering: any state at or after Unlocked counts as unlocked.
    /// Requires a non-null message.
    /// </summary>
    public bool Unlocked => nestMessage.State >= CharacterState.Unlocked;

    public bool NewFlag => nestMessage.NewFlag;

    public CharacterState State => nestMessage.State;
    private TaskType curTaskType;

    public TaskType CurTaskType
    {
        get { return curTaskType; }
        set { SetProperty(ref curTaskType, value); }
    }

    private float taskProgress;

    public float TaskProgress
    {
        get { return taskProgress; }
        set
        {
            if (SetProperty(ref taskProgress, value))
            {
                NotifyPropertyChanged("TaskProgressDesc");
            }
        }
    }

    /// <summary>
    /// P0 multiplies by 100 and rounds to no decimals in the current culture, e.g. 0.456 shows as
    /// about 46%.
    /// </summary>
    public string TaskProgressDesc => string.Format("{0:P0}", taskProgress);

    public Vector2 ScreenPos
    {
        get
        {
            // Returns a far off-screen point (10000, 10000) when no entity is attached, so
            // overlays bound to it fall outside the view.
            if (characterEntity == null)
            {
                return Vector2.one * 10000;
            }
            // The Vector3 from WorldToScreenPoint converts implicitly to Vector2, dropping depth.
            return SceneCameraController.Instance.sceneCamera.WorldToScreenPoint(characterEntity.root.position + characterEntity.uiOffset);
        }
    }

    private string taskIconName;

    public string TaskIconName
    {
        get { return taskIconName; }
        set { SetProperty(ref taskIconName, value); }
    }

    public ICommand CheckNewFlagCommand { get; set; }

    public CharacterEntity characterEntity;
    /// <summary>
    /// A null message is allowed and leaves the model unsubscribed; getters that read nestMessage
    /// then cannot be used.
    /// </summary>
    public CharacterItemModel(CharacterData data, CharacterItem message)
    {
        nestData = data;
        if (message != null)
        {
            nestMessage = message;
            nestMessage.PropertyChanged += NestMessage_PropertyChanged;
        }
    }

    public void Release()
    {
        if (nestMessage != null)
        {
            nestMessage.PropertyChanged -= NestMessage_PropertyChanged;
        }

        characterEntity = null;
    }

    /// <summary>
    /// A State change can flip Unlocked, and with it Name and Description, so everything is
    /// re-notified.
    /// </summary>
    private void NestMessage_PropertyChanged(object sender, string propertyName)
    {
        if (propertyName == "State")
        {
            NotifyAllPropertiesChanged();
        }

        if (propertyName == "NewFlag")
        {
            NotifyPropertyChanged("NewFlag");
            RefreshRedPoint();
        }
    }
    

    private RedPointViewModel redPointVM;
    
    
    public void RefreshScreenPos()
    {
        // Position updates are only pushed while a task is shown.
        if (curTaskType == TaskType.None)
        {
            return;
        }

        NotifyPropertyChanged("ScreenPos");
    }

    public void UnlockCharacter()
    {
        ClientService.Instance.ServerService.UnlockCharacter(nestData.ItemID);
    }

    /// <summary>
    /// The red point view model is fetched lazily once. The entry is keyed by the character's
    /// ItemID with count 1, registered while NewFlag is set and unregistered otherwise.
    /// </summary>
    public void RefreshRedPoint()
    {
        if (nestMessage == null)
        {
            return;
        }

        bool showRed = nestMessage.NewFlag;
        if (redPointVM == null)
        {
           redPointVM = ViewModelManager.Instance.GetViewModel<RedPointViewModel>();
        }

        if (showRed)
        {
            redPointVM.RegisterRedPoint(RedPointType.UnlockCharacter, nestData.ItemID, 1);
            return;
        }

        redPointVM.UnegisterRedPoint(RedPointType.UnlockCharacter, nestData.ItemID, 1);
    }
}
}
