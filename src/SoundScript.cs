/*
 * Plays the intro clip once when the scene starts, then after a fixed wait switches the same
 * AudioSource to the in-game clip and loops it.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class SoundScript : MonoBehaviour
{
    public AudioClip intro_sound;
    public AudioClip ingame_sound;

    private AudioSource source;

    private void Awake()
    {
        source = GetComponent<AudioSource>();
    }

    private void Start()
    {
        StartCoroutine(PlayAudioClip());
    }

    public IEnumerator PlayAudioClip()
    {
        source.clip = intro_sound;
        source.Play();
       
        // The wait is a fixed number of seconds rather than intro_sound.length.
        yield return new WaitForSeconds(21.942f);
        source.clip = ingame_sound;
        source.loop = true;
        source.Play();


    }



}
