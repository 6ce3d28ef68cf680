/*
 * Plays one clip on a pooled AudioSource and scales its volume by the global music or effects
 * setting. Non-looping clips get a timer as long as the clip, which runs the callback and then
 * calls Dispose. Pause and Continue keep that timer in step with the source. Stop also ends in
 * Dispose, which returns the GameObject to the pool.
 */
using System;
using UnityEngine;
using Random = System.Random;
using Object = UnityEngine.Object;

namespace WellaVio
{
    [RequireComponent(typeof(AudioSource))]
    public class AudioItem : MonoBehaviour
    {
        public AudioSource m_AudioSource;
        public string AudioName;
        private float volum;
        private Timer audioTimer=null;
        public bool IsPlaying => m_AudioSource.isPlaying;

        private void Awake()
        {
            m_AudioSource=GetComponent<AudioSource>();
        }
        public void Play(AudioClip _clip,bool isLoop,float _volum=1,Action action=null)
        {
            volum = _volum;
            m_AudioSource.clip = _clip;
            m_AudioSource.loop = isLoop;
            // Loop must be set before this call, because SetVolum picks the multiplier from the
            // loop flag.
            SetVolum();
            m_AudioSource.Play();
            AudioName = _clip.name;
            // Looping clips get no timer, so their callback is never run and they play until Stop.
            if (!isLoop)
            {
                SetPlayedCallback(action);
            }
        }
        public void SetVolum()
        {
            if (m_AudioSource != null)
            {
                if (m_AudioSource.loop)
                    m_AudioSource.volume = volum*AudioManager.bgmVolum;
                else
                    m_AudioSource.volume = volum*AudioManager.audioVolum;
            }
        }
        public void Pause()
        {
            m_AudioSource.Pause();
            if(audioTimer!=null)
            audioTimer.IsPause = true;
        }
        public void Continue()
        {
            m_AudioSource.Play();
            if(audioTimer!=null)
            audioTimer.IsPause = false;
        }
        public void Stop()
        {
            m_AudioSource.Stop();
            Dispose();
        }
        void SetPlayedCallback(Action action)
        {
            var audioTime = m_AudioSource.clip.length;
            audioTimer = Timer.AddTimer(audioTime, AudioName, false,true).OnCompleted(() => { PlayComplete(action);});
        }
        void PlayComplete(Action action)
        {
            if (action != null)
                action();
            Dispose();
        }
        public void Dispose()
        {
            AudioManager.Instance.AllAudioItem.Remove(this);
            audioTimer?.Stop(false);
            // Clearing the field keeps a later Pause or Continue from touching the stopped timer.
            audioTimer = null;
            GameObjectPool.Instance.CollectObject(gameObject);
        }
    }
}
