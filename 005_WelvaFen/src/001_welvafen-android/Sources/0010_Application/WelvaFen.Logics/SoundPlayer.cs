/*
 * Plays the app's short sound effects and vibrates the device through one lazily created shared
 * instance. The first read of Instance builds a MediaPlayer for each Sounds value from the
 * application context and fetches the vibrator service, and every later call reuses them. Play
 * starts a sound only when the given manual availability and the ringer mode allow it, while
 * PlayAndVibrate always vibrates, even when the sound is held back.
 */
using Android.App;
using Android.Content;
using Android.Media;
using Android.OS;
using Android.Runtime;
using Android.Views;
using Android.Widget;
using System;
using System.Collections.Generic;

namespace WelvaFen
{
    public enum Sounds
    {
        CrunchPlayer,
        BarOpenClosePlayer,
        ListUpdatePlayer,
        ColorClickPlayer,
        UpdateOkPlayer,
        Welvafensound
    }

    public sealed class SoundPlayer
    {
        /// <summary>
        /// Lazy builds the single instance on first access and uses thread-safe initialization by
        /// default, so all callers share the same players.
        /// </summary>
        private static readonly Lazy<SoundPlayer> lazy = new Lazy<SoundPlayer>(() => new SoundPlayer());

        public static SoundPlayer Instance {
            get { return lazy.Value; }
        }

        /// <summary>
        /// One player per sound, reused on every Play; every Sounds value has an entry, so the
        /// indexer in Play finds each one.
        /// </summary>
        Dictionary<Sounds, MediaPlayer> mediaPlayers;
        Vibrator _vibrate;

        private SoundPlayer()
        {
            mediaPlayers = new Dictionary<Sounds, MediaPlayer>() {
                {Sounds.CrunchPlayer, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.crunch)},
                {Sounds.BarOpenClosePlayer, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.bar_open_or_close)},
                {Sounds.ListUpdatePlayer, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.list_update)},
                {Sounds.ColorClickPlayer, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.color_click)},
                {Sounds.Welvafensound, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.welvafen_sound_reshit)},
				{Sounds.UpdateOkPlayer, MediaPlayer.Create(Android.App.Application.Context, Resource.Raw.update_ok)}
            };

            _vibrate = (Vibrator)Android.App.Application.Context.GetSystemService("vibrator");
        }

        public void Play(Sounds sounds, SharedCommuncationObjects.ManualAvailabilityStateEnum availability)
        {
            if (CheckConditions(availability))
            {
                mediaPlayers[sounds].Start();
            }
        }

        public void PlayAndVibrate(Sounds sounds, SharedCommuncationObjects.ManualAvailabilityStateEnum availability)
        {
            Play(sounds, availability);
            // Vibration does not depend on CheckConditions, so it happens even when the sound is
            // suppressed.
            Vibrate();
        }

        public void Vibrate()
        {
            // Vibrates for 200 milliseconds.
            _vibrate.Vibrate(200);
        }

        bool CheckConditions(SharedCommuncationObjects.ManualAvailabilityStateEnum availability)
        {
            AudioManager am = (AudioManager)Android.App.Application.Context.GetSystemService("audio");
            // Sound is allowed only outside the InMeeting and whitout_sound states and only while
            // the ringer is in normal mode, so a silent or vibrate-only ringer also mutes it.
            if(availability != SharedCommuncationObjects.ManualAvailabilityStateEnum.InMeeting
                && availability != SharedCommuncationObjects.ManualAvailabilityStateEnum.whitout_sound 
                && am.RingerMode == RingerMode.Normal)
            {
                return true;
            }
            return false;
        }

    }
}
