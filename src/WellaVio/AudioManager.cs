/*
 * Plays sounds by getting a clip, taking an AudioItem from the shared GameObjectPool and calling
 * its Play. Init runs once from the singleton's Awake. It builds an AudioItem template under the
 * manager and fills a name-to-clip table from the Preload bundle when that bundle exists. Each
 * item handed out is appended to AllAudioItem, which this class only adds to, and StopAudio looks
 * items up there by clip name. BGM and common sounds load through AssetBundlesManager, and a
 * missing asset plays nothing.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace WellaVio
{
    /// <summary>
    /// Plays clips through pooled AudioItems. Clips under Audio/Preload are loaded at start; BGM items are kept in
    /// CurrentBGM by clip name. Looping items are scaled by bgmVolum, the others by audioVolum.
    /// </summary>
    [StartManager]
    public class AudioManager : MonoSingleton<AudioManager>
    {
        public static float bgmVolum = 1;
        public static float audioVolum = 1;

        public Dictionary<string, AudioItem> CurrentBGM = new Dictionary<string, AudioItem>();
        public List<AudioItem> AllAudioItem = new List<AudioItem>();

        private Dictionary<string, AudioClip> m_PreloadClips = new Dictionary<string, AudioClip>();
        private GameObject m_ItemPrefab;

        public string CommonAudioPath
        {
            get { return AppConfig.ResPath + "/Audio/Common"; }
        }

        protected override void Init()
        {
            m_ItemPrefab = new GameObject("AudioItem");
            // The template is kept inactive so it runs no AudioItem code itself; the pool switches
            // on each copy it makes.
            m_ItemPrefab.SetActive(false);
            m_ItemPrefab.transform.SetParent(transform);
            m_ItemPrefab.AddComponent<AudioItem>();
            AssetBundle bundle = MonoSingleton<AssetBundlesManager>.Instance.GetBundle(AppConfig.ResPath + "/Audio/Preload");
            if (bundle != null)
            {
                foreach (var obj in bundle.LoadAllAssets())
                {
                    if (obj is AudioClip clip)
                        m_PreloadClips[clip.name] = clip;
                }
            }
        }

        public void PlayPreloadAudio(string name, Action action, float volume = 1)
        {
            // For an unknown name an error is logged, nothing plays and the action is not called.
            if (m_PreloadClips.TryGetValue(name, out var clip))
                CreateItem().Play(clip, false, volume, action);
            else
                Debug.LogError("没有预加载的音频：" + name);
        }

        public void PlayBGM(string bundleName, string assetPath, bool loop = true, float volume = 1)
        {
            MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(bundleName, assetPath, (obj) =>
            {
                var clip = obj as AudioClip;
                if (clip != null)
                {
                    AudioItem item = CreateItem();
                    item.Play(clip, loop, volume);
                    // The entry is keyed by clip name, so a second BGM with the same clip replaces
                    // it, while the first item keeps playing and stays in AllAudioItem.
                    CurrentBGM[clip.name] = item;
                }
            });
        }

        public void PlayCommonAudio(string path, Action action = null)
        {
            // No separator is added, so a path like "/click.wav" gives
            // "Assets/AssetBundles/Audio/Common/click.wav".
            MonoSingleton<AssetBundlesManager>.Instance.LoadAsset(CommonAudioPath, CommonAudioPath + path, (obj) =>
            {
                var clip = obj as AudioClip;
                if (clip != null)
                    CreateItem().Play(clip, false, 1, action);
            });
        }

        public void StopAudio(string name)
        {
            // Iterating a copy keeps the loop valid if stopping an item changes the list.
            foreach (var item in AllAudioItem.ToArray())
            {
                if (item.AudioName == name)
                    item.Stop();
            }
            // The name is removed from CurrentBGM whether or not any item matched.
            CurrentBGM.Remove(name);
        }

        private AudioItem CreateItem()
        {
            // All items share the pool key "AudioItem" and are placed under this manager.
            AudioItem item = MonoSingleton<GameObjectPool>.Instance.CreateObject("AudioItem", m_ItemPrefab, transform, transform.position).GetComponent<AudioItem>();
            AllAudioItem.Add(item);
            return item;
        }
    }
}
