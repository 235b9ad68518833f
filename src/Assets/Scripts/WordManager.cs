/*
 * Draws random word names from the children of the wordInfos object and caches them until nextWord
 * clears the cache. In study mode it picks five distinct names of up to three characters and four
 * distinct longer ones, then orders them by length. In any other mode it picks one name. nextWord
 * also advances the progress counter.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class WordManager : MonoBehaviour
{
    public static WordManager instance;
    public GameObject wordInfos;
    private List<string> s_words;
    public int wordOrder = 1;     //目前進度到第幾個單字了

    private void Awake()
    {
        instance = this;  
    }

    public List<string> GetWords(){
        if (s_words == null)
        {
            s_words = new List<string>();
            if (PassParameter.playMode.Equals("study"))
            {
                // This loop needs at least five distinct child names of three characters or fewer,
                // or it never ends; the next loop needs four longer ones.
                while (s_words.Count < 5)
                {
                    string newWord = wordInfos.transform.GetChild(Random.Range(0, wordInfos.transform.childCount)).name;
                    if (newWord.Length <= 3)
                    {
                        if (s_words.IndexOf(newWord) == -1)
                        {
                            s_words.Add(newWord);
                        }
                    }
                }
                while (s_words.Count < 9)
                {
                    string newWord = wordInfos.transform.GetChild(Random.Range(0, wordInfos.transform.childCount)).name;
                    if (newWord.Length > 3)
                    {
                        if (s_words.IndexOf(newWord) == -1)
                        {
                            s_words.Add(newWord);
                        }
                    }
                }

                // The sort goes by length only, so "cat" comes before "apple", but words of equal
                // length have no set order.
                s_words.Sort(delegate (string a, string b) { return a.Length - b.Length; });
            }
            else
            {
                s_words.Add(wordInfos.transform.GetChild(Random.Range(0, wordInfos.transform.childCount)).name);
            }
        }
        return s_words;
    }

    public void nextWord()
    {
        wordOrder++;
        // Clearing the list makes the next GetWords call draw a fresh set.
        s_words = null;
    }

    // Update is called once per frame
    void Update()
    {
        
    }
}
