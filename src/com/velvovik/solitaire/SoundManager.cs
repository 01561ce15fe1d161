/*
 * Holds audio sources and clips exposed in the Unity inspector for wins, losses, undo, flips, bad
 * moves, dealing and coin gains; it declares no methods.
 */
using Soomla;
using UnityEngine;
using UnityEngine.Audio;


namespace com.velvovik.solitaire
{
    public class SoundManager : MonoBehaviour
    {


        public AudioSource preWin;
        public AudioSource music;
        public AudioSource winSound;
        public AudioSource loseSound;
        public AudioSource undoSound;
        public AudioSource flipSound;
        public AudioSource badMoveSound;
        public AudioSource dealSound;
        public AudioSource coinGain;
        public AudioClip winClip;
        public AudioClip loseClip;
        public AudioClip undoClip;
        public AudioClip flipClip;

        /// <summary>
        /// Despite their names, these two are AudioSource fields, not AudioClip.
        /// </summary>
        public AudioSource stampClip;
        public AudioSource countUpClip;

    }

}
