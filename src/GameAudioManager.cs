/*
 * Plays the game's music and sound effects through AudioSources that sit as named children of this
 * object. The sources are indexed by child name and reached through the AudioName enum, whose
 * values are turned into those names. Awake builds both lookups and picks the background track
 * from loopBgmArray using an index kept in PlayerPrefs. FadeBgm and ChangeBGMAudio later swap
 * loopBgm, while StoreBgmState and OnEnable carry its clip name and position from one instance to
 * the next through static fields. Volume changes over time run as realtime coroutines, and
 * isSoundMute, set from the stored settings, silences most play calls.
 */
using Dravetix.Utility;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Text;
using UnityEngine;
using UnityEngine.Audio;
using UnityEngine.SceneManagement;

public class GameAudioManager : MonoBehaviour
{
    /// <summary>
    /// One playable source in a named pool. owner is the object that last started it through
    /// PlayMultipleAudio, and StopMultipleAudio compares it by reference.
    /// </summary>
    [Serializable]
    public class MultipleAudioUnit
    {
        public string audioName;
        public AudioSource audio;

        internal object owner;
    }

    /// <summary>
    /// Seconds used both for the resume fade-in in OnEnable and for FadeOutBgm.
    /// </summary>
    public static float bgmFadeInTime = 2f;

    /// <summary>
    /// StoreBgmState fills this together with previousBgm. Both are static, so they outlive this
    /// component and reach the next instance's OnEnable, which resumes from this position only when
    /// the clip names match.
    /// </summary>
    public static float bgmPlayTime;

    public static string previousBgm;

    /// <summary>
    /// PlayerPrefs key holding the index into loopBgmArray; an unset key reads as 0, which selects
    /// the first track.
    /// </summary>
    public const string GameBGMAudioKey = "Game.CurrentBGM.Audio";

    public bool IsSoundMute
    {
        get
        {
            return this.isSoundMute;
        }
    }


    public GameObject baseAudioPrefab;

    /// <summary>
    /// Target volume of every fade-in and the volume XOut restores after stopping, so it governs
    /// music as well as effects.
    /// </summary>
    public float maxSfxVolume;

    /// <summary>
    /// The source currently treated as background music. SetEffectSwitch skips the pooled source
    /// with the same name, and a FadeBgm crossfade replaces it only when the fade finishes.
    /// </summary>
    public AudioSource loopBgm;

    public AudioSource[] loopBgmArray;

    public bool enableMultipleAudio;

    private bool isSoundMute;

    /// <summary>
    /// Non-null while a FadeBgm transition is running; FadeBgm refuses new requests until it is
    /// cleared.
    /// </summary>
    private AudioSource pendingBgm;

    /// <summary>
    /// Caches each enum value's name so play calls do not call ToString every time.
    /// </summary>
    private Dictionary<AudioName, string> audioNameDictionary;

    /// <summary>
    /// Maps a child object name to its pooled sources. Index 0 is the child found in Awake, and
    /// later entries are clones added by PlayMultipleAudio.
    /// </summary>
    private Dictionary<string, List<MultipleAudioUnit>> mutipleAudioDictionary;


    public static GameAudioManager Instance
    {
        get
        {
            // After OnDisable clears the field, the next read searches the scene again, unless
            // released is set, in which case callers get null.
            if (instance == null)
            {
                if (released)
                    return null;

                instance = FindObjectOfType<GameAudioManager>();
            }

            return instance;
        }
    }

    /// <summary>
    /// Upper bound on sources per name, counting the original child. With 10, an eleventh
    /// overlapping PlayMultipleAudio call for that name is dropped.
    /// </summary>
    public int maxAudioCount = 10;

    private static GameAudioManager instance;

    private static bool released;

    

    private void Awake()
    {
        // The stored index must lie within loopBgmArray.
        var index = PlayerPrefs.GetInt(GameBGMAudioKey);
        this.loopBgm = this.loopBgmArray[index];
        this.mutipleAudioDictionary = new Dictionary<string, List<MultipleAudioUnit>>();
        this.audioNameDictionary = new Dictionary<AudioName, string>();

        // Each direct child becomes a pool keyed by its object name and must carry an AudioSource.
        for (int childCounter = 0; childCounter < base.transform.childCount; childCounter++)
        {
            MultipleAudioUnit multipleAudioUnit = new MultipleAudioUnit
            {
                audioName = base.transform.GetChild(childCounter).name,
                audio = base.transform.GetChild(childCounter).GetComponent<AudioSource>(),

            };
            multipleAudioUnit.audio.playOnAwake = false;

            // When two children share a name, only the first is registered, and the later one
            // never plays through this manager.
            if (!this.mutipleAudioDictionary.ContainsKey(multipleAudioUnit.audioName))
            {
                this.mutipleAudioDictionary.Add(multipleAudioUnit.audioName, new List<MultipleAudioUnit>()
				{
				    multipleAudioUnit
				});
            }
        }
        instance = this;

        // Keys every AudioName value by its name, so an enum value reaches the child object of the
        // same name; a value with no such child makes the later play, stop and fade calls do
        // nothing.
        foreach (AudioName en in Enum.GetValues(typeof(AudioName)))
        {
            audioNameDictionary.Add(en, en.ToString());
        }
    }

    private void OnEnable()
    {
        if (this.loopBgm != null)
        {
            if (!this.loopBgm.isPlaying)
            {
                // Resumes only when the same clip was playing before: it jumps to the stored
                // position and fades in, so the next instance continues the track instead of
                // restarting it. Any other track starts from the beginning. loopBgm must have a
                // clip here.
                if (GameAudioManager.previousBgm == this.loopBgm.clip.name)
                {
                    this.loopBgm.time = GameAudioManager.bgmPlayTime;
                    StartCoroutine(this.XIn(GameAudioManager.bgmFadeInTime, this.loopBgm, null));
                }
                else
                {
                    this.loopBgm.Play();
                }
            }
        }
        // Runs after Play so a stored sound-off setting mutes the track that just started.
        UpdateSetting();
    }

    private void Start()
    {
        // Runs again in Start, after the Awake calls of objects loaded with this one.
        UpdateSetting();
    }

    private void OnDisable()
    {
        // Cleared so Instance looks the manager up again, and pendingBgm is dropped so FadeBgm is
        // not left blocked after re-enabling.
        instance = null;
        pendingBgm = null;
    }

    public void ChangeBGMAudio()
    {
        if(loopBgm != null)
        {
            loopBgm.Stop();
        }
        // Steps to the next track and wraps: with three tracks and a stored index of 2, index
        // becomes 3 and wraps to 0. The step comes from the stored index, not from loopBgm, so a
        // track picked by FadeBgm does not change which one comes next.
        int index = PlayerPrefs.GetInt(GameBGMAudioKey) + 1;
        if (index >= this.loopBgmArray.Length)
        {
            index = 0;
        }
        this.loopBgm = this.loopBgmArray[index];
        if (loopBgm != null)
        {
            loopBgm.Play();
        }
        PlayerPrefs.SetInt(GameBGMAudioKey, index);
    }

    public void StoreBgmState()
    {
        // loopBgm and its clip must be set.
        GameAudioManager.previousBgm = this.loopBgm.clip.name;
        GameAudioManager.bgmPlayTime = loopBgm.time;
    }

    public void FadeOutBgm()
    {
        // Reuses bgmFadeInTime as the fade-out length. XOut stops and rewinds the track at the end
        // and restores its volume to maxSfxVolume.
        StartCoroutine(this.XOut(GameAudioManager.bgmFadeInTime, this.loopBgm));
    }

    private void ResumeAudioPlay()
    {
        // UpdateSetting runs first and reports whether the track ended up muted; only an unmuted
        // track is unpaused.
        if (this.loopBgm != null && !UpdateSetting())
        {
            this.loopBgm.UnPause();
        }
    }


    private bool UpdateSetting()
    {
        // Stored settings apply only once SettingConfig is true; before that the current mute
        // state is left as it is. SoundSwitch off sets both isSoundMute and the track's mute flag.
        if (GameSettingViewModel.PlayerPrefsGetBool("SettingConfig"))
        {
            isSoundMute = !GameSettingViewModel.PlayerPrefsGetBool("SoundSwitch");
            if (this.loopBgm != null)
            {
                this.loopBgm.mute = !GameSettingViewModel.PlayerPrefsGetBool("SoundSwitch");
                // The track on an object named InGame_BGM keeps playing while AudioListener.pause
                // is set.
                if (loopBgm.name == "InGame_BGM")
                {
                    loopBgm.ignoreListenerPause = true;
                }
            }
        }

        // Reports the track's mute flag, or false when there is no track.
        return !loopBgm ? false : loopBgm.mute;
    }
   
    public void FadeBgm(float duration, string dest)
    {
        // Only one FadeBgm transition runs at a time; a request made while pendingBgm is set is
        // dropped rather than queued.
        if (dest == null || pendingBgm)
        {
            return;
        }
        var bgmOn = GameSettingViewModel.PlayerPrefsGetBool("SoundSwitch");
        // With no current music, the destination just fades in. pendingBgm is released when that
        // fade finishes, or when the object is disabled, which stops the fade.
        if (!loopBgm)
        {
            this.mutipleAudioDictionary.TryGetValue(dest, out var destAudioUnit);
            if (destAudioUnit == null)
            {
                return;
            }
            // Uses the first pooled source under that name. Its mute follows SoundSwitch as read
            // directly, whether or not SettingConfig is set.
            loopBgm = destAudioUnit[0].audio;
            loopBgm.Play();
            loopBgm.mute = !bgmOn;
            pendingBgm = loopBgm;
            StartCoroutine(this.XIn(duration, loopBgm, () =>
            {
                pendingBgm = null;
            }));
            return;
        }

        // Asking for the track already playing, matched by object name, does nothing.
        if (loopBgm.name == dest)
        {
            return;
        }

        this.mutipleAudioDictionary.TryGetValue(dest, out var destBgmAudioUnit);
        if(destBgmAudioUnit == null)
        {
            return;
        }
        // The destination is muted per SoundSwitch before XFade starts it. loopBgm keeps pointing
        // at the old track until the crossfade ends, and then the callback swaps it and releases
        // pendingBgm.
        pendingBgm = destBgmAudioUnit[0].audio;
        pendingBgm.mute = !bgmOn;
        StartCoroutine(this.XFade(duration, this.loopBgm, destBgmAudioUnit[0].audio, () =>
        {
            loopBgm = destBgmAudioUnit[0].audio;
            pendingBgm = null;
        }));
    }

    public void FadeAudio(float duration, AudioName source, AudioName dest)
    {
        // Ignored while sound is muted. Both names must have pools, and only the first source of
        // each pool is faded.
        if (IsSoundMute)
        {
            return;
        }

        this.mutipleAudioDictionary.TryGetValue(this.audioNameDictionary[source], out var sourceUnit);
        this.mutipleAudioDictionary.TryGetValue(this.audioNameDictionary[dest], out var destUnit);

        if (sourceUnit == null || destUnit == null)
        {
            return;
        }

        StartCoroutine(this.XFade(duration, sourceUnit[0].audio, destUnit[0].audio));
    }

    public void FadeOutInAudio(float inDuration, float outDuration, float waitTime, float minVolume, AudioName audioName)
    {
        // Unlike FadeAudio, this fade is not gated by isSoundMute.
        this.mutipleAudioDictionary.TryGetValue(this.audioNameDictionary[audioName], out var sourceUnit);
        if (sourceUnit == null)
        {
            return;
        }

        StartCoroutine(this.XFadeOutIn(inDuration, outDuration, waitTime, minVolume, sourceUnit[0].audio));
    }

    public void SetSoundSwitch(bool soundSwitch)
    {
        if (this.loopBgm != null)
        {
            this.loopBgm.mute = !soundSwitch;
            // Volume is forced to 1 or 0 together with mute, so switching back on restores full
            // volume whatever maxSfxVolume is.
            this.loopBgm.volume = soundSwitch ? 1.0f : 0;
        }
        isSoundMute = !soundSwitch;
    }

    public void SetEffectSwitch(bool effectSwitch)
    {
        // Covers every pooled source, clones included, except the one named like loopBgm; when
        // loopBgm is null nothing changes at all.
        foreach (var listAudioUnit in this.mutipleAudioDictionary)
        {
            foreach (var audioUnit in listAudioUnit.Value)
            {
                if (this.loopBgm != null && audioUnit.audioName != this.loopBgm.name)
                {
                    audioUnit.audio.mute = !effectSwitch;
                    audioUnit.audio.volume = effectSwitch ? 1.0f : 0;
                }
            }
        }
    }

    public void MuteAllAudio()
    {
        this.SetSoundSwitch(false);
        this.SetEffectSwitch(false);
    }

    public void ResumeAllAudio()
    {
        var soundSwitch = GameSettingViewModel.PlayerPrefsGetBool("SoundSwitch");
        var effectSwitch = GameSettingViewModel.PlayerPrefsGetBool("EffectSwitch");

        // Before any setting has been saved, both switches default to on.
        if (!GameSettingViewModel.PlayerPrefsGetBool("SettingConfig"))
        {
            soundSwitch = true;
            effectSwitch = true;
        }

        this.SetSoundSwitch(soundSwitch);
        this.SetEffectSwitch(effectSwitch);
    }

    public void PlaySingleAudio(AudioName audioName)
    {
        PlaySingleAudio(this.audioNameDictionary[audioName]);
    }

    public void PlayAudioIgnorePause(AudioName audioName)
    {
        PlayAudioIgnorePause(this.audioNameDictionary[audioName]);
    }

    public void PlayAudioIgnorePause(string audioName)
    {
        // The source is started only when idle, so repeated calls never restart it.
        // ignoreListenerPause stays set on it for later plays too.
        if (IsSoundMute)
        {
            return;
        }

        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            var unit = this.mutipleAudioDictionary[audioName][0];

            if (!unit.audio.isPlaying)
            {
                unit.audio.ignoreListenerPause = true;
                unit.audio.Play();
            }
        }
    }

    public void PlayeInterruptSingleAudio(AudioName audioName)
    {
        InterruptPlaySingleAudio(this.audioNameDictionary[audioName]);
    }

    public void RandomPitchPlayAudio(AudioName audioName)
    {
        PlayRandomPitchAudio(audioNameDictionary[audioName]);
    }

    public void StopSingleAudio(AudioName audioName)
    {
        this.StopSingleAudio(this.audioNameDictionary[audioName]);
    }

    public void PlayMultipleAudio(AudioName audioName, object owner)
    {
        PlayMultipleAudio(this.audioNameDictionary[audioName], owner);
    }

    public void PlayMultipleAudio(AudioName audioName, object owner, bool play)
    {
        // Sets ignoreListenerPause on every pooled source of that name before playing, so the flag
        // also carries over to those sources' later plays.
        var name = this.audioNameDictionary[audioName];
        if (this.mutipleAudioDictionary.ContainsKey(name))
        {
            var audios = this.mutipleAudioDictionary[name];
            foreach (var audio in audios)
            {
                audio.audio.ignoreListenerPause = play;
            }
        }
        PlayMultipleAudio(this.audioNameDictionary[audioName], owner);
    }

    public void StopMultipleAudio(AudioName audioName, object owner)
    {
        this.StopMultipleAudio(this.audioNameDictionary[audioName], owner);
    }

    public void PlaySingleAudio(string audioName)
    {
        // Plays only the pool's first source. Play on a source that is already playing restarts it
        // from the beginning.
        if (IsSoundMute)
        {
            return;
        }

        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            var unit = this.mutipleAudioDictionary[audioName][0];
            unit.audio.Play();
        }
    }

    public void InterruptPlaySingleAudio(string audioName)
    {
        // Not gated by isSoundMute; a sound that is playing is stopped and started again from the
        // top.
        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            var unit = this.mutipleAudioDictionary[audioName][0];
            if(unit.audio.isPlaying)
            {
                unit.audio.Stop();
            }
            unit.audio.Play();
        }
    }

    public void PlayRandomPitchAudio(string audioName)
    {
        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            var unit = this.mutipleAudioDictionary[audioName][0];
            if(unit.audio.isPlaying)
            {
                return;
            }
            // Skipped while the sound is still playing. Otherwise a pitch between 0.5 and 1 is
            // picked; it stays on the source for later PlaySingleAudio calls, while
            // PlayMultipleAudio resets it to 1.
            unit.audio.pitch = UnityEngine.Random.Range(0.5f, 1f);
            unit.audio.Play();
        }
    }

    public void StopSingleAudio(string audioName)
    {
        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            // Stops only the first source, not clones added by PlayMultipleAudio.
            this.mutipleAudioDictionary[audioName][0].audio.Stop();
        }
    }

    public void PlayMultipleAudio(string audioName, object owner)
    {
        if (IsSoundMute)
        {
            return;
        }

        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            var list = this.mutipleAudioDictionary[audioName];

            MultipleAudioUnit startPlayUnit = null;

            // The loop does not stop early, so the last idle source in the list is the one chosen.
            foreach (var unit in list)
            {
                if (!unit.audio.isPlaying)
                {
                    startPlayUnit = unit;
                }
            }

            if (startPlayUnit == null)
            {
                // When every source is busy, a new one is made only while the pool is below
                // maxAudioCount; otherwise the call is dropped.
                if (list.Count >= maxAudioCount)
                {
                    return;
                }
                var prefAudioUnit = list[0];

                // The clone is parented to the first source's object and takes only its clip, so
                // its other AudioSource settings come from baseAudioPrefab.
                var newAudioInstance = GameObject.Instantiate(this.baseAudioPrefab);
                newAudioInstance.transform.SetParent(prefAudioUnit.audio.transform, false);
                newAudioInstance.name = audioName;

                var newUnit = new MultipleAudioUnit
                {
                    audioName = audioName,
                    audio = newAudioInstance.GetComponent<AudioSource>()
                };

                newUnit.audio.clip = prefAudioUnit.audio.clip;
                startPlayUnit = newUnit;
                this.mutipleAudioDictionary[audioName].Add(newUnit);
            }

            // Recording the owner lets StopMultipleAudio stop only this caller's sounds; pitch is
            // reset because PlayRandomPitchAudio may have changed it.
            startPlayUnit.owner = owner;
            startPlayUnit.audio.pitch = 1f;

            startPlayUnit.audio.Play();
        }
    }

    public void StopMultipleAudio(string audioName, object owner)
    {
        if (this.mutipleAudioDictionary.ContainsKey(audioName))
        {
            foreach (var unit in this.mutipleAudioDictionary[audioName])
            {
                // Matches by reference. A null owner matches sources never given an owner, and a
                // source keeps its last owner after it finishes, until it is reused.
                if (unit.owner == owner)
                {
                    unit.audio.Stop();
                }
            }
        }
    }

    /// <summary>
    /// Crossfades a1 out and a2 in over duration seconds of real time, which Time.timeScale does
    /// not slow. As t runs from 0 to 1, a1 aims at its start volume times (1 - t) and a2 at its
    /// start volume plus t times the gap up to maxSfxVolume. With a1 at 1, a2 at 0, maxSfxVolume 1
    /// and duration 2, both aim at 0.5 after one second. Afterwards a1 is silenced, stopped and
    /// rewound, a2 keeps its last computed volume, and the callback runs.
    /// </summary>
    private IEnumerator XFade(float duration, AudioSource a1, AudioSource a2 ,Action runOnEndFunction = null)
    {
        float originalVolume = a1.volume;
        float startTime = Time.realtimeSinceStartup;
        float endTime = startTime + duration;
        if (!a2.isPlaying)
        {
            a2.Play();
        }

        float a1StartVolume = a1.volume;
        float a2StartVolume = a2.volume;
        float a1Volume = 0;
        float a2Volume = 0;
        float startMaxMusicVolume = maxSfxVolume;
        float _255kVolume = 1;
        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            // If the clock reads earlier than startTime, the remaining time exceeds duration; the
            // window then restarts from now, so t never goes negative.
            if(endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }

            var t = (Time.realtimeSinceStartup - startTime) / duration;

            a1Volume = t * a1StartVolume;
            a2Volume = t * (startMaxMusicVolume - a2StartVolume);
            a1.volume = Mathf.Clamp(0, (a1StartVolume - a1Volume) * _255kVolume, originalVolume);
            a2.volume = Mathf.Clamp(0, (a2Volume + a2StartVolume) * _255kVolume, originalVolume);
            yield return null;
        }

        a1.volume = 0;
        a1.Stop();
        a1.timeSamples = 0;

        if (runOnEndFunction != null)
        {
            runOnEndFunction();
        }
    }

    /// <summary>
    /// Lowers a1 linearly from its current volume to 0; from 0.8 over 2 seconds, it is 0.4 after
    /// one second. Then the source is stopped and rewound, and its volume is reset to maxSfxVolume
    /// so the next plain Play is heard at that level.
    /// </summary>
    private IEnumerator XOut(float duration, AudioSource a1, Action runOnEndFunction = null)
    {
        var startTime = Time.realtimeSinceStartup;
        var endTime = startTime + duration;
        var maxVolume = a1.volume;
        var a1Volume = 0f;
        var _255kVolume = 1f;
        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if(endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }

            a1Volume = (Time.realtimeSinceStartup - startTime) / duration * maxVolume;
            a1.volume = Mathf.Clamp01((maxVolume - a1Volume) * _255kVolume);
            yield return null;
        }

        a1.volume = maxSfxVolume;
        a1.Stop();
        a1.timeSamples = 0;

        if (runOnEndFunction != null)
        {
            runOnEndFunction();
        }
    }

    /// <summary>
    /// Starts a1 at volume 0 and raises it linearly to maxSfxVolume. It plays the source if idle
    /// but leaves its position alone, so a time set beforehand, as in OnEnable, is kept. The final
    /// assignment lands exactly on the target even if the last frame fell short, and then the
    /// callback runs.
    /// </summary>
    private IEnumerator XIn(float duration, AudioSource a1, Action runOnEndFunction = null)
    {
        var startTime = Time.realtimeSinceStartup;
        var endTime = startTime + duration;
        var a1StartVolume = 0f;
        var startMaxMusicVolume = maxSfxVolume;
        var _255kVolume = 1f;
        a1.volume = a1StartVolume;
        if (!a1.isPlaying)
        {
            a1.Play();
        }

        var a1Volume = 0f;

        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if(endTime - Time.realtimeSinceStartup > duration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + duration;
            }
            a1Volume = (Time.realtimeSinceStartup - startTime) / duration * (startMaxMusicVolume - a1StartVolume);
            a1.volume = Mathf.Clamp01((a1Volume + a1StartVolume) * _255kVolume);
            yield return null;
        }
        a1.volume = startMaxMusicVolume;

        if (runOnEndFunction != null)
        {
            runOnEndFunction();
        }
    }

    /// <summary>
    /// Fades in to maxSfxVolume over inDuration, holds for waitTime, then fades out over
    /// outDuration and stops and rewinds. The hold uses WaitForSeconds, which counts scaled game
    /// time, unlike the realtime fades around it.
    /// </summary>
    private IEnumerator XInOut(float inDuration, float outDuration, float waitTime, AudioSource a1)
    {
        var startTime = Time.realtimeSinceStartup;
        var endTime = startTime + inDuration;
        var a1StartVolume = 0f;
        var startMaxMusicVolume = maxSfxVolume;
        var _255kVolume = 1f;
        a1.volume = a1StartVolume;
        if (!a1.isPlaying)
        {
            a1.Play();
        }

        var a1Volume = 0f;

        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if(endTime - Time.realtimeSinceStartup > inDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + inDuration;
            }
            a1Volume = (Time.realtimeSinceStartup - startTime) / inDuration * (startMaxMusicVolume - a1StartVolume);
            a1.volume = Mathf.Clamp01((a1Volume + a1StartVolume) * _255kVolume);
            yield return null;
        }
        a1.volume = startMaxMusicVolume;

        yield return new WaitForSeconds(waitTime);

        startTime = Time.realtimeSinceStartup;
        endTime = startTime + outDuration;
        var maxVolume = a1.volume;
        a1Volume = 0f;
        _255kVolume = 1f;
        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if(endTime - Time.realtimeSinceStartup > outDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + outDuration;
            }

            a1Volume = (Time.realtimeSinceStartup - startTime) / outDuration * maxVolume;
            a1.volume = Mathf.Clamp01((maxVolume - a1Volume) * _255kVolume);
            yield return null;
        }

        a1.volume = 0;
        a1.Stop();
        a1.timeSamples = 0;
    }
    
    /// <summary>
    /// Dips a1 from its current volume to minVolume and brings it back up to maxSfxVolume, with a
    /// pause of waitTime in scaled time between. With volume 1, minVolume 0.2 and outDuration 1,
    /// the target after half a second is 0.5, and the clamp never lets it fall below 0.2.
    /// </summary>
    private IEnumerator XFadeOutIn(float inDuration, float outDuration, float waitTime, float minVolume, AudioSource a1)
    {
        var startTime = Time.realtimeSinceStartup;
        var endTime = startTime + outDuration;
        var maxVolume = a1.volume;
        var a1Volume = 0f;
        var _255kVolume = 1f;
        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if (endTime - Time.realtimeSinceStartup > outDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + outDuration;
            }

            a1Volume = (Time.realtimeSinceStartup - startTime) / outDuration * maxVolume;
            a1.volume = Mathf.Clamp((maxVolume - a1Volume) * _255kVolume, minVolume, 1);
            yield return null;
        }

        a1.volume = minVolume;
        yield return new WaitForSeconds(waitTime);
        startTime = Time.realtimeSinceStartup;
        endTime = startTime + inDuration;
        var a1StartVolume = minVolume;
        var startMaxMusicVolume = maxSfxVolume;
        _255kVolume = 1f;
        a1.volume = a1StartVolume;
        if (!a1.isPlaying)
        {
            a1.Play();
        }

        a1Volume = 0f;

        while (Time.realtimeSinceStartup < endTime)
        {
            _255kVolume = 1;
            if (endTime - Time.realtimeSinceStartup > inDuration)
            {
                startTime = Time.realtimeSinceStartup;
                endTime = startTime + inDuration;
            }
            a1Volume = (Time.realtimeSinceStartup - startTime) / inDuration * (startMaxMusicVolume - a1StartVolume);
            // Unity reports a destroyed source as null, so once the source is destroyed, the rest
            // of the fade only lets time pass.
            if (a1 != null)
            {
                a1.volume = Mathf.Clamp01((a1Volume + a1StartVolume) * _255kVolume);
            }
            yield return null;
        }

        if (a1 != null)
        {
            a1.volume = startMaxMusicVolume;
        }
    }

    /// <summary>
    /// Editor context-menu entry that logs the text of an AudioName enum built from the audio files
    /// in Assets/Audio. An entry only resolves at runtime when a child object has the same name.
    /// </summary>
    [ContextMenu("Output Audio Enum")]
    void OutputAudioEnum()
    {
        string path = "Assets/Audio";

        StringBuilder sb = new StringBuilder();
        sb.AppendLine("public enum AudioName");
        sb.AppendLine("{");
        OutputAudioEnum(sb, path);
        sb.AppendLine("}\r\n");
        Debug.Log(sb.ToString());
    }

    static void OutputAudioEnum(StringBuilder sb, string path)
    {
        List<string> list = new List<string>();
        var searchOptions = new[] { "*.mp3", "*.wav" };
        foreach (var searchOption in searchOptions)
        {
            // Only the top level of the folder is searched; the mp3 and wav paths are merged and
            // sorted by full path.
            var filenames = System.IO.Directory.GetFiles(path, searchOption);
            list.AddRange(filenames);
        }

        list.Sort();
        for (int i = 0, n = list.Count; i < n; i++)
        {
            string name = System.IO.Path.GetFileNameWithoutExtension(list[i]);
            sb.AppendLine("\t" + name + ",");
        }
    }
}
