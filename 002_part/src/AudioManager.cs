/*
 * AudioManager keeps Audio objects in a registry keyed by asset name and plays, stops or destroys
 * each one's AudioSource by that name. The bind object falls back to the static DefaultBindGo,
 * which every AudioManager instance shares and each constructor overwrites. An Audio is registered
 * as soon as it is created, before its clip has loaded. Playing it before the clip arrives acts on
 * a source with no clip.
 */
using UnityEngine;
using System.Collections.Generic;


public class AudioManager
{
    /// <summary>
    /// Static, so the last AudioManager constructed decides the fallback object for all instances.
    /// </summary>
    public static GameObject DefaultBindGo;
    Dictionary<string, Audio> _audios = new Dictionary<string, Audio>();

    public AudioManager()
    {
        DefaultBindGo = null;
    }

    public AudioManager(GameObject defaultBindGo)
    {
        DefaultBindGo = defaultBindGo;
    }

    public void CreateListener(GameObject bindGo)
    {
        // As for audio, a null object means DefaultBindGo.
        (bindGo == null ? DefaultBindGo : bindGo).AddComponent<AudioListener>();
    }

    public Audio CreateAudio(string dataName, GameObject bindTo, System.Action<CreateAudioResult> callback, object state)
    {
        Audio audio = null;

        // An empty name or a name already in use returns null rather than the existing entry.
        if (!string.IsNullOrEmpty(dataName) && !_audios.ContainsKey(dataName))
        {
            GameObject bindGo = bindTo == null ? DefaultBindGo : bindTo;
            audio = new Audio(dataName, bindGo, callback, state);
            // Without an object to bind to the audio has no source, so it is not kept.
            if (bindGo != null)
                _audios[dataName] = audio;
        }

        return audio;
    }

    public void DestoryAudio(string dataName)
    {
        if (!string.IsNullOrEmpty(dataName) && _audios.ContainsKey(dataName))
        {
            // Only the AudioSource component is destroyed; the GameObject it was added to remains.
            GameObject.Destroy(_audios[dataName].Source);
            _audios.Remove(dataName);
        }
    }

    public void PlayAudio(string dataName,bool replay=false)
    {
        Audio audio = GetAudio(dataName);
        if (audio != null && audio.Source != null)
        {
            // Replay restarts from the beginning even while playing; otherwise a playing source is
            // left as is.
            if (replay)
            {
                audio.Source.Stop();
                audio.Source.Play();
            }
            else
            {
                if (!audio.Source.isPlaying)
                    audio.Source.Play();
            }
        }
    }

    public void StopAudio(string dataName)
    {
        Audio audio = GetAudio(dataName);
        if (audio != null && audio.Source != null && audio.Source.isPlaying)
            audio.Source.Stop();
    }

    public List<string> GetAudioList()
    {
        // A copy, so callers can remove entries while walking the list.
        return new List<string>(_audios.Keys);
    }

    public Audio GetAudio(string dataName)
    {
        if (!string.IsNullOrEmpty(dataName) && _audios.ContainsKey(dataName))
            return _audios[dataName];
        return null;
    }

    public void DestoryAll()
    {
        // Keys are copied first because DestoryAudio removes entries, and removing from the
        // dictionary while enumerating it would throw.
        List<string> keys = GetAudioList();
        for (int i = 0; i < keys.Count; i++)
        {
            DestoryAudio(keys[i]);
        }
    }
}
