/*
 * Runs the pet shop screen, where item buttons, animal models and buy panels share one slot index
 * taken from sibling order. Start fills the price and level tables and marks each item as owned,
 * locked or open. Choose shows the chosen model and the one buy panel that fits it. buy spends
 * coins, marks the pet owned, reports the purchase and sends the new coin total and the full
 * owned-pet set to the server.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class ShopScript : MonoBehaviour
{
    public Text priceUI;
    public Text coinUI;
    public Transform items;
    public Transform animal;
    public Transform buyGroup;
    List<int> prices = new List<int>();
    /// <summary>
    /// Required level for each slot, on the same scale as Player.GetLevel, which starts at 0. The
    /// shop text shows this value plus one.
    /// </summary>
    List<int> animalLevel = new List<int>();
    public rotateAction r;
    // Use this for initialization

    // Use this for initialization
    void Start()
    {
        // Both tables get twelve entries to match the fixed loop in setItems. The items and the
        // animal parent therefore need at least twelve children, in the same order.
        prices.Add(0);
        prices.Add(0);
        prices.Add(350);
        prices.Add(700);
        prices.Add(1350);
        prices.Add(3200);
        prices.Add(6250);
        prices.Add(9300);
        prices.Add(13400);
        prices.Add(18500);
        prices.Add(24600);
        prices.Add(35700);

        animalLevel.Add(0);
        animalLevel.Add(0);
        animalLevel.Add(3);
        animalLevel.Add(4);
        animalLevel.Add(5);
        animalLevel.Add(6);
        animalLevel.Add(7);
        animalLevel.Add(8);
        animalLevel.Add(9);
        animalLevel.Add(10);
        animalLevel.Add(11);
        animalLevel.Add(12);


        setItems();

    }

    /// <summary>
    /// Child 0 of an item shows only for an owned pet. Child 1, the lock, shows only while the pet
    /// is unowned and the player's level is below the requirement. Both children are switched on
    /// first, so each pass starts from the same state.
    /// </summary>
    void setItems()
    {
        for (int i = 0; i < 12; i++)
        {
            items.GetChild(i).GetChild(0).gameObject.SetActive(true);
            items.GetChild(i).GetChild(1).gameObject.SetActive(true);
            if (Player.GetAnimals()[i] == 1)
            {
                items.GetChild(i).GetChild(1).gameObject.SetActive(false);
            }
            else
            {
                items.GetChild(i).GetChild(0).gameObject.SetActive(false);
                if (animalLevel[i] <= Player.GetLevel())
                {
                    items.GetChild(i).GetChild(1).gameObject.SetActive(false);
                }
            }
        }
    }
    // Update is called once per frame
    void Update()
    {
        coinUI.text = Player.coin.ToString();
    }
    /// <summary>
    /// Returns the index of the buyGroup child to show: 2 if owned, 1 if the level is too low, 0 if
    /// affordable, 3 if coins are short. The coin check uses the price of the current animal, which
    /// Choose has already set to slot i. For example, with 500 coins at level 3, slot 2 (350) gives
    /// 0.
    /// </summary>
    int getItemState(int i)
    {
        if (Player.GetAnimals()[i] == 1)
        {
            return 2;
        }
        else if (animalLevel[i] > Player.GetLevel())
        {
            return 1;
        }
        else if (Player.coin >= prices[animal.GetSiblingIndex()])
        {
            return 0;
        }
        else
        {
            return 3;
        }
    }
    /// <summary>
    /// The clicked item's sibling index picks the animal model under the same parent. The previous
    /// model is hidden, and the new one becomes the current animal that buy and getItemState read.
    /// </summary>
    public void Choose(GameObject g)
    {
        int index = g.transform.GetSiblingIndex();
        animal.gameObject.SetActive(false);
        animal.parent.GetChild(index).gameObject.SetActive(true);
        animal = animal.parent.GetChild(index);

        priceUI.text = prices[index].ToString();
        // For slot 2, whose requirement is 3, this reads 4级解锁购买.
        buyGroup.GetChild(1).GetChild(0).GetComponent<Text>().text = (animalLevel[index] + 1).ToString() +"级解锁购买";
        int showIndex = getItemState(index);
        for (int i = 0; i < buyGroup.childCount; i++)
        {
            buyGroup.GetChild(i).gameObject.SetActive(i == showIndex);
        }

    }

    /// <summary>
    /// Every click is reported first. The rest runs only when coins cover the current animal's
    /// price; otherwise nothing changes.
    /// </summary>
    public void buy()
    {
        DataReport dr = DataReport.Instance("buy_click");
        dr.extend()["pet"] = Player.PetNameMap()[animal.GetSiblingIndex()];
        dr.Send(this);
        if (Player.coin >= prices[animal.GetSiblingIndex()])
        {
            dr = DataReport.Instance("use_gold");
            dr.extend()["reason"] = "buyPet";
            dr.extend()["preGold"] = Player.coin;
            dr.extend()["pet"] = Player.PetNameMap()[animal.GetSiblingIndex()];
            dr.extend()["gainGold"] = -prices[animal.GetSiblingIndex()];
            dr.extend()["Gold"] = Player.coin - prices[animal.GetSiblingIndex()];
            dr.Send(this);
            // Coins are lowered locally first. The server is then sent the new total, not the
            // amount spent. For example, 1000 coins and a 700 price leave 300.
            Player.coin -= prices[animal.GetSiblingIndex()];
            string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=modify_gold&id=" + PassParameter.playerId + "&gold=" + Player.coin;
            CoroutineEx.WaiteForWWW(this, url, (www) =>
            {
                Debug.Log(www.text);
            });
            
            // Once the pet is owned and set as the skin, the steps run in order. SetPet uploads
            // the owned set, setItems redraws the markers, and Choose runs again so the owned
            // panel (state 2) replaces the buy panel.
            Player.GetAnimals()[animal.GetSiblingIndex()] = 1;
            PassParameter.playerSkin = animal.GetSiblingIndex();
            SetPet(this);
            setItems();
            Choose(animal.gameObject);

        }
    }
    /// <summary>
    /// Builds one JSON object keyed by the pet name of every owned slot, each holding level 1, and
    /// sends it URL-escaped. preStart reads ownership back by these same keys.
    /// </summary>
    public static void SetPet(MonoBehaviour m)
    {
        LitJson.JsonData data = new LitJson.JsonData();
        foreach (int i in Player.GetAnimals().Keys)
        {
            if (Player.GetAnimals()[i] == 1)
            {
                LitJson.JsonData d = new LitJson.JsonData();
                d["level"] = 1;
                data[Player.PetNameMap()[i]] = d;
            }
        }
        string packageData = data.ToJson();
        string url = "http://api.game-server.example/ppg_server/xingwawa/index.php?m=xingwawa&a=set_pet_info&id=" + PassParameter.playerId + "&pet_info=" + WWW.EscapeURL(packageData);
        CoroutineEx.WaiteForWWW(m, url, (www) =>
        {
            Debug.Log(www.text);
        });
        Debug.Log(packageData);
    }
    public void OnPointerDown(PointerEventData eventData)
    {
        r.enabled = false;
    }

    public void OnDrag(PointerEventData eventData)
    {
        // A 20-pixel drag to the right calls Rotate(-10).
        r.Rotate(-eventData.delta.x * 0.5f);
    }

    public void OnPointerUp(PointerEventData eventData)
    {
        r.enabled = true;
    }

}
