/*
 * Keeps a bindable list of at most three toast messages, each removed once its timer, started from
 * duration, runs out. Awake creates the lists and sets the shared instance, Start registers the
 * binding source, Update counts the timers down, and Show adds new toasts.
 */
using System.Collections.Generic;
using Dravetix.DataBinding;
using UnityEngine;

public class ToastController : BindableMonoBehaviour
{
    private const string BindingName = "ToastController";
    public float duration = 2.0f;

    private const int MaxToastCount = 3;
    private bool enableMergeHint;
    private string mergeHintText;
    private ObservableList<ToastItemModel> itemList;
    private List<ToastItemModel> pendingItemList; //Ready to delete
    private static ToastController instance;

    #region Binding Properties

    public ObservableList<ToastItemModel> ItemList
    {
        get { return itemList; }
        set { SetProperty(ref this.itemList, value); }
    }

    public bool EnableMergeHint
    {
        get { return this.enableMergeHint; }
        set { SetProperty(ref this.enableMergeHint, value); }
    }

    public string MergeHintText
    {
        get { return this.mergeHintText; }
        set { SetProperty(ref this.mergeHintText, value); }
    }

    #endregion

    /// <summary>
    /// Falls back to a scene search when no instance is set, and returns null after logging if none
    /// is found.
    /// </summary>
    public static ToastController Instance
    {
        get
        {
            if (!instance)
            {
                instance = FindObjectOfType(typeof(ToastController)) as ToastController;
                if (!instance)
                {
                    Debug.Log("Can not find ToastController instance");
                }
            }
            return instance;
        }
    }

    void Awake()
    {
        this.itemList = new ObservableList<ToastItemModel>();
        this.pendingItemList = new List<ToastItemModel>();
        instance = this;
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);

        this.itemList.Clear();
        this.itemList = null;

        this.pendingItemList.Clear();
        this.pendingItemList = null;

        instance = null;
    }

    // Use this for initialization
    void Start()
    {
        BindUtility.AddSource(this, BindingName);
    }

    // Update is called once per frame
    void Update()
    {
        for (int i = 0; i < this.itemList.Count; i++)
        {
            ToastItemModel item = this.itemList[i];
            // Unscaled time lets toasts expire even while Time.timeScale is 0.
            item.timer -= Time.unscaledDeltaTime;

            if (item.timer < 0f)
            {
                this.pendingItemList.Add(item);
            }
        }

        // Removal waits until after the scan because removing from itemList inside the index loop
        // would skip the item after each removed one.
        for (int i = 0; i < this.pendingItemList.Count; i++)
        {
            var item = this.pendingItemList[i];
            this.itemList.Remove(item);
        }

        if (this.pendingItemList.Count > 0)
        {
            this.pendingItemList.Clear();
        }
    }

    /// <summary>
    /// Empty text and a zero or negative duration add nothing. With three toasts shown, the oldest
    /// at index 0 is dropped before the new one is added, so the list never goes past
    /// MaxToastCount.
    /// </summary>
    public void Show(string text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }
        if (Mathf.Approximately(0f, duration))
        {
            return;
        }
        if (duration < 0f)
        {
            return;
        }
        var item = new ToastItemModel(text, duration);
        if (this.itemList.Count >= MaxToastCount)
        {
            this.itemList.RemoveAt(0);
        }
        this.itemList.Add(item);
    }
}
