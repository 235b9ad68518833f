/*
 * Checks game rules on the shared Game fixture: the five-minute report event and the escape
 * dialog, the reused DataReport object, level thresholds, the study word list and a Character's
 * missing-letter lookups. Tests advance the engine by seconds or frames, then read events, scene
 * objects or static state.
 */
using System.Linq;
using UnityEngine;
using Xunit;

public class RuleTests : Game
{
    [Fact]
    public void Reports_every_five_minutes_and_escape_opens_the_quit_dialog()
    {
        // Events keeps growing across tests, so only entries after this mark belong to this test.
        int mark = Events.Count;
        Scenes.Register();
        Engine.LoadScene("splash");
        // 299 seconds gives no report and 301 gives one, which pins the first report at the
        // five-minute mark.
        Engine.RunSeconds(299);
        Assert.DoesNotContain(Events.Skip(mark), e => e.StartsWith("anotherFiveMinutes"));
        Engine.RunSeconds(2);
        Assert.Contains(Events.Skip(mark), e => e.StartsWith("anotherFiveMinutes"));
        GameObject dialog = Program.Transform("splash").GetChild(0).gameObject;
        Assert.False(dialog.activeSelf);
        Engine.Press(KeyCode.Escape);
        Engine.Run(1);
        Assert.True(dialog.activeSelf);
    }

    [Fact]
    public void DataReport_instance_drops_the_last_events_extend()
    {
        DataReport report = DataReport.Instance("buy_click");
        report.extend()["pet"] = "zhu";
        Assert.True(DataReport.Instance().jsonData.ContainsKey("extend"));
        // Asking with a new event id hands back the same object, with the previous extend removed
        // and the event id replaced.
        Assert.Same(report, DataReport.Instance("use_gold"));
        Assert.False(report.jsonData.ContainsKey("extend"));
        Assert.Equal("use_gold", report.jsonData["eventid"].ToString());
    }

    [Fact]
    public void Level_thresholds()
    {
        // Worked: 49 exp is level 0, 50 is level 1, 199 is still 1 and 200 is 2.
        Assert.Equal(new[] { 0, 0, 1, 1, 2, 11 }, new[] { 0, 49, 50, 199, 200, 149999 }.Select(Player.GetLevel));
    }

    [Fact]
    public void Study_list_is_five_short_words_then_four_longer_by_length()
    {
        StartMatch("study");
        var words = WordManager.instance.GetWords();
        Assert.Equal(9, words.Distinct().Count());
        Assert.All(words.Take(5), w => Assert.True(w.Length <= 3));
        Assert.All(words.Skip(5), w => Assert.True(w.Length > 3));
        Assert.Equal(words.OrderBy(w => w.Length), words);
        PassParameter.playMode = "challenge";
        WordManager.instance.nextWord();
        Assert.Single(WordManager.instance.GetWords());
    }

    [Fact]
    public void Next_and_last_missing_letters()
    {
        Character c = new GameObject("c").AddComponent<NPC>();
        Assert.Equal(new[] { 0, 2, -1 }, new[] { "cat", "CAt", "CAT" }.Select(c.getNextChar));
        // In these cases getNextChar gives the first lowercase index, as 0 for cat and 2 for CAt.
        // getLostChar gives an index only when one lowercase letter is left, as in CAt. Two
        // lowercase letters or none give -1.
        Assert.Equal(new[] { -1, 2, -1 }, new[] { "cAt", "CAt", "CAT" }.Select(c.getLostChar));
    }
}
