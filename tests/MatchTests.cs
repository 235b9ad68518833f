using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class MatchTests : Game
{
    /// <summary>
    /// Sends the message to the scene's "global" object, for example "StartGame", "letterStateOn"
    /// or "letterStateOff".
    /// </summary>
    static void Send(string message) => GameObject.Find("global").SendMessage(message);
    static string Over(string name) => Program.Find<TextMeshProUGUI>("canvas/gameOver/" + name).text;

    [Fact]
    public void Opponents_picked_on_the_start_page_play_the_match()
    {
        Program.OpenStartPage();
        List<string> names = PassParameter.nameList;
        List<string> heads = PassParameter.headList.Select(h => h.name).ToList();
        // Billboard rows show names 1..10, since index 0 is the player's place.
        Assert.Equal(names.Skip(1).Take(10), Enumerable.Range(0, 10).Select(i => Text("billboard/row" + i + "/name")));
        Program.OpenMatch("study");
        Engine.RunSeconds(1);
        List<NPC> npcs = Character.Characters.OfType<NPC>().ToList();
        // Compared as sorted sets, the ten NPCs carry exactly those ten names, and each NPC has
        // one HUD text with its name.
        Assert.Equal(names.Skip(1).Take(10).OrderBy(n => n), npcs.Select(n => n.showName).OrderBy(n => n));
        Assert.Equal(npcs.Select(n => n.showName).OrderBy(n => n), Object.FindObjectsOfType<bl_Text>().Select(t => t.m_text).OrderBy(n => n));
        Transform board = global.instance.billbordUI.transform;
        foreach (NPC npc in npcs)
        {
            // Range(10, 11) gives children 10..20. Single requires the name to appear exactly
            // once, and its head must be the sprite at the same shuffled index as the name in
            // PassParameter's lists.
            int row = Enumerable.Range(10, 11).Single(i => board.GetChild(i).GetComponent<Text>().text == npc.showName);
            Assert.Equal(heads[names.IndexOf(npc.showName)], board.GetChild(row + 11).GetComponent<Image>().sprite.name);
        }
        Assert.Contains(Enumerable.Range(10, 11), i => board.GetChild(i).GetComponent<Text>().text == PassParameter.playerNickName);
    }

    [Fact]
    public void Study_letters_fill_the_words()
    {
        // The event list is shared by all tests, so only events after this mark count.
        int mark = Events.Count;
        StartMatch("study");
        Assert.Equal(9, player.words.Count);
        Engine.RunSeconds(2);
        // After two seconds at least one tile holds a letter. Its child 1 is shown with the gold_
        // texture for that letter, which Blank named after the sprite.
        letterScript shown = letterManage.instance.letters.First(l => l.letter != ' ');
        Assert.True(shown.transform.GetChild(1).gameObject.activeSelf);
        Assert.Equal("gold_" + shown.letter, shown.transform.GetChild(1).GetChild(0).GetComponent<Renderer>().material.mainTexture.name);

        int coin = Player.coin;
        string word = player.words[0];
        // The player stands still, so each letter lands on the same tile. Finishing the first word
        // uppercases it, turns its first letter slot to gold_ while the next word stays grey_,
        // sets bodyscale to 2, adds 10 coins, reports gain_gold and, a moment later, plays that
        // word's sound.
        foreach (char c in word) Lay(c);
        Assert.Equal(word.ToUpper(), player.words[0]);
        Assert.Equal("gold_" + word[0], player.wordsUI.transform.GetChild(0).GetChild(0).GetComponent<Image>().sprite.name);
        Assert.Equal("grey_" + player.words[1][0], player.wordsUI.transform.GetChild(1).GetChild(0).GetComponent<Image>().sprite.name);
        Assert.Equal(2, player.bodyscale);
        Assert.Equal(coin + 10, Player.coin);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("gain_gold"));
        Engine.RunSeconds(1.1f);
        Assert.True(Program.Find<AudioSource>("wordInfos/" + word).isPlaying);
    }

    [Fact]
    public void Challenge_word_is_collected_in_order()
    {
        StartMatch("challenge");
        string word = player.words[0];
        // "letterStateOn" lays the word's letters for each of the 11 characters, so word.Length ×
        // 11 tiles hold a letter.
        Send("letterStateOn");
        Engine.Run(2);
        Assert.Equal(word.Length * 11, letterManage.instance.letters.Count(l => l.letter != ' '));
        Transform ui = player.wordUI.transform;
        Assert.True(player.wordUI.activeSelf);
        // The picture is the Blank sprite named after the word. Only the first hint GIF runs.
        Assert.Equal(word, ui.GetChild(2).GetComponent<Image>().sprite.name);
        GIF first = ui.GetChild(1).GetChild(0).GetComponent<GIF>();
        Assert.True(first.active);
        Assert.False(ui.GetChild(1).GetChild(1).GetComponent<GIF>().active);
        Engine.RunSeconds(0.6f);
        Assert.True(Program.Find<AudioSource>("wordInfos/" + word).isPlaying);

        // Letters count only in order. For "cat", laying 'a' first keeps "cat", then 'c' gives
        // "Cat" and moves the hint to the second letter. 'a' and 't' then give "CAT".
        Lay(word[1]);
        Assert.Equal(word, player.words[0]);
        Lay(word[0]);
        Assert.Equal(char.ToUpper(word[0]) + word.Substring(1), player.words[0]);
        Assert.False(first.active);
        Assert.True(ui.GetChild(1).GetChild(1).GetComponent<GIF>().active);
        Assert.True(ui.GetChild(0).GetChild(0).gameObject.activeSelf);
        foreach (char c in word.Substring(1)) Lay(c);
        Assert.Equal(word.ToUpper(), player.words[0]);
        Assert.Equal(2, player.bodyscale);
        Assert.False(player.checkedTag.activeSelf);
        // The word is already complete here. Laying its first letter again shows the checked tag
        // and stores 1 under the word in PlayerPrefs.
        Lay(word[0]);
        Assert.True(player.checkedTag.activeSelf);
        Assert.Equal(1, PlayerPrefs.GetInt(word));

        // "letterStateOff" clears every tile, advances WordManager to word order 2 and lowercases
        // the word again.
        Send("letterStateOff");
        Engine.Run(2);
        Assert.Equal(2, WordManager.instance.wordOrder);
        Assert.All(letterManage.instance.letters, l => Assert.Equal(' ', l.letter));
        Assert.Equal(player.words[0].ToLower(), player.words[0]);
    }

    [Fact]
    public void Battle_starts_then_a_bumped_fall_is_a_kill()
    {
        StartMatch("game");
        // Before "StartGame" the player does not move.
        Vector3 before = player.transform.position;
        Engine.RunSeconds(1);
        Assert.Equal(before, player.transform.position);
        Send("StartGame");
        NPC npc = Character.Characters.OfType<NPC>().First();
        // An NPC is placed 0.5 to the player's +x side. One frame later the player is pushed
        // toward −x.
        npc.transform.position = player.transform.position + new Vector3(0.5f, 0, 0);
        Engine.Run(1);
        Assert.True(player.GetComponent<Rigidbody>().velocity.x < -1);
        // Moving the NPC off the floor ends with it inactive, counts a kill for the player and
        // grows the player's body.
        Fall(npc);
        Assert.True(Engine.RunUntil(() => !npc.alive, 3));
        Assert.False(npc.gameObject.activeSelf);
        Assert.Equal(1, player.kill);
        Assert.Equal(2, player.bodyscale);
        Assert.True(player.transform.localScale.x > 1.2f);
    }

    [Fact]
    public void Arena_and_npcs()
    {
        StartMatch("game");
        Transform floor = GameObject.Find("floor").transform;
        // 100 letter tiles, one per floor tile. Each tile's child 0 is on layer 10, the layer
        // Game.Under casts against, and its letter child starts hidden.
        Assert.Equal(100, letterManage.instance.letters.Count);
        for (int i = 0; i < floor.childCount; i++)
        {
            Assert.Equal(10, floor.GetChild(i).GetChild(0).gameObject.layer);
            Assert.False(floor.GetChild(i).GetChild(1).gameObject.activeSelf);
        }
        List<NPC> npcs = Character.Characters.OfType<NPC>().ToList();
        Assert.Equal(10, npcs.Count);
        // Every NPC starts within 1.5 of one of the ten spawn points. Spawn and navigation markers
        // are hidden while obstacles are drawn.
        Assert.All(npcs, n => Assert.Contains(Enumerable.Range(0, 10), i =>
            (GameObject.Find("spawn" + i).transform.position - n.transform.position).magnitude < 1.5f));
        Assert.All(Object.FindObjectsOfType<bl_Text>(), t => Assert.Equal(t.target.GetComponent<NPC>().showName, t.m_text));
        Assert.False(GameObject.Find("spawn0").GetComponent<Renderer>().enabled);
        Assert.False(GameObject.Find("navigate0").GetComponent<Renderer>().enabled);
        Assert.True(GameObject.Find("rock").GetComponent<Renderer>().enabled);

        List<Vector3> before = npcs.Select(n => n.transform.position).ToList();
        Send("StartGame");
        Engine.RunSeconds(2);
        // Two seconds after "StartGame", every NPC has moved more than 0.5.
        Assert.All(npcs.Zip(before), p => Assert.True((p.First.transform.position - p.Second).magnitude > 0.5f));
    }

    [Fact]
    public void Npcs_go_for_the_letters_of_their_word()
    {
        StartMatch("challenge");
        Send("letterStateOn");
        Engine.RunSeconds(10);
        // An NPC has collected a letter once its first word is no longer all lowercase.
        Assert.Contains(Character.Characters.OfType<NPC>(), n => n.words[0].ToLower() != n.words[0]);
    }

    [Fact]
    public void The_finger_steers_the_player()
    {
        StartMatch("study");
        // A drag of 0.5 leaves x at 0 to three decimal places, while a drag of −5 carries the
        // player to x < −0.3.
        player.SendMessage("OnFingerDown", new FingerDownEvent { Position = new Vector2(100, 100) });
        player.SendMessage("OnDrag", new DragGesture { Position = new Vector2(50, 100), DeltaMove = new Vector2(0.5f, 0) });
        Engine.RunSeconds(1);
        Assert.Equal(0, player.transform.position.x, 3);
        player.SendMessage("OnDrag", new DragGesture { Position = new Vector2(50, 100), DeltaMove = new Vector2(-5, 0) });
        Engine.RunSeconds(2);
        Assert.True(player.transform.position.x < -0.3f);
    }

    [Fact]
    public void Game_over_rewards_replay_and_menu()
    {
        int mark = Events.Count;
        StartMatch("study");
        // Falling first in study mode ranks the player 11th of 11 with no kills and + 0 gold. It
        // reports gameOver and a completeGame event carrying rank 11.
        Fall(player);
        Assert.True(Engine.RunUntil(() => player.gameOverUI.activeSelf, 3));
        Assert.Equal("11", Over("nRank"));
        Assert.Equal("0", Over("nKill"));
        Assert.Equal("+ 0", Over("nGold"));
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("gameOver"));
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("completeGame") && e.Contains("\"rank\":11"));

        global first = global.instance;
        // About 5.5 seconds later the match restarts on its own with a new global, reports
        // replay_click and has 11 characters again. mainMenu then reports exitGame and goes back
        // to the start page.
        Engine.RunSeconds(5.5f);
        Assert.NotSame(first, global.instance);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("replay_click"));
        Engine.RunSeconds(1);
        Assert.Equal(11, Character.Characters.Count);
        player.mainMenu();
        Engine.Run(1);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("exitGame"));
        Assert.NotNull(GameObject.Find("Panel_16_9"));
    }

    [Theory]
    [InlineData(10, "1", 50)]
    [InlineData(9, "2", 30)]
    [InlineData(8, "3", 10)]
    public void Rewards_by_rank(int falls, string rank, int bonus)
    {
        StartMatch("game");
        int coin = Player.coin;
        Send("StartGame");
        foreach (NPC npc in Character.Characters.OfType<NPC>().Take(falls).ToList()) Fall(npc);
        // The pause lets the NPC falls count before the player's own fall.
        Engine.RunSeconds(1.5f);
        if (falls < 10) Fall(player);
        Assert.True(Engine.RunUntil(() => player.gameOverUI.activeSelf, 3));
        Engine.Run(2);
        Assert.Equal(rank, Over("nRank"));
        Assert.Equal("+ " + bonus, Over("nGold"));
        Assert.Equal(coin + bonus, Player.coin);
        // Field 4 of get_player_info is gold, so the reward is stored on the server as well.
        Assert.Equal((coin + bonus).ToString(), Info(PassParameter.playerId)[4]);
    }

    [Fact]
    public void Eyes_blink_and_fps_shows()
    {
        StartMatch("study");
        Transform left = Program.Transform("player/eyes/eyeLeft"), right = Program.Transform("player/eyes/eyeRight");
        float least = 1;
        // Over 150 frames the two eyes always share one y scale, and at some point it drops below
        // 0.1, which is a blink.
        for (int i = 0; i < 150; i++)
        {
            Engine.Run(1);
            least = System.Math.Min(least, left.localScale.y);
            Assert.Equal(left.localScale.y, right.localScale.y);
        }
        Assert.True(least < 0.1f);
        Assert.Equal(50, float.Parse(Text("canvas/fps")), 3);
    }
}
