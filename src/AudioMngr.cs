/*
 * Plays game sounds through one background AudioSource and a pool of extra AudioSources for short
 * effects. LoadData maps each configured key to a clip under Audio/, and both play methods look
 * clips up by that key through GetAudio. SetCommonSoundContainer must run before PlayCommonAudio,
 * since it builds the pool and the in-use list. Each effect takes a pooled source into the in-use
 * list, and Update, called every frame, hands back sources whose clip has finished.
 */
using System.Collections.Generic;
using LitJson;
using UnityEngine;

public class AudioMngr {

    private Dictionary<string, string> audioCFG;
    private Dictionary<string, AudioClip> audioData;
    private AudioSource bgAudioSource;
    private GameObject commonSoundContainer;
    private MyPool<MyAudioSource> audioSourcePool;
    private List<MyAudioSource> asBeUsing;

    /// <summary>
    /// 自建的声音源Pool
    /// </summary>
    public class MyAudioSource {
        /// <summary>
        /// Wraps one AudioSource component added to the shared container, so all pooled sources sit
        /// on that same GameObject.
        /// </summary>
        private AudioSource audioSource;

        public void Init(GameObject _container) {
            this.audioSource = _container.AddComponent<AudioSource>();
        }

        public void Recall() {
            if (this.audioSource.isPlaying) {
                this.audioSource.Stop();
            }
            this.audioSource.clip = null;
        }

        public void Play(AudioClip _clip) {
            this.audioSource.clip = _clip;
            this.audioSource.Play();
        }

        public bool IsPlaying() {
            // Recall clears the clip, so a recalled source counts as idle here.
            if (this.audioSource.clip == null) {
                return false;
            }

            return this.audioSource.isPlaying;
        }
    }

    public AudioMngr() {

    }

    private static AudioMngr instance = new AudioMngr();
    public static AudioMngr GetInstance() {
        return instance;
    }

    public void LoadData() {
        TextAsset audioText = Resources.Load("Data/AudioData") as TextAsset;
        audioCFG = JsonMapper.ToObject<Dictionary<string, string>>(audioText.text);

        audioData = new Dictionary<string, AudioClip>();
        // Keys whose clip does not load are left out, so GetAudio returns null for them.
        foreach(KeyValuePair<string, string> entry in this.audioCFG) {
            var temp = string.Format("Audio/{0}", entry.Value);
            AudioClip clip = Resources.Load(temp) as AudioClip;
            if(clip != null) {
                this.audioData.Add(entry.Key, clip);
            }
        }
    }

    /// <summary>
    /// 刷新 播放完毕的声音源可回收
    /// </summary>
    public void Update() {
        if(this.asBeUsing != null && this.asBeUsing.Count > 0) {
            // Walks backwards so RemoveAt does not shift entries that are still to be checked.
            for(int i = this.asBeUsing.Count - 1; i>= 0; i--) {
                if (!this.asBeUsing[i].IsPlaying()) {
                    this.audioSourcePool.Recall(this.asBeUsing[i]);
                    this.asBeUsing.RemoveAt(i);
                }
            }
        }
    }

    public void SetBgAudioSource(AudioSource _source) {
        this.bgAudioSource = _source;
    }

    public void SetCommonSoundContainer(GameObject _source) {
        this.commonSoundContainer = _source;

        // The pool and in-use list are rebuilt on each call, and InitAS adds sources to this
        // container, so the container must be set first.
        this.audioSourcePool = new MyPool<MyAudioSource>(3, InitAS, RecallAS);
        this.asBeUsing = new List<MyAudioSource>();
    }

    public void PlayBgAudio(string _key, bool _loop = true) {
        if (this.bgAudioSource == null) {
            Debug.LogError("Bg Audio Source is missing.");
            return;
        }

        // An unknown key yields a null clip, which is assigned and played as it is.
        this.bgAudioSource.clip = this.GetAudio(_key);
        this.bgAudioSource.loop = _loop;
        this.bgAudioSource.Play();
    }

    public void PlayCommonAudio(string _key) {
        if (this.commonSoundContainer == null) {
            Debug.LogError("Common Audio Source is missing.");
            return;
        }

        MyAudioSource tempAS = this.audioSourcePool.New();
        this.asBeUsing.Add(tempAS);
        tempAS.Play(this.GetAudio(_key));
    }

    public AudioClip GetAudio(string _key) {
        if (this.audioData.ContainsKey(_key)) {
            return this.audioData[_key];
        }

        return null;
    }

    #region POOL
    private void InitAS(MyAudioSource _as) {
        _as.Init(this.commonSoundContainer);
    }

    private void RecallAS(MyAudioSource _as) {
        _as.Recall();
    }
    #endregion
}
