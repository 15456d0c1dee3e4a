/*
 * Plays background music and sound effects, and keeps the player's music and sound settings in
 * PlayerPrefs. It uses three audio sources: one for music, which Update refills with a random
 * track whenever it stops; one for UI and game effects; and one for aircraft engines and arrivals.
 * Each volume and mute setter both stores the value and pushes it to the live sources. Every clip
 * start also re-reads the stored volume and mute. Start copies the stored settings onto the
 * sliders and button sprites without firing the slider callbacks.
 */
using UnityEngine;
using UnityEngine.UI;

namespace AirportTycoon
{
    public class SoundManager : MonoBehaviour
    {
        private static SoundManager _instance;
        /// <summary>
        /// Finds the scene's SoundManager the first time it is read and caches it. Later reads
        /// reuse the cached object until it is destroyed.
        /// </summary>
        public static SoundManager Instance
        {
            get
            {
                if (_instance == null)
                {
                    _instance = FindObjectOfType<SoundManager>();
                }
                return _instance;
            }
        }

        public AudioSource sceneMusicSource;
        public AudioClip[] sceneMusicClips;
        public AudioSource soundSource;
        public AudioClip click;
        public AudioClip lose;
        public AudioClip win;
        public AudioSource engineSource;
        public AudioClip arriveClip;
        public AudioClip[] jetEngineClips;
        public AudioClip[] propellerEngineClips;
        public AudioClip newContract;

        [Header("GUI")]
        public Image MusicButton;
        public Sprite MusicOn;
        public Sprite MusicOff;
        public Slider musicSlider;
        public Image SoundButton;
        public Sprite SoundOn;
        public Sprite SoundOff;
        public Slider soundSlider;

        /// <summary>
        /// Music volume is stored under "MusicVolume" and defaults to 0.5 when nothing has been
        /// saved yet.
        /// </summary>
        public float musicVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("MusicVolume", 0.5f);
            }
            set
            {
                // The value is clamped to 0..1 before it is stored, so 1.3 is saved as 1 and -0.2
                // as 0. The music source is updated only when one is assigned.
                float tempVol = value;
                if (tempVol <= 0)
                {
                    tempVol = 0;
                }
                if (tempVol >= 1)
                {
                    tempVol = 1;
                }
                PlayerPrefs.SetFloat("MusicVolume", tempVol);
                if (sceneMusicSource != null)
                {
                    sceneMusicSource.volume = tempVol;
                }
            }
        }
        public bool musicOff
        {
            get
            {
                // Only a stored 1 counts as muted. A missing key or any other number reads as not
                // muted.
                int val = PlayerPrefs.GetInt("MusicOff", 0);
                if (val == 1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Setting the flag swaps the button sprite, persists it as 1 or 0, and mutes the
                // music source, so the UI, the saved setting and the audio change together.
                int val = 0;
                if (value == true)
                {
                    val = 1;
                    MusicButton.sprite = MusicOff;
                }
                else
                {
                    MusicButton.sprite = MusicOn;
                }
                PlayerPrefs.SetInt("MusicOff", val);
                if (sceneMusicSource != null)
                {
                    sceneMusicSource.mute = value;
                }
            }
        }
        /// <summary>
        /// Effects volume defaults to 1.0. The same clamped value drives both the effects source
        /// and the engine source.
        /// </summary>
        public float soundVolume
        {
            get
            {
                return PlayerPrefs.GetFloat("SoundVolume", 1.0f);
            }
            set
            {
                float tempVol = value;
                if (tempVol <= 0)
                {
                    tempVol = 0;
                }
                if (tempVol >= 1)
                {
                    tempVol = 1;
                }
                PlayerPrefs.SetFloat("SoundVolume", tempVol);
                if (soundSource != null)
                {
                    soundSource.volume = tempVol;
                }
                if (engineSource != null)
                {
                    engineSource.volume = tempVol;
                }
            }
        }
        public bool soundOff
        {
            get
            {
                int val = PlayerPrefs.GetInt("SoundOff", 0);
                if (val == 1)
                {
                    return true;
                }
                return false;
            }
            set
            {
                // Muting applies to both the effects source and the engine source, so engine noise
                // follows the sound button too.
                int val = 0;
                if (value == true)
                {
                    val = 1;
                    SoundButton.sprite = SoundOff;
                }
                else
                {
                    SoundButton.sprite = SoundOn;
                }
                PlayerPrefs.SetInt("SoundOff", val);
                if (soundSource != null)
                {
                    soundSource.mute = value;
                }
                if (engineSource != null)
                {
                    engineSource.mute = value;
                }
            }
        }

        /// <summary>
        /// Toggles music. If this unmutes music whose volume was dragged to 0, volume and slider
        /// are reset to 0.5 so unmuting is audible.
        /// </summary>
        public void MusicButtonClick()
        {
            musicOff = !musicOff;
            if (musicOff == false && musicVolume == 0.0f)
            {
                musicVolume = 0.5f;
                musicSlider.value = 0.5f;
            }

        }
        /// <summary>
        /// Works the same way as MusicButtonClick, for the effects and engine sources.
        /// </summary>
        public void SoundButtonClick()
        {
            soundOff = !soundOff;
            if (soundOff == false && soundVolume == 0.0f)
            {
                soundVolume = 0.5f;
                soundSlider.value = 0.5f;
            }
        }
        /// <summary>
        /// Slider handler. Dragging to 0 mutes music. Any value above 0 unmutes it, but the mute
        /// setter runs only when music is currently muted, so sprites and prefs are not rewritten
        /// on every drag step.
        /// </summary>
        public void OnMusicVolimeChange(float vol)
        {
            
            musicVolume = vol;
            if (vol == 0)
            {
                musicOff = true;
            }
            else if (musicOff == true)
            {
                musicOff = false;
            }

        }
        /// <summary>
        /// Effects counterpart of OnMusicVolimeChange: 0 mutes, any higher value clears an existing
        /// mute.
        /// </summary>
        public void OnSoundVolimeChange(float vol)
        {
            soundVolume = vol;
            if (vol == 0)
            {
                soundOff = true;
            }
            else if (soundOff == true)
            {
                soundOff = false;
            }

        }

        /// <summary>
        /// SetValueWithoutNotify loads the saved values without invoking the sliders' change
        /// callbacks. Sprites are set directly instead of through the setters, so nothing is
        /// written back to PlayerPrefs at startup.
        /// </summary>
        void Start()
        {
            musicSlider.SetValueWithoutNotify(musicVolume);
            if (musicOff)
            {
                MusicButton.sprite = MusicOff;
            }
            else { MusicButton.sprite = MusicOn; }


            soundSlider.SetValueWithoutNotify(soundVolume);
            if (soundOff)
            {
                SoundButton.sprite = SoundOff;
            }
            else
            {
                SoundButton.sprite = SoundOn;
            }
        }

        // Update is called once per frame
        void Update()
        {
            // Also starts the first track, because the music source is not playing when the scene
            // begins.
            if (!sceneMusicSource.isPlaying)
            {
                StartNewMusic();
            }
        }

        public void StartNewMusic()
        {
            // Random.Range with int bounds excludes the upper bound, so the index runs from 0 to
            // Length - 1. Volume and mute are re-read from prefs for the new clip.
            sceneMusicSource.clip = sceneMusicClips[UnityEngine.Random.Range(0, sceneMusicClips.Length)];
            sceneMusicSource.volume = musicVolume;
            sceneMusicSource.mute = musicOff;
            sceneMusicSource.Play();
        }

        /// <summary>
        /// The effects share one source, so a new effect stops any clip still playing and replaces
        /// it. The same pattern is repeated in NewContract, Lose and Win.
        /// </summary>
        public void Click()
        {
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
            soundSource.volume = soundVolume;
            soundSource.mute = soundOff;
            soundSource.clip = click;
            soundSource.Play();
        }
        public void NewContract()
        {
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
            soundSource.volume = soundVolume;
            soundSource.mute = soundOff;
            soundSource.clip = newContract;
            soundSource.Play();
        }
        public void Lose()
        {
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
            soundSource.volume = soundVolume;
            soundSource.mute = soundOff;
            soundSource.clip = lose;
            soundSource.Play();
        }
        public void Win()
        {
            if (soundSource.isPlaying)
            {
                soundSource.Stop();
            }
            soundSource.volume = soundVolume;
            soundSource.mute = soundOff;
            soundSource.clip = win;
            soundSource.Play();
        }

        /// <summary>
        /// Arrival shares the engine source with EngineOn, so whichever of the two starts later
        /// cuts off the other.
        /// </summary>
        public void Arrive()
        {
            if (engineSource.isPlaying)
            {
                engineSource.Stop();
            }
            engineSource.volume = soundVolume;
            engineSource.mute = soundOff;
            engineSource.clip = arriveClip;
            engineSource.Play();
        }

        /// <summary>
        /// Jet aircraft get a random clip from jetEngineClips, and any other aircraft get one from
        /// propellerEngineClips. Volume and mute come from the effects settings.
        /// </summary>
        public void EngineOn(bool jet)
        {
            if (engineSource.isPlaying)
            {
                engineSource.Stop();
            }
            engineSource.volume = soundVolume;
            engineSource.mute = soundOff;
            AudioClip clip;
            if (jet == true)
            {
                clip = jetEngineClips[UnityEngine.Random.Range(0, jetEngineClips.Length)];
            }
            else
            {
                clip = propellerEngineClips[UnityEngine.Random.Range(0, propellerEngineClips.Length)];
            }
            engineSource.clip = clip;
            engineSource.Play();
        }
        public void EngineOff()
        {
            // Stops whatever the engine source is playing, including an arrival clip.
            engineSource.Stop();
        }
    }
}
