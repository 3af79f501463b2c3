/*
 * These tests run the game from a fresh save. They check that starting from Title creates one of
 * each persistent manager, and that a new game's defaults survive a save and a reboot. They also
 * check how character chips are named, how music and sound effects share audio sources, and how a
 * scene fade is timed. Each test calls Game.Boot first, which deletes the tests' save file, so no
 * test depends on data left by another.
 */
using System;
using System.Linq;
using Example;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class BootTests
    {
        [Fact]
        public void BootMakesEachManagerOnceAndANewGameThatASaveKeeps()
        {
            DataManager data = null;
            // Game.Logged captures the console output while the game boots; any line containing
            // "Error" fails the test.
            Assert.DoesNotContain("Error", Game.Logged(() => data = Game.Boot("Title")));
            Host.Click("StartButton");
            // Fade waits 1.2 seconds, which covers the darkening, the scene load and the clearing
            // traced in FadeDarkensLoadsAndClears.
            Game.Fade();
            Assert.Equal("NameEntry", Host.Scene);
            // After the scene change each manager must exist exactly once, so the managers carried
            // over from Title are not duplicated in NameEntry.
            Assert.Single(UnityEngine.Object.FindObjectsOfType<DataManager>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<FadeManager>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<CharaChipLoader>());
            Assert.Single(UnityEngine.Object.FindObjectsOfType<AudioManager>());

            Assert.Equal("", data.Profile.PlayerName);
            Assert.Equal(3, data.Profile.DiamondNum);
            Assert.Equal(-1, data.Battle.Turn);
            Assert.All(data.Country.HaveUnitInfos, u => Assert.Equal(-1, u.Id));
            // Each of the first nine enemy castles starts at the MilitaryForcesMax of its row in
            // the enemy table.
            Assert.Equal(EnemyTable.Instance.Datas.Take(9).Select(e => e.MilitaryForcesMax), data.Country.NowSoldierEnemyCastles);

            data.Profile.PlayerName = "王";
            data.Profile.DiamondNum = 7;
            data.Country.AddUnit(5);
            data.Battle.Turn = 2;
            data.Save();
            // Rebooting at Title reads the save into a new DataManager, as NotSame confirms, so
            // the values below come from the file and not from memory.
            Host.Boot("Title");
            var loaded = DataManager.Instance;
            Assert.NotSame(data, loaded);
            Assert.Equal("王", loaded.Profile.PlayerName);
            Assert.Equal(7, loaded.Profile.DiamondNum);
            Assert.Equal(5, loaded.Country.HaveUnitInfos[0].Id);
            // AddUnit gives the retainer the InitLoyalty from its table row, and that loyalty is
            // saved as well.
            Assert.Equal(UnitTable.Instance.Datas[5].InitLoyalty, loaded.Country.HaveUnitInfos[0].Loyalty);
            // With the saved battle turn at 2 instead of -1, the title leads to the Battle scene.
            Assert.Equal("Battle", loaded.SceneNameToGoFromTitle());
        }

        [Fact]
        public void CharaChipsAreNamedForUnitDirectionAndFrame()
        {
            Game.Boot("Title");
            var chips = CharaChipLoader.Instance;
            // id 3 is slot 1 of the eight-character sheet Chara01: 3 + 2 * 12 + 1
            Assert.Equal("Chara01_28", chips.GetCharaSprite(3, CharaChipLoader.CharaDirect.Right, 1).name);
            // id 19 is slot 7 of Chara03: 57 + 3 * 12 + 2
            Assert.Equal("Chara03_95", chips.GetCharaSprite(19, CharaChipLoader.CharaDirect.Back, 2).name);
            // a one-character sheet: directions 3 apart
            Assert.Equal("Soldier2_11", chips.GetCharaSprite(CharaChipLoader.EnemySoldierChipIndex, CharaChipLoader.CharaDirect.Back, 2).name);
            // An id with no sheet slot throws the base Exception type, and Assert.Throws requires
            // that exact type.
            Assert.Throws<Exception>(() => chips.GetCharaSprite(99, CharaChipLoader.CharaDirect.Front, 0));
        }

        [Fact]
        public void MusicLoopsAndSoundsShareTenSources()
        {
            Game.Boot("Title");
            var audio = AudioManager.Instance;
            audio.PlayBgm("Opening");
            var bgm = audio.gameObject.GetComponents<AudioSource>().Single();
            // The manager's single AudioSource carries the background music, and it loops.
            Assert.True(bgm.loop && bgm.isPlaying);
            Assert.Equal("Opening", bgm.clip.name);
            Host.Wait(2f);
            // Playing the same track again two seconds later adds no source and leaves the music
            // playing.
            audio.PlayBgm("Opening");
            Assert.Single(audio.gameObject.GetComponents<AudioSource>());
            Assert.True(bgm.isPlaying);
            audio.StopBgm();
            audio.PlayBgm("Opening");
            Assert.True(bgm.isPlaying);
            // A track name that does not exist throws ArgumentException.
            Assert.Throws<ArgumentException>(() => audio.PlayBgm("Nothing"));

            audio.PlaySe("clash");
            Host.Wait(0.6f);
            audio.PlaySe("clash");
            // The second clash, played 0.6 seconds after the first, leaves two sources in all: the
            // music and one effect source.
            Assert.Equal(2, audio.gameObject.GetComponents<AudioSource>().Length);
            for (var i = 0; i < 12; i++) audio.PlaySe("clash");
            // Twelve more clashes add effect sources only up to ten. That makes eleven sources
            // with the music, and all ten effect sources are playing.
            Assert.Equal(11, audio.gameObject.GetComponents<AudioSource>().Length);
            Assert.Equal(10, audio.gameObject.GetComponents<AudioSource>().Count(s => !s.loop && s.isPlaying));
        }

        [Fact]
        public void FadeDarkensLoadsAndClears()
        {
            Game.Boot("Title");
            FadeManager.Instance.LoadScene("History");
            // At 0.4 seconds the screen is mostly dark and the old scene is still loaded.
            Host.Wait(0.4f);
            Assert.Equal("Title", Host.Scene);
            Assert.True(GUI.color.a > 0.5f);
            Host.Wait(0.2f);
            // By 0.6 seconds the new scene has loaded while the screen is still dark. By 1.2
            // seconds the overlay is fully clear.
            Assert.Equal("History", Host.Scene);
            Assert.True(GUI.color.a > 0.5f);
            Host.Wait(0.6f);
            Assert.Equal(0f, GUI.color.a);
        }
    }
}
