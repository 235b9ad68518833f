/*
 * Drives the start page end to end: a guest account and its return visit, buying and turning a
 * pet, renaming, WeChat sign-in, the word book, the mode button and SetAttributeAction. Tests
 * change server state through Ask and read it back with Info. They reopen the page with LoadScene
 * or Reload so the changes are loaded, and advance frames with Engine.Run before reading UI text
 * by path.
 */
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using cn.sharesdk.unity3d;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class StartPageTests : Game
{
    [Fact]
    public void A_guest_gets_an_account_and_returns_to_it()
    {
        int mark = Events.Count;
        Program.OpenStartPage();
        string id = PassParameter.playerId;
        Assert.Equal("游客" + id, Text("Panel_16_9/player/nickname"));
        Assert.Equal("游客" + id, Text("Panel_4_3/player/nickname"));
        // A fresh account starts with 1000 coins, LV.1 and 0 of 50 exp, the 50 matching the first
        // GetLevel threshold.
        Assert.Equal("1000", Text("Panel_16_9/gold/coins"));
        Assert.Equal("LV.1", Text("Panel_16_9/player/level"));
        Assert.Equal("0/50", Text("Panel_16_9/player/expBar/fill/exp"));
        Assert.Equal(new[] { 0, 1 }, Player.GetAnimals().Where(a => a.Value == 1).Select(a => a.Key));
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("startPage"));
        Assert.True(File.Exists(Path.Combine(Application.persistentDataPath, "picture.jpg")));

        // Raising exp on the server and then reloading checks that the stored guest id is reused
        // rather than a new account made.
        Ask("modify_exp&id=" + id + "&exp=125");
        Engine.LoadScene("preStart");
        GameObject.Find("Panel_4_3").SetActive(false); // the other screen shape's panel, with the head picture cached
        Engine.RunSeconds(1);
        Assert.Equal(id, PassParameter.playerId);
        Assert.Equal("LV.2", Text("Panel_16_9/player/level"));
        Assert.Equal("125/200", Text("Panel_16_9/player/expBar/fill/exp"));
        // 0.5 fits (125 - 50) / (200 - 50), the progress between the level 1 and level 2
        // thresholds, checked to three decimals.
        Assert.Equal(0.5f, Program.Find<Image>("Panel_16_9/player/expBar/fill").fillAmount, 3);
    }

    [Fact]
    public void A_pet_is_chosen_bought_and_turned()
    {
        Program.OpenStartPage();
        string id = PassParameter.playerId;
        // 800 exp makes item 2 buyable, and Reload picks up the new exp.
        Ask("modify_exp&id=" + id + "&exp=800");
        Reload();
        ShopScript shop = Program.Find<ShopScript>("shop");
        shop.Choose(shop.items.GetChild(2).gameObject);
        Assert.Equal("350", Text("shop/price"));
        Assert.Equal("buy", Shown(shop.buyGroup));
        // Worked: 1000 coins less the 350 price leaves 650 on screen and in Info field 4, and the
        // new pet becomes the skin.
        shop.buy();
        Engine.Run(2);
        Assert.Equal("650", Text("shop/coins"));
        Assert.Equal("650", Info(id)[4]);
        Assert.Equal("owned", Shown(shop.buyGroup));
        Assert.Equal(2, PassParameter.playerSkin);
        Assert.Contains("laoshu", WWW.UnEscapeURL(Ask("get_pet_info&id=" + id)));

        Transform pets = Program.Transform("shop/pets");
        // After ten frames the pets have turned by themselves, so forward has an x component.
        Engine.Run(10);
        Assert.NotEqual(0f, pets.forward.x);
        Quaternion before = pets.rotation;
        // A tap of -60 on the drag area turns the pets by +30 degrees about y from where they
        // were.
        Program.Tap("shop/dragArea", -60);
        Assert.Equal(before * Quaternion.Euler(0, 30, 0) * new Vector3(0, 0, 1), pets.forward);
        Assert.True(shop.r.enabled);

        int mark = Events.Count;
        Program.OpenMatch("game");
        Engine.Run(2);
        player.mainMenu();
        Engine.Run(1);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("exitGame") && e.Contains("\"pet\":\"laoshu\""));
    }

    [Fact]
    public void Shop_items_show_owned_locked_and_too_poor()
    {
        Program.OpenStartPage();
        ShopScript shop = Program.Find<ShopScript>("shop");
        // Item 0 is owned from the start with its child 1 hidden, while item 3 is locked with its
        // child 1 shown.
        shop.Choose(shop.items.GetChild(0).gameObject);
        Assert.Equal("owned", Shown(shop.buyGroup));
        Assert.False(shop.items.GetChild(0).GetChild(1).gameObject.activeSelf);
        shop.Choose(shop.items.GetChild(3).gameObject);
        Assert.Equal("locked", Shown(shop.buyGroup));
        Assert.Equal("5级解锁购买", Text("shop/buyGroup/locked/unlock"));
        Assert.True(shop.items.GetChild(3).GetChild(1).gameObject.activeSelf);

        // With exp raised, 100 gold is under item 2's 350 price, so the buy group shows tooPoor.
        Ask("modify_exp&id=" + PassParameter.playerId + "&exp=800");
        Ask("modify_gold&id=" + PassParameter.playerId + "&gold=100");
        Reload();
        shop = Program.Find<ShopScript>("shop");
        shop.Choose(shop.items.GetChild(2).gameObject);
        Assert.Equal("tooPoor", Shown(shop.buyGroup));
    }

    [Fact]
    public void Rename_shows_success_and_the_new_name()
    {
        Program.OpenStartPage();
        Program.Find<InputField>("rename/input").text = "小英雄";
        Program.Find<setUserName>("rename").OnEndEdit();
        Engine.Run(3);
        Assert.Equal("改名成功", Text("message"));
        Assert.Equal("小英雄", PassParameter.playerNickName);
        Assert.Equal("小英雄", Text("Panel_16_9/player/nickname"));
    }

    [Theory]
    [InlineData("十一个字的名字太长了啊", "用户昵称过长")]
    [InlineData("a b", "不合法名字.只允许中文 英文 数字")]
    [InlineData("taken", "重名")]
    public void Rename_refused_puts_the_name_back(string name, string message)
    {
        // Another account takes the name taken first, so the third case collides with it.
        string other = Ask("create_guest_account");
        Ask("set_name&id=" + other + "&name=taken");
        Program.OpenStartPage();
        string before = PassParameter.playerNickName;
        InputField input = Program.Find<InputField>("rename/input");
        // The cases are an eleven-character name, a name with a space and a name already in use.
        input.text = name;
        Program.Find<setUserName>("rename").OnEndEdit();
        Engine.Run(3);
        Assert.Equal(message, Text("message"));
        // On refusal both the input field and the server record, field 0 after unescaping, keep
        // the old name.
        Assert.Equal(before, input.text);
        Assert.Equal(before, WWW.UnEscapeURL(Info(PassParameter.playerId)[0]));
    }

    static GameObject SignIn(string nickname, string unionid)
    {
        // A null unionid leaves signedIn null for a failed sign-in; otherwise the icon URL is
        // built from the unionid so later checks can match it.
        GameObject wechat = GameObject.Find("wechat");
        wechat.GetComponent<ShareSDK>().signedIn = unionid == null ? null
            : new Hashtable { { "nickname", nickname }, { "unionid", unionid }, { "icon", "http://avatar.example/" + unionid } };
        wechat.GetComponent<WxAuthorize>().Authorize();
        Engine.Run(10);
        return wechat;
    }

    [Fact]
    public void Wechat_login_binds_this_account()
    {
        Program.OpenStartPage();
        // A fresh GUID in N form, 32 hex digits without hyphens, keeps each run's unionid unbound
        // on the server.
        string id = PassParameter.playerId, unionid = System.Guid.NewGuid().ToString("N");
        GameObject wechat = SignIn("微信昵称", unionid);
        Assert.Equal(id, Ask("get_id_from_wx&wxid=" + unionid));
        // The first three Info fields, unescaped, are nickname, icon URL and unionid.
        Assert.Equal(new[] { "微信昵称", "http://avatar.example/" + unionid, unionid }, Info(id).Take(3).Select(WWW.UnEscapeURL));
        Assert.Equal("微信昵称", Text("Panel_16_9/player/nickname"));
        Assert.False(wechat.activeSelf);
    }

    [Fact]
    public void Wechat_login_switches_to_the_bound_account_or_fails()
    {
        string bound = Ask("create_guest_account"), unionid = System.Guid.NewGuid().ToString("N");
        Ask("bind_wx&id=" + bound + "&wxid=" + unionid + "&wxhead=h");
        Program.OpenStartPage();
        string guest = PassParameter.playerId;
        SignIn("nobody", null);
        Assert.Equal(guest, PassParameter.playerId);

        // Skin 3 is set first so the switch is seen to load skin 0 from the bound account.
        PassParameter.playerSkin = 3;
        SignIn("旧号", unionid);
        Assert.Equal(bound, PassParameter.playerId);
        Assert.Equal(0, PassParameter.playerSkin);
        Assert.Equal("旧号", Text("Panel_16_9/player/nickname"));
        // Field 2 of the guest record stays empty, so the guest was not bound to this unionid.
        Assert.Equal(string.Empty, Info(guest)[2]);
    }

    [Fact]
    public void Word_book_shows_cards_and_speaks()
    {
        // Only dog gets this key, and only the dog card shows child 0.
        PlayerPrefs.SetInt("dog", 1);
        Program.OpenStartPage();
        Transform row = Program.Transform("wordBook/page0/panel/row0");
        Transform cat = row.GetChild(0), dog = row.GetChild(1);
        Assert.Equal("cat", cat.GetChild(2).GetComponent<Image>().sprite.name);
        // Each letter of cat gets its own sprite, and the fourth letter slot is hidden for a
        // three-letter word.
        Assert.Equal(new[] { "c", "a", "t" }, Enumerable.Range(0, 3).Select(i => cat.GetChild(3).GetChild(i).GetComponent<Image>().sprite.name));
        Assert.False(cat.GetChild(3).GetChild(3).gameObject.activeSelf);
        Assert.False(cat.GetChild(0).gameObject.activeSelf);
        Assert.True(dog.GetChild(0).gameObject.activeSelf);
        Assert.False(Program.Transform("wordBook/page1/panel/row1").GetChild(3).gameObject.activeSelf);

        // Voice on the cat card's child 1 plays only the cat source.
        Program.Find<setMyWords>("wordBook").Voice(cat.GetChild(1).gameObject);
        AudioSource voice = Program.Find<AudioSource>("wordInfors/cat");
        Assert.True(voice.isPlaying);
        Assert.Equal("sound_000001", voice.clip.name);
        Assert.False(Program.Find<AudioSource>("wordInfors/dog").isPlaying);
    }

    [Fact]
    public void Mode_button_sets_the_mode_and_keeps_the_skin()
    {
        Program.OpenStartPage();
        PassParameter.playerSkin = 2;
        int mark = Events.Count;
        // The mode arrives as an OnMsg message on the camera, and one frame lets it take effect.
        GameObject.Find("Main Camera").SendMessage("OnMsg", "challenge");
        Engine.Run(1);
        Assert.Equal("challenge", PassParameter.playMode);
        Assert.Equal(2, PassParameter.playerSkin);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("startGame"));
    }

    [Fact]
    public void SetAttribute_keeps_to_its_class_property_and_type()
    {
        Program.OpenStartPage();
        GameObject camera = GameObject.Find("Main Camera");
        PassParameter.playerSkin = 4;
        // BeginAction set with Public and Static binding flags lets each Set call below trigger
        // the action through OnMsg.
        SetAttributeAction action = camera.AddComponent<SetAttributeAction>();
        action.BeginAction = "set";
        action.flags = new[] { BindingFlags.Public, BindingFlags.Static };
        void Set(string className, string property, SetAttributeAction.SetType type, string value)
        {
            action.ClassName = className;
            action.Attributename = property;
            action.type = type;
            action.value = value;
            camera.SendMessage("OnMsg", "set");
        }
        // The wrong class, an unknown property and a FLOAT value for the int field each leave skin
        // 4. Only the empty class name reaches PassParameter.playerSkin and writes 7.
        Set("Player", "playerSkin", SetAttributeAction.SetType.INT, "7");
        Assert.Equal(4, PassParameter.playerSkin);
        Set("PassParameter", "noSuchThing", SetAttributeAction.SetType.INT, "7");
        Assert.Equal(4, PassParameter.playerSkin);
        Set("PassParameter", "playerSkin", SetAttributeAction.SetType.FLOAT, "7.5");
        Assert.Equal(4, PassParameter.playerSkin);
        Set(string.Empty, "playerSkin", SetAttributeAction.SetType.INT, "7");
        Assert.Equal(7, PassParameter.playerSkin);
    }
}
