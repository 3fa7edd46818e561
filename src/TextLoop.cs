/*
 * Shows a localized string on the attached Text and cycles suffixes after it at a fixed interval.
 * Awake resolves the base string and builds one reusable wait, OnEnable starts the loop, and a
 * language change replaces the base string, which appears at the next step.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Text))]
public class TextLoop : MonoBehaviour
{
    private Text text;
    public string key;
    [Min(0.01f)] public float interval;

    public string[] loopSuffixs;
    /// <summary>
    /// -1 means the base string is shown with no suffix.
    /// </summary>
    private int loopIndex = -1;

    private string originStr;

    private WaitForSeconds waitForSeconds;

    private void Awake()
    {
        this.text = GetComponent<Text>();

        this.originStr = Localization.Instance.Get(this.key);

        // Built once here, so changing interval after Awake does not change the wait.
        this.waitForSeconds = new WaitForSeconds(this.interval);
    }

    void Start()
    {
        Localization.Instance.LanguageChanged += OnLocalize;
    }

    private void OnEnable()
    {
        StartCoroutine(StartLoop());
    }

    private void OnDestroy()
    {
        Localization.Instance.LanguageChanged -= OnLocalize;
    }

    /// <summary>
    /// With suffixes [".", ".."] the text goes base, base., base.., then back to base, one step per
    /// interval. With no suffixes this loop never sets the text.
    /// </summary>
    private IEnumerator StartLoop()
    {
        if (this.loopSuffixs.Length == 0)
        {
            yield break;
        }
        while (true)
        {
            this.text.text = this.loopIndex == -1
                ? this.originStr
                : this.originStr + this.loopSuffixs[this.loopIndex];
            yield return this.waitForSeconds;
            this.loopIndex++;
            if (this.loopIndex >= this.loopSuffixs.Length)
            {
                this.loopIndex = -1;
            }
        }
    }

    void OnLocalize()
    {
        if (string.IsNullOrEmpty(this.key))
        {
            Debug.LogWarning("Key is empty", this.gameObject);
            return;
        }

        string str = Localization.Instance.Get(this.key);
        if (string.IsNullOrEmpty(str))
        {
            Debug.LogWarning(string.Format("Invalid key {0}", this.key), this.gameObject);
            return;
        }

        this.originStr = str;
    }
}
