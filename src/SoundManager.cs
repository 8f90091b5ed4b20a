/*
 * Keeps a single SoundManager alive across scene loads: the first one to wake becomes Instance and
 * is kept through loads, and any later copy destroys its whole object at once.
 */
using UnityEngine;

namespace AudioSpace {

    /// <summary>
    /// Persistent singleton for music and sounds; 1 is on.
    /// </summary>
    public class SoundManager : MonoBehaviour {

        public static SoundManager Instance { get; private set; }

        public int musicOnOff = 1;
        public int soundOnOff = 1;
        public AudioSource soundCorrect;

        void Awake() {
            if (Instance != null) {
                DestroyImmediate(gameObject);
                return;
            }
            DontDestroyOnLoad(gameObject);
            Instance = this;
        }

        public void SoundCorrectPlay() {
            soundCorrect.Play();
        }
    }
}
