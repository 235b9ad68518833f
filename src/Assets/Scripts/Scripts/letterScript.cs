/*
 * Letter slot on a ground tile: a space means empty, and any other character is shown by
 * activating the tile's second child, textured from the player's letters2 sprites. Study mode
 * fills empty slots one at a time at random, up to 50 filled at once. Challenge mode fills a batch
 * for the secret word while the total is zero. Outside study mode, slots empty themselves whenever
 * the letter phase is not "on", and letterManage.total counts filled slots.
 */
using System.Collections.Generic;
using UnityEngine;

public class letterScript : MonoBehaviour {

    public char letter = ' ';

	// Use this for initialization
	void Start () {
        letterManage.instance.letters.Add(this);
	}
    void Update()
    {
        if (letter == ' ')
        {
            if (PassParameter.playMode.Equals("study"))
            {
                if (letterManage.instance.total < 50 && Random.Range(0f, 1f) > 0.999)
                {
                    List<string> words = WordManager.instance.GetWords();
                    string srcWord = words[Random.Range(0, words.Count)];
                    letter = srcWord[Random.Range(0, srcWord.Length)];
                    gameObject.transform.GetChild(1).gameObject.SetActive(true);
                    // letter - 'a' indexes letters2, so 'c' gives index 2.
                    gameObject.transform.GetChild(1).GetChild(0).GetComponent<Renderer>().material.mainTexture = global.instance.player.letters2[letter - 'a'].texture;
                    letterManage.instance.total++;
                }
            }
            else if (PassParameter.playMode.Equals("challenge") && global.instance.letterState.Equals("on") && letterManage.instance.total == 0)
            {
                string secret = WordManager.instance.GetWords()[0];
                List<letterScript> letters = letterManage.instance.letters;
                foreach (var c in secret)
                {
                    // Each character of the secret word goes into spawnNum+1 random empty slots,
                    // 11 with spawnNum 10. The retry loop below only ends if enough empty slots
                    // remain.
                    for (int j = 0; j < global.instance.spawnNum + 1; j++)
                    {
                        letterScript ls = letters[Random.Range(0, letters.Count)];
                        while (ls.letter != ' ')
                        {
                            ls = letters[Random.Range(0, letters.Count)];
                        }
                        ls.letter = c;
                        ls.gameObject.transform.GetChild(1).gameObject.SetActive(true);
                        ls.gameObject.transform.GetChild(1).GetChild(0).GetComponent<Renderer>().material.mainTexture = global.instance.player.letters2[ls.letter - 'a'].texture;
                        letterManage.instance.total++;
                    }
                }
            }
        }

        if (!PassParameter.playMode.Equals("study") && !global.instance.letterState.Equals("on"))
        {
            Touch();
        }
    }
    /// <summary>
    /// Empties a filled slot and hides its ball; an empty slot leaves total unchanged.
    /// </summary>
    public void Touch()
    {
        if (letter != ' ')
        {
            letterManage.instance.total--;
            letter = ' ';
            gameObject.transform.GetChild(1).gameObject.SetActive(false);
        }
        
    }
	void OnGUI()
	{

	}
}
