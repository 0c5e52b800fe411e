/*
 * Defines zone settings as an inspector-editable asset holding a display name, audio tracks and a
 * parallax reference. Each ZoneAudioTrack carries its own EdgeVolumeFalloff. Its Evaluate turns a
 * player position and the zone bounds into a factor between 0 and 1. Evaluate reads only its
 * fields and arguments, so no call order or shared state is involved.
 */
using System;
using UnityEngine;

namespace Zones
{
    // ── EdgeVolumeFalloff ─────────────────────────────────────────────────────────
    [Serializable]
    public class EdgeVolumeFalloff
    {
        [Tooltip("Enable falloff on the left edge.")]
        public bool leftEnabled;

        [Tooltip("World-space distance from the left edge over which volume fades from 0 to full.")]
        [Min(0f)]
        public float leftDistance = 2f;

        [Tooltip("Enable falloff on the right edge.")]
        public bool rightEnabled;

        [Tooltip("World-space distance from the right edge over which volume fades from 0 to full.")]
        [Min(0f)]
        public float rightDistance = 2f;

        [Tooltip("Enable falloff on the top edge.")]
        public bool topEnabled;

        [Tooltip("World-space distance from the top edge over which volume fades from 0 to full.")]
        [Min(0f)]
        public float topDistance = 2f;

        [Tooltip("Enable falloff on the bottom edge.")]
        public bool bottomEnabled;

        [Tooltip("World-space distance from the bottom edge over which volume fades from 0 to full.")]
        [Min(0f)]
        public float bottomDistance = 2f;

        /// <summary>
        /// Starts at full volume, and each enabled edge can only lower it, so the smallest edge
        /// ratio wins. Example: bounds x 0 to 10, leftDistance 2, rightDistance 4, player x 1: left
        /// gives 1/2 = 0.5, right gives 9/4 clamped to 1, so 0.5 is returned.
        /// </summary>
        public float Evaluate(Vector2 playerPos, Bounds zoneBounds)
        {
            float vol = 1f;
            float minX = zoneBounds.min.x, maxX = zoneBounds.max.x;
            float minY = zoneBounds.min.y, maxY = zoneBounds.max.y;

            // A distance of zero or less skips the edge instead of dividing by it, so that edge
            // then has no effect.
            if (leftEnabled && leftDistance > 0f)
            {
                float dist = playerPos.x - minX;
                // A player outside the bounds gives a negative ratio, which Clamp01 turns into 0;
                // a player beyond the fade band is clamped to 1.
                vol = Mathf.Min(vol, Mathf.Clamp01(dist / leftDistance));
            }
            if (rightEnabled && rightDistance > 0f)
            {
                float dist = maxX - playerPos.x;
                vol = Mathf.Min(vol, Mathf.Clamp01(dist / rightDistance));
            }
            if (bottomEnabled && bottomDistance > 0f)
            {
                float dist = playerPos.y - minY;
                vol = Mathf.Min(vol, Mathf.Clamp01(dist / bottomDistance));
            }
            if (topEnabled && topDistance > 0f)
            {
                // With y increasing upward, the top edge measures downward from maxY.
                float dist = maxY - playerPos.y;
                vol = Mathf.Min(vol, Mathf.Clamp01(dist / topDistance));
            }

            return vol;
        }

        /// <summary>
        /// Checks only the flags, so an edge with zero distance still counts here even though
        /// Evaluate skips it.
        /// </summary>
        public bool AnyEnabled => leftEnabled || rightEnabled || topEnabled || bottomEnabled;
    }

    // ── ZoneAudioTrack ────────────────────────────────────────────────────────────
    [Serializable]
    public class ZoneAudioTrack
    {
        [Tooltip("Audio clip to play. Leave null for silence on this channel.")]
        public AudioClip clip;

        [Tooltip("Friendly label shown in the Inspector (e.g. 'Music', 'Ambience', 'Rain').")]
        public string label = "Track";

        [Tooltip("Target volume for this clip (0–1).")]
        [Range(0f, 1f)]
        public float volume = 1f;

        [Tooltip("Seconds to cross-fade into this clip when the zone is entered.")]
        [Min(0f)]
        public float fadeDuration = 1.5f;

        [Tooltip("Loop this clip continuously.")]
        public bool loop = true;

        [Tooltip("Edge volume falloff for this track. Volume fades toward 0 near each enabled edge.")]
        public EdgeVolumeFalloff edgeFalloff = new EdgeVolumeFalloff();
    }

    // ── ZoneData ──────────────────────────────────────────────────────────────────
    [CreateAssetMenu(menuName = "Zones/Zone Data", fileName = "NewZoneData")]
    public class ZoneData : ScriptableObject
    {
        [Header("Identity")]
        [Tooltip("The name shown on-screen when the player enters this zone.")]
        public string zoneName = "Unnamed Zone";

        [Header("Audio Tracks")]
        [Tooltip("Any number of audio tracks that play simultaneously in this zone. " +
                 "Add one entry per channel (e.g. Music, Ambience, Rain SFX). " +
                 "ZoneManager will maintain one AudioSource per channel index so tracks " +
                 "across zones on the same channel cross-fade cleanly.")]
        public ZoneAudioTrack[] audioTracks;

        [Header("Parallax")]
        [Tooltip("Reference to the ParallaxBackground component this zone uses. " +
                 "Multiple zones can share the same ParallaxBackground — if the incoming " +
                 "zone points to the same one as the current zone, the parallax is left untouched. " +
                 "Leave null to keep whatever is active.")]
        public Camera.ParallaxBackground parallaxBackground;
    }
}
