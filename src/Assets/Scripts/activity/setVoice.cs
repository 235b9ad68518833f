/*
 * Assigns a sound to each child word. Entries are split on spaces, and any entry that starts with
 * the child's name and is longer than 12 characters loads its last 12 characters from Resources.
 * For example, "cat" plus a 12-character clip name loads that clip. A later match overwrites an
 * earlier one.
 */
using UnityEngine;
public class setVoice : MonoBehaviour
{
    AudioClip clip;
    public string voices;
    // Use this for initialization
    void Start()
    {
        string[] entries = voices.Split(' ');
        for (int i = 0; i < transform.childCount; i++)
        {
            Transform word = transform.GetChild(i);
            foreach (string n in entries)
            {
                if (n.StartsWith(word.name) && n.Length > 12)
                {
                    string clipName = n.Substring(n.Length - 12);
                    clip = Resources.Load<AudioClip>(clipName);
                    
                    word.GetComponent<AudioSource>().clip = clip;
                    Debug.Log(clip.name);
                }
            }
        }
    }

    // Update is called once per frame
    void Update()
    {

    }
}
