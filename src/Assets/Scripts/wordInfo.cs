/*
 * Holds one word's text, picture and sound, for setMyWords to read.
 */
using UnityEngine;
public class wordInfo : MonoBehaviour
{
    public string word;
    public Sprite picture;
    public AudioSource music;
}
