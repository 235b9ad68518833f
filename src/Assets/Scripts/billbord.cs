using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

// Picks the opponents of the next match on the start page and shows them on its billboard.
public class billbord : MonoBehaviour
{
    public Transform billbordUI;

    public void SetUI()
    {
        List<string> names = new List<string>(Resources.Load<TextAsset>("names").text.Trim().Split('，'));
        List<Sprite> heads = new List<Sprite>(Resources.LoadAll<Sprite>("wx_head"));
        shuffle(names);
        shuffle(heads);
        PassParameter.nameList = names;
        PassParameter.headList = heads;
        // the match gives the opponents the names from index 1 on: 0 is the player's place
        for (int i = 0; i < billbordUI.childCount && i + 1 < names.Count; i++)
        {
            Transform row = billbordUI.GetChild(i);
            row.GetChild(0).GetComponent<Text>().text = names[i + 1];
            row.GetChild(1).GetComponent<Image>().sprite = heads[i + 1];
        }
    }

    static void shuffle<T>(List<T> list)
    {
        for (int i = list.Count - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            T t = list[i];
            list[i] = list[j];
            list[j] = t;
        }
    }
}
