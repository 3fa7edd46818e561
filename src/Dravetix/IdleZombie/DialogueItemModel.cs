/*
 * Models one dialogue line for binding: localized content, display type, duration and a two-entry
 * list of speaker models, left first and right second. The constructor picks CurrentModel for
 * single-speaker types. DialogueCharacterItemModel wraps a speaker record for icon and name
 * display.
 */
using Dravetix.Data;
using Dravetix.DataBinding;
using Dravetix.LocalServer;

namespace Dravetix.IdleZombie
{
public class DialogueItemModel : BindableObject
{
    private DialoguePartData nestData;

    private ObservableList<DialogueCharacterItemModel> characterItemModels;

    public ObservableList<DialogueCharacterItemModel> CharacterItemModels
    {
        get { return characterItemModels; }
    }

    private DialogueCharacterItemModel currentModel;

    public DialogueCharacterItemModel CurrentModel
    {
        get { return currentModel; }
        set { SetProperty(ref currentModel, value); }
    }
    
    public string DialogueContent => global::Localization.Instance.Get(nestData.Content);

    /// <summary>
    /// With no part data, type falls back to the enum default and Duration to 0.
    /// </summary>
    public DialogueType DialogueType => nestData?.Type ?? default(DialogueType);

    public ICommand ContinueCommand { get; set; }
    public float Duration => nestData?.Duation ?? 0;

    public DialogueItemModel(DialoguePartData itemData)
    {
        nestData = itemData;
        characterItemModels = new ObservableList<DialogueCharacterItemModel>();

        var leftChar=new DialogueCharacterItemModel(GameDataSet.Instance.GetSpeakerData(nestData.LeftID));
        characterItemModels.Add(leftChar);

        // For LeftOnly or RightOnly the matching speaker becomes CurrentModel; any other type
        // leaves it null.
        if (itemData.Type == DialogueType.LeftOnly)
        {
            CurrentModel = leftChar;
        }
        
        var rightChar=new DialogueCharacterItemModel(GameDataSet.Instance.GetSpeakerData(nestData.RightID));
        characterItemModels.Add(rightChar);

        if (itemData.Type == DialogueType.RightOnly)
        {
            CurrentModel = rightChar;
        }
        
    }

    public void Release()
    {
        
    }
}


public class DialogueCharacterItemModel : BindableObject
{
    private SpeakerData speakerData;
    public string IconName => speakerData?.IconName;
    public string Name => global::Localization.Instance.Get(speakerData?.Name);

    /// <summary>
    /// The icon is shown only when speaker data exists; otherwise Name localizes a null key.
    /// </summary>
    public bool ShowIcon => speakerData != null;
    
    public DialogueCharacterItemModel(SpeakerData itemData)
    {
        speakerData = itemData;
    }
}
}
