/*
 * A bindable view model for the sound, effect and vibration switches and the current language.
 * Start creates the commands, registers the object as a binding source and then calls LoadData,
 * which assigns each switch through its property so the setter pushes it on and saves it to
 * PlayerPrefs. The toggle commands use the same setters, and each switch setter also sets
 * SettingConfig, which decides on the next load whether saved values or the all-on defaults are
 * used.
 */
using Dravetix.DataBinding;
using Dravetix.Platform;
using UnityEngine;

public class GameSettingViewModel : BindableMonoBehaviour
{
    private const string BindingName = "GameSettingViewModel";

    /// <summary>
    /// These names are both PlayerPrefs keys and, for the switches, the property names passed to
    /// SetProperty.
    /// </summary>
    public const string SettingConfigString = "SettingConfig";

    public const string SoundSwitchString = "SoundSwitch";

    public const string EffectSwitchString = "EffectSwitch";

    public const string VibrationSwitchString = "VibrationSwitch";

    #region Binding Properties

    private bool settingConfig;

    public bool SettingConfig
    {
        get { return settingConfig; }

        // The assigned value is ignored: any assignment sets the flag and its stored key to true,
        // so once a switch has been written, LoadData reads the saved switches instead of
        // defaults.
        set
        {
            settingConfig = true;
            PlayerPrefsSetBool(SettingConfigString, true);
        }
    }

    private bool soundSwitch;
    public bool SoundSwitch
    {
        get { return this.soundSwitch; }
        set
        {
            // The audio manager, PlayerPrefs and SettingConfig are updated only when SetProperty
            // returns true, while EffectSwitch and VibrationSwitch do this on every assignment.
            if (SetProperty(ref this.soundSwitch, value, SoundSwitchString))
            {
                if (GameAudioManager.Instance)
                {
                    GameAudioManager.Instance.SetSoundSwitch(value);
                }
                PlayerPrefsSetBool(SoundSwitchString, value);
                PlayerPrefs.Save();
                SettingConfig = true;                
            }
        }
    }

    private bool effectSwitch;
    public bool EffectSwitch
    {
        get { return this.effectSwitch; }
        set
        {
            SetProperty(ref this.effectSwitch, value, EffectSwitchString);
            if (GameAudioManager.Instance)
            {
                GameAudioManager.Instance.SetEffectSwitch(value);
            }
            PlayerPrefsSetBool(EffectSwitchString, value);
            PlayerPrefs.Save();
            SettingConfig = true;
        }
    }

    private bool vibrationSwitch;
    public bool VibrationSwitch
    {
        get { return this.vibrationSwitch; }
        set
        {
            SetProperty(ref this.vibrationSwitch, value, VibrationSwitchString);
            
            PlayerPrefsSetBool(VibrationSwitchString, value);
            PlayerPrefs.Save();
            SettingConfig = true;

            VibrationManager.Instance.enabledVibration = vibrationSwitch;
        }
    }
    
    public string LanguageName
    {
        get { return Localization.Instance.Get(Localization.StringId.CurrentLanguage); }
    }

    public ICommand CloseCommand { get; private set; }
    public ICommand RestoreCommand { get; private set; }
    public ICommand RemoveAdsCommand { get; private set; }
    public ICommand SwitchSoundCommand { get; private set; }
    public ICommand SwitchEffectCommand { get; private set; }
    public ICommand SwitchVibrationCommand { get; private set; }
    public ICommand LastLanguage { get; private set; }
    public ICommand NextLanguage { get; private set; }
    public ICommand JoinQQCommand { get; private set; }
    

    #endregion
    void Start()
    {
        CloseCommand = new RelayCommand(BackMessagebox);
        RestoreCommand = new RelayCommand(Restore);
        RemoveAdsCommand = new RelayCommand(RemoveAds);
        SwitchSoundCommand = new RelayCommand(SwitchSound);
        SwitchEffectCommand = new RelayCommand(SwitchEffect);
        SwitchVibrationCommand = new RelayCommand(SwitchVibration);
        // Steps one language back (-1) or forward (1) through LanguageController, then raises a
        // change for LanguageName, since that property has no backing field and only reads the
        // current language text.
        LastLanguage = new RelayCommand(() =>
        {
            var language = LanguageController.Instance.GetNextLanguage(-1);
            Localization.Instance.Language = language;
            NotifyPropertyChanged(nameof(LanguageName));
        });
        NextLanguage = new RelayCommand(() =>
        {
            var language = LanguageController.Instance.GetNextLanguage(1);
            Localization.Instance.Language = language;
            NotifyPropertyChanged(nameof(LanguageName));
        });
        JoinQQCommand = new RelayCommand(JoinQQ);

        // The commands are created before the object is registered as a binding source, and
        // LoadData runs after registration.
        BindUtility.AddSource(this, BindingName);
        LoadData();
    }

    void OnDestroy()
    {
        BindUtility.RemoveSource(this);
    }
    
    /// <summary>
    /// Each toggle flips the switch through its property, so the whole setter runs, including
    /// saving and setting SettingConfig.
    /// </summary>
    void SwitchSound()
    {
        PlayButtonAudio();
        SoundSwitch = !SoundSwitch;
    }

    void SwitchEffect()
    {
        PlayButtonAudio();
        EffectSwitch = !EffectSwitch;
    }

    void SwitchVibration()
    {
        PlayButtonAudio();
        VibrationSwitch = !VibrationSwitch;
    }

    void RemoveAds()
    {
        PlayButtonAudio();
    }

    void Restore()
    {       
        PlayButtonAudio();
        ServiceProviderManager.Instance.RestorePurchases(false);
    }

    void BackMessagebox()
    {
        MessageBoxManager.Instance.CloseCurrentMessagebox(closeWithBackKey:true);
    }

    /// <summary>
    /// A missing key reads as false. On first launch settingConfig is false, so all three switches
    /// are set to true through their setters, which save them and set SettingConfig to true; the
    /// next launch then reads those saved values.
    /// </summary>
    void LoadData()
    {
        
        settingConfig = PlayerPrefsGetBool(SettingConfigString);
        if (settingConfig)
        {
            SoundSwitch = PlayerPrefsGetBool(SoundSwitchString);
            EffectSwitch = PlayerPrefsGetBool(EffectSwitchString);
            VibrationSwitch = PlayerPrefsGetBool(VibrationSwitchString);
        }
        else
        {
            SoundSwitch = true;
            EffectSwitch = true;
            VibrationSwitch = true;
        }
    }

    /// <summary>
    /// Stores true as 1 and false as 0 and saves at once, so the Save calls in the switch setters
    /// repeat this write.
    /// </summary>
    public static void PlayerPrefsSetBool(string name, bool value)
    {
        PlayerPrefs.SetInt(name, value ? 1 : 0);
        PlayerPrefs.Save();
    }

    public static bool PlayerPrefsGetBool(string name)
    {
        // Any nonzero value reads as true; an absent key gives GetInt's default of 0 and so false.
        return PlayerPrefs.GetInt(name) != 0;
    }

    void PlayButtonAudio()
    {
        if (GameAudioManager.Instance)
        {
        }
    }
    void JoinQQ()
    {
    }
}
