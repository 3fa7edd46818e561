/*
 * A bindable toast entry holding text, an icon string and a countdown timer that ToastController
 * lowers each frame.
 */
using Dravetix.DataBinding;

public class ToastItemModel : BindableObject
{
    #region Binding Properties

    private string itemText;

    public string ItemText
    {
        get { return this.itemText; }
        set { SetProperty(ref this.itemText, value); }
    }
    
    #endregion
    
    #region Binding Properties

    private string itemIcon;

    public string ItemIcon
    {
        get { return this.itemIcon; }
        set { SetProperty(ref this.itemIcon, value); }
    }
    
    #endregion

    public ToastItemModel(string text,float duration)
    {
        // The fields are set directly, bypassing SetProperty, while the new item is not yet in any
        // list.
        this.timer = duration;
        this.itemText = text;
    }

    internal float timer;
}
