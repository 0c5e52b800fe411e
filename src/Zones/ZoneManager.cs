/*
 * Keeps one manager instance, which zone triggers call on entry and exit. Entering a different
 * zone swaps the parallax background, crossfades pooled audio channels (one per track index) and
 * fades the zone name in and out. While the player is inside the stored trigger bounds, Update
 * scales each channel by its track's edge-falloff factor. The crossfade coroutines write the
 * per-channel target volumes, and Update reads them.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace Zones
{
    /// <summary>
    /// Singleton that drives all zone transitions: background swap, multi-track music
    /// crossfade, and zone name display.
    /// </summary>
    public class ZoneManager : MonoBehaviour
    {
        public static ZoneManager Instance { get; private set; }

        [Header("Zone Name Display")]
        [Tooltip("Shared TextMeshProUGUI field that shows the zone name.")]
        public TextMeshProUGUI zoneNameText;

        [Tooltip("How long (seconds) the zone name stays fully visible.")]
        [Min(0f)] public float nameHoldDuration = 2.5f;
        [Tooltip("Seconds to fade the zone name in.")]
        [Min(0f)] public float nameFadeIn = 0.4f;
        [Tooltip("Seconds to fade the zone name out.")]
        [Min(0f)] public float nameFadeOut = 1.2f;

        [Header("Player Reference")]
        [Tooltip("The player Transform used for edge-volume falloff sampling. " +
                 "Leave null to auto-find by playerTag on the active ZoneTrigger.")]
        public Transform playerTransform;

        // ---------- Runtime state

        private ZoneData _currentZone;
        /// <summary>
        /// Bounds of the trigger last entered. _hasBounds is cleared on exit so that Update stops
        /// applying falloff, while the music keeps playing.
        /// </summary>
        private Bounds   _currentBounds;
        private bool     _hasBounds;

        /// <summary>
        /// Parallel lists indexed by channel: the AudioSource, its running fade coroutine, and the
        /// volume the fade wants before falloff is applied. EnsureChannels grows all three
        /// together.
        /// </summary>
        private readonly List<AudioSource> _audioChannels = new List<AudioSource>();
        private readonly List<Coroutine>   _audioFadeRoutines = new List<Coroutine>();
        private readonly List<float>       _targetVolumes = new List<float>();
        private Coroutine _nameRoutine;
        private Camera.ParallaxBackground _activeParallax;

        private void Awake()
        {
            // A later duplicate destroys its whole GameObject, not just this component.
            if (Instance != null && Instance != this) { Destroy(gameObject); return; }
            Instance = this;
        }

        // ---------- Public API

        public void EnterZone(ZoneData zone, Bounds triggerBounds)
        {
            // Bounds are stored before the same-zone check, so re-entering the current zone after
            // ExitZone turns falloff back on without restarting the music or the name display.
            if (zone == null) return;

            _currentBounds = triggerBounds;
            _hasBounds     = true;
            if (zone == _currentZone) return;

            _currentZone   = zone;

            ApplyParallax(zone);
            ApplyAudio(zone);
            ShowZoneName(zone.zoneName);
        }

        public void EnterZone(ZoneData zone)
        {
            // No bounds: the zone has no edges, so edge falloff keeps its tracks at full volume.
            EnterZone(zone, new Bounds(Vector3.zero, Vector3.positiveInfinity));
        }

        public void ExitZone(ZoneData zone)
        {
            // Only the current zone's exit counts, so leaving an older overlapping trigger after
            // entering a new one changes nothing.
            if (zone != _currentZone) return;
            _hasBounds = false;
        }

        // ---------- Update: edge-falloff polling

        private void Update()
        {
            if (_currentZone == null || !_hasBounds) return;
            if (_currentZone.audioTracks == null)    return;
            if (playerTransform == null)             return;

            Vector2 pos = playerTransform.position;
            int trackCount = _currentZone.audioTracks.Length;

            for (int i = 0; i < Mathf.Min(trackCount, _audioChannels.Count); i++)
            {
                ZoneAudioTrack track = _currentZone.audioTracks[i];
                if (track == null || !track.edgeFalloff.AnyEnabled) continue;

                // Channel volume is the fade's target times the falloff factor; a target of 0.8
                // and a factor of 0.5 give 0.4. Tracks without falloff are left to the fade
                // coroutine.
                float factor    = track.edgeFalloff.Evaluate(pos, _currentBounds);
                float targetVol = i < _targetVolumes.Count ? _targetVolumes[i] : track.volume;
                _audioChannels[i].volume = targetVol * factor;
            }
        }

        // ---------- Background

        void ApplyParallax(ZoneData zone)
        {
            if (zone.parallaxBackground == null) return;
            // A zone with no background keeps the current one, and the same background is not
            // reinitialized twice in a row.
            if (zone.parallaxBackground == _activeParallax) return;

            _activeParallax = zone.parallaxBackground;
            _activeParallax.Reinitialize();
        }

        // ---------- Audio

        void ApplyAudio(ZoneData zone)
        {
            // A zone without a track array leaves the current music playing untouched.
            if (zone.audioTracks == null) return;

            // Channels are never removed. Moving from a three-track zone to a two-track one keeps
            // three channels and fades the third to silence.
            int needed = zone.audioTracks.Length;
            EnsureChannels(Mathf.Max(needed, _audioChannels.Count));

            for (int i = 0; i < _audioChannels.Count; i++)
            {
                ZoneAudioTrack track = i < needed ? zone.audioTracks[i] : null;
                FadeChannel(i, track);
            }
        }

        void EnsureChannels(int count)
        {
            while (_audioChannels.Count < count)
            {
                // Each channel is a non-spatial AudioSource on this object; adding a null routine
                // and a zero target keeps the three lists aligned.
                AudioSource src     = gameObject.AddComponent<AudioSource>();
                src.playOnAwake     = false;
                src.spatialBlend    = 0f;
                _audioChannels.Add(src);
                _audioFadeRoutines.Add(null);
                _targetVolumes.Add(0f);
            }
        }

        void FadeChannel(int index, ZoneAudioTrack track)
        {
            // Stopping the earlier fade on this channel keeps two coroutines from writing its
            // volume at once.
            if (_audioFadeRoutines[index] != null)
                StopCoroutine(_audioFadeRoutines[index]);

            _audioFadeRoutines[index] = StartCoroutine(CrossFadeChannel(index, track));
        }

        IEnumerator CrossFadeChannel(int index, ZoneAudioTrack track)
        {
            AudioSource src = _audioChannels[index];
            // When a channel is being silenced, 1.5 seconds is used; otherwise the new track's
            // duration governs both the fade-out and the fade-in.
            float fadeDuration = track != null ? track.fadeDuration : 1.5f;

            // Fade out current
            if (src.isPlaying && fadeDuration > 0f)
            {
                float startVol = src.volume;
                for (float t = 0f; t < fadeDuration; t += Time.deltaTime)
                {
                    src.volume = Mathf.Lerp(startVol, 0f, t / fadeDuration);
                    yield return null;
                }
            }

            // The clip always restarts from the beginning, even when the new track uses the same
            // clip.
            src.Stop();
            src.volume = 0f;

            if (track == null || track.clip == null)
            {
                _targetVolumes[index] = 0f;
                yield break;
            }

            src.clip = track.clip;
            src.loop = track.loop;
            _targetVolumes[index] = 0f;

            src.volume = 0f;
            src.Play();

            // Fade in
            if (fadeDuration > 0f)
            {
                for (float t = 0f; t < fadeDuration; t += Time.deltaTime)
                {
                    float vol = Mathf.Lerp(0f, track.volume, t / fadeDuration);
                    _targetVolumes[index] = vol;
                    // Only drive source.volume directly if no edge falloff is active
                    // (Update() manages it when falloff is enabled)
                    if (!track.edgeFalloff.AnyEnabled) src.volume = vol;
                    yield return null;
                }
            }

            // The loop ends before t reaches the duration, so the exact final volume is set here.
            _targetVolumes[index] = track.volume;
            if (!track.edgeFalloff.AnyEnabled) src.volume = track.volume;
        }

        // ---------- Zone name animation

        void ShowZoneName(string zoneName)
        {
            if (zoneNameText == null) return;
            if (_nameRoutine != null) StopCoroutine(_nameRoutine);
            _nameRoutine = StartCoroutine(AnimateZoneName(zoneName));
        }

        IEnumerator AnimateZoneName(string zoneName)
        {
            // Alpha drops to 0 before the text changes, so a name cut off mid-display never shows
            // the new name at full opacity.
            SetTextAlpha(0f);
            zoneNameText.text = zoneName;

            // Fade in
            yield return FadeText(0f, 1f, nameFadeIn);

            // Hold
            yield return new WaitForSeconds(nameHoldDuration);

            // Fade out
            yield return FadeText(1f, 0f, nameFadeOut);
        }

        IEnumerator FadeText(float from, float to, float duration)
        {
            // A zero duration snaps straight to the end value. Otherwise the frame-by-frame fade
            // is followed by an exact set, so no partial alpha remains.
            if (duration <= 0f) { SetTextAlpha(to); yield break; }
            for (float t = 0f; t < duration; t += Time.deltaTime)
            {
                SetTextAlpha(Mathf.Lerp(from, to, t / duration));
                yield return null;
            }
            SetTextAlpha(to);
        }

        void SetTextAlpha(float alpha)
        {
            Color c = zoneNameText.color;
            c.a = alpha;
            zoneNameText.color = c;
        }
    }
}
