/*
 * Loads the game host and checks its opening stage and theme. It then reads the stage, stage-type,
 * ball and translation JSON resources and cross-checks them: every stage size names a known stage
 * type, and every enemy id names a known ball. A bonus stage must appear among the first ten, and
 * both translation files must carry every theme's title and unlock text ids.
 */
using System.Linq;
using UnityEngine;
using Xunit;
using ZentaBex;

public class DataTests : GameTest
{
    [Fact]
    public void LoadersWakeWithConsistentData()
    {
        Host host = Host.Load();
        NoErrors();
        StageController stage = host.Script<StageController>();
        ThemeController theme = host.Script<ThemeController>();
        Assert.Equal("Normal", stage.GetCurrentStage().type);
        Assert.Equal("Flat01", stage.GetStageTheme(0));
        Assert.Equal("Flat01", theme.GetTheme());

        JsonUtils<GameModel>.LoadFromResource("Data/stages", out GameModel game);
        JsonUtils<StageTypesModel>.LoadFromResource("Data/stageTypes", out StageTypesModel types);
        JsonUtils<AllBallsModel>.LoadFromResource("Data/balls", out AllBallsModel balls);
        Assert.True(game.stages.Count >= 20);
        Assert.All(game.stages, s => Assert.Contains(types.stages, t => t.type == s.size));
        Assert.All(game.stages.SelectMany(s => s.waves).SelectMany(w => w.enemies), e => Assert.Contains(balls.balls, b => b.id == e.id));
        // Single throws unless a matching bonus stage has exactly one wave, and that wave must
        // list no enemies.
        Assert.Contains(game.stages.Take(10), s => s.type == Constants.BONUS_STAGE_NAME && s.waves.Single().enemies.Count == 0);

        foreach (string language in new[] { "en", "es" })
        {
            JsonUtils<TranslationFile>.LoadFromResource("Translations/" + language, out TranslationFile file);
            // A Bonus theme object is appended so its texts are checked along with the listed
            // themes.
            foreach (ThemeObject t in theme.GetThemeList().Append(new ThemeObject("Bonus", null, theme.GetThemeData("Bonus"))))
            {
                Assert.Contains(file.texts, x => x.id == t.themeData.textTitleId);
                Assert.Contains(file.texts, x => x.id == t.themeData.textUnlockId);
            }
        }
    }

    class TranslationFile
    {
        public Entry[] texts;
    }

    class Entry
    {
        public string id;
    }
}
