/*
 * Fills the word-card pages in order, one card per child of wordInfors. Each card gets its
 * picture, its letter tiles and a learned marker, and cards left over are hidden. Voice plays the
 * sound of the word linked to a card.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
public class setMyWords : MonoBehaviour
{
    public Transform wordInfors;
    public List<Sprite> letters = new List<Sprite>();
    Dictionary<GameObject,GameObject> voiceMap = new Dictionary<GameObject,GameObject>();
    // Use this for initialization
    void Start()
    {
        int num = 0;
        for (int i = 0; i < transform.childCount;i++)
        {
            Transform panel = transform.GetChild(i).GetChild(0);
            for(int j = 0; j < panel.childCount; j++)
            {
                Transform row = panel.GetChild(j);
                for(int k = 0; k < row.childCount;k++)
                {
                    Transform card = row.GetChild(k);
                    if (num < wordInfors.childCount)
                    {
                        voiceMap[card.gameObject] = wordInfors.GetChild(num).gameObject;
                        card.GetChild(2).GetComponent<Image>().sprite = wordInfors.GetChild(num).GetComponent<wordInfo>().picture;
                        Transform letter = card.GetChild(3);
                        string name = wordInfors.GetChild(num).name;
                        // Marker child 0 stays visible only when PlayerPrefs holds a key named
                        // after the word.
                        if (!PlayerPrefs.HasKey(name))
                        {
                            card.GetChild(0).gameObject.SetActive(false);
                        }
                        for (int l = 0; l < letter.childCount; l++)
                        {
                            if (l < name.Length)
                            {
                                letter.GetChild(l).gameObject.SetActive(true);
                                // The word's name must be lowercase a to z, with letters sorted a
                                // to z. For "cat" with five slots, slots 0 to 2 get letters[2],
                                // letters[0] and letters[19], and slots 3 and 4 are hidden.
                                letter.GetChild(l).GetComponent<Image>().sprite = letters[name[l] - 'a'];
                            }
                            else
                            {
                                letter.GetChild(l).gameObject.SetActive(false);
                            }
                        }
                        num++;
                    }
                    else
                    {
                        card.gameObject.SetActive(false);
                    }
                }
            }
        }
    }

    /// <summary>
    /// g must be a direct child of a card mapped in Start, since the lookup uses its parent.
    /// </summary>
    public void Voice(GameObject g)
    {
        Debug.Log(g.name);
        voiceMap[g.transform.parent.gameObject].GetComponent<AudioSource>().Play();
    }
    void Update()
    {

    }
}
