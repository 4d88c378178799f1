/*
 * Drives the one running GeGame through its screens with pushed SDL key events and 0.05 s steps of
 * game time, then reads private fields of the screens by reflection to check selections, gold, hit
 * points, waves and scroll. Every test but the library test first calls ShowTitle or NewGame, so
 * each starts from a new title or play field while sharing the one game, its MediaPlayer and
 * static state such as Config.mapWidth. Checks on the graphics device or the MediaPlayer run
 * inside Do, on the game's own thread between frames.
 */
using System.Collections.Generic;
using System.Linq;
using GE.Objects;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Media;
using Xunit;

namespace GE.Tests
{
    /// <summary>
    /// The game's jobs, played through the running GeGame with real key events.
    /// </summary>
    [Collection("Game")]
    public class JobTests
    {
        /// <summary>
        /// The fixture that xUnit shares across the "Game" collection; tests run one at a time
        /// because the fixture's assembly turns off parallel tests.
        /// </summary>
        readonly GameFixture game;

        public JobTests(GameFixture game)
        {
            this.game = game;
        }

        static T Field<T>(object owner, string name)
        {
            return GameFixture.Field<T>(owner, name);
        }

        /// <summary>
        /// Fails the calling test unless the MediaPlayer is playing, then gives the active song's
        /// name; callers run it inside Do.
        /// </summary>
        static string Song()
        {
            Assert.Equal(MediaState.Playing, MediaPlayer.State);
            return MediaPlayer.Queue.ActiveSong.Name;
        }

        [Fact]
        public void StartShowsTheTitleWithItsTextAndSong()
        {
            // StartScreens was captured in the game's first step, before any test changed the
            // stack, so it holds even when another test ran first.
            Assert.Equal(new[] { "MainMenuScreen" }, game.StartScreens);

            // Replaces whatever an earlier test left on the stack with a new title screen.
            game.ShowTitle();
            game.Do(() =>
            {
                GraphicsDevice device = game.Game.GraphicsDevice;
                Assert.Equal(800, device.PresentationParameters.BackBufferWidth);
                Assert.Equal(600, device.PresentationParameters.BackBufferHeight);
                Assert.Equal("Castle-Awkwarding", Song());

                // The red line "계속하려면 space키를 누르세요." stands on y 500 from x 300: its glyphs
                // cover under a third of that band, where boxes would cover half.
                device.Clear(Color.Black);
                // The manager is disabled and invisible in the fixture, so nothing draws unless a
                // test calls Draw; a default GameTime gives one still frame.
                game.Manager.Draw(new GameTime());
                Color[] pixels = new Color[800 * 600];
                device.GetBackBufferData(pixels);
                int red = 0;
                // The band is x 300 to 519 by y 480 to 504, 5500 pixels; the bound 220 * 25 / 3 is
                // 1833 in integer division, and at least 200 red pixels shows the line was drawn
                // at all.
                for (int y = 480; y < 505; y++)
                    for (int x = 300; x < 520; x++)
                        if (pixels[y * 800 + x].R > 200 && pixels[y * 800 + x].G < 60)
                            red++;
                Assert.InRange(red, 200, 220 * 25 / 3);
            });
        }

        [Fact]
        public void SpaceStartsAGameUnderTheWaveZeroBannerThenThePlayFieldFadesIn()
        {
            game.ShowTitle();
            // The intro's lines show for 2.5 s, though the Space that left the title is held on.
            game.KeyDown(SdlKey.Space);
            // 0.5 s held plus 2 s keeps the intro just short of its 2.5 s, and the 0.1 s step
            // after it passes that mark.
            game.Step(0.5);
            game.KeyUp(SdlKey.Space);
            game.Step(2);
            Assert.Equal(new[] { "longroScreen" }, game.Screens.Select(s => s.GetType().Name));
            game.Step(0.1);
            Assert.Equal(new[] { "GameplayScreen", "WaveScreen" }, game.Screens.Select(s => s.GetType().Name));
            GameScreen play = game.Screen("GameplayScreen");
            GameScreen banner = game.Screen("WaveScreen");
            // The opening banner is wave 0 and carries no hero, unlike the banner after a hero's
            // death.
            Assert.Equal(0L, Field<long>(banner, "wave"));
            Assert.Null(Field<Hero>(banner, "hero"));
            game.Do(() => Assert.Equal("Castle-Spring", Song()));

            // The banner has the focus for 4 s; the play field under it is covered and stands still.
            Hero hero = Field<Hero>(play, "hero");
            float x = hero.Pos.X;
            game.Step(3.9);
            Assert.Contains(banner, game.Screens);
            Assert.Equal(ScreenState.Hidden, play.ScreenState);
            Assert.False(play.IsActive);
            Assert.Equal(x, hero.Pos.X);

            // The banner leaves at once; the play field fades in over 1.5 s, taking the keys.
            game.Step(0.2);
            // 3.9 s plus 0.2 s passes the banner's 4 s, and it is gone with no off transition.
            Assert.DoesNotContain(banner, game.Screens);
            Assert.Equal(ScreenState.TransitionOn, play.ScreenState);
            Assert.True(play.IsActive);
            // TransitionAlpha is 1 minus TransitionPosition; over 1.5 s each 0.05 s frame adds
            // about 0.033, so the few frames since the banner left give an alpha between 0.01 and
            // 0.2.
            Assert.InRange(play.TransitionAlpha, 0.01f, 0.2f);
            game.Step(1.5);
            Assert.Equal(ScreenState.Active, play.ScreenState);
            // Once the field is active the hero walks, toward smaller X.
            Assert.True(hero.Pos.X < x);
        }

        [Fact]
        public void TheLibraryHoldsThreeClassesOfThreeKindsThatGrowDearer()
        {
            game.Do(() =>
            {
                // MonsterFactory's statics are read inside Do so they are touched on the game's
                // thread.
                Assert.Equal(3, MonsterFactory.Library.monsters.Count);
                for (int i = 0; i < 3; i++)
                {
                    Assert.Equal(3, MonsterFactory.Library.monsters[i].fileNames.Count);
                    long price = 0;
                    for (int kind = 0; kind < 3; kind++)
                    {
                        Character monster = MonsterFactory.getMonster(i, kind, Vector2.Zero);
                        Assert.True(monster.Price > price);
                        price = monster.Price;
                    }
                }
                // The first slime must be affordable from the starting gold, which the other tests
                // buy from.
                Assert.True(MonsterFactory.getMonster(0, 0, Vector2.Zero).Price < 50);
            });
        }

        [Fact]
        public void ArrowsChooseTheMonsterClassAndKindWrappingAround()
        {
            GameScreen play = game.NewGame();
            game.Press(SdlKey.Left);
            // Left from class 0 wraps to class 2 of the three, and Up from kind 0 wraps to kind 2;
            // two Downs then go 2 to 0 to 1.
            Assert.Equal(2, Field<int>(play, "selectedMonsterClass"));
            game.Press(SdlKey.Up);
            Assert.Equal(2, Field<int>(play, "selectedMonsterKind"));
            game.Press(SdlKey.Down);
            game.Press(SdlKey.Down);
            Assert.Equal(1, Field<int>(play, "selectedMonsterKind"));
            game.Press(SdlKey.Right);
            Assert.Equal(0, Field<int>(play, "selectedMonsterClass"));
            // Right wraps the class back to 0 and also resets the kind to 0.
            Assert.Equal(0, Field<int>(play, "selectedMonsterKind"));
        }

        [Fact]
        public void SpaceSendsTheChosenMonsterOnlyWhenTheGoldCoversIt()
        {
            GameScreen play = game.NewGame();
            List<Character> enemies = Field<List<Character>>(play, "enemyList");
            game.Press(SdlKey.Space);
            // One slime takes 10 of the starting 50 gold; three of them leave 20 in the next test.
            Assert.Equal(40L, Field<long>(play, "money"));
            Character slime = Assert.Single(enemies);
            // A bought monster appears near x 100 to 110 and walks toward larger X.
            Assert.InRange(slime.Pos.X, 100f, 110f);
            float x = slime.Pos.X;
            game.Step(0.5);
            Assert.True(slime.Pos.X > x);

            // The last kind of the last class costs more than the 40 gold left.
            game.Press(SdlKey.Left);
            game.Press(SdlKey.Up);
            game.Press(SdlKey.Space);
            Assert.Equal(40L, Field<long>(play, "money"));
            Assert.Single(enemies);
        }

        [Fact]
        public void AnUpgradeIsBoughtWithExactlyItsPriceThenCostsFiveTimesMore()
        {
            GameScreen play = game.NewGame();
            UpgradeStatus status = Field<UpgradeStatus>(play, "status");
            for (int i = 0; i < 3; i++)
                game.Press(SdlKey.Space);
            Assert.Equal(20L, Field<long>(play, "money"));

            game.Press(SdlKey.D2);
            // Key 2 selects the upgrade menu, index 1; Down then Space buys atkNuff for exactly
            // the 20 gold left.
            Assert.Equal(1, Field<int>(play, "selectedMenu"));
            game.Press(SdlKey.Down);
            game.Press(SdlKey.Space);
            Assert.Equal(0L, Field<long>(play, "money"));
            Assert.Equal(1L, status.atkNuff);
            // The next level costs 100, five times the 20 just paid.
            Assert.Equal(100L, status.getPrice(1));
            Assert.Equal(0, Field<int>(play, "selectedMenu"));

            // Without the gold, Space buys nothing but still returns to the monster menu; so does 1.
            game.Press(SdlKey.D2);
            game.Press(SdlKey.Space);
            Assert.Equal(1L, status.atkNuff);
            Assert.Equal(0, Field<int>(play, "selectedMenu"));
            game.Press(SdlKey.D2);
            game.Press(SdlKey.D1);
            Assert.Equal(0, Field<int>(play, "selectedMenu"));
        }

        [Fact]
        public void MonsterAndHeroTradeBlowsAndTheDeadMonsterLeaves()
        {
            GameScreen play = game.NewGame();
            List<Character> enemies = Field<List<Character>>(play, "enemyList");
            Hero hero = Field<Hero>(play, "hero");
            game.Press(SdlKey.Space);
            Character slime = enemies[0];

            // Step stops on the first frame the condition holds, so both fighters are checked in
            // mid knockback.
            Assert.True(game.Step(20, () => slime.State == Character.AnimationState.BACKWARD_KNOCKBACK));
            Assert.True(slime.Hitpoint < slime.Maxhitpoint);
            Assert.True(hero.Hitpoint < hero.Maxhitpoint);
            Assert.Equal(Character.AnimationState.FORWARD_KNOCKBACK, hero.State);

            // The dead monster leaves enemyList and the same hero stays, with one point of Exp.
            Assert.True(game.Step(20, () => enemies.Count == 0));
            Assert.Equal(0f, slime.Hitpoint);
            Assert.Same(hero, Field<Hero>(play, "hero"));
            Assert.Equal(1L, hero.Exp);
            float hitpoint = hero.Hitpoint;
            game.Step(1);
            // After the fight the hero's hit points rise again over a second.
            Assert.True(hero.Hitpoint > hitpoint);
        }

        [Fact]
        public void AHerosDeathPaysItsGoldAndBringsAStrongerHero()
        {
            GameScreen play = game.NewGame();
            Hero hero = Field<Hero>(play, "hero");
            // Read before the hero dies; with no monster bought, the gold afterwards is the
            // starting 50 plus this payout.
            long earned = hero.getEarnedMoney(1);

            Assert.True(game.Step(60, () => game.Screen("WaveScreen") != null));
            GameScreen banner = game.Screen("WaveScreen");
            Assert.Equal(1L, Field<long>(banner, "wave"));
            Assert.Same(hero, Field<Hero>(banner, "hero"));
            Assert.Equal(50 + earned, Field<long>(play, "money"));
            Hero next = Field<Hero>(play, "hero");
            Assert.Equal(2, next.Level);
            // The next hero is level 2 and starts in the BACKWARD state.
            Assert.Equal(Character.AnimationState.BACKWARD, next.State);
        }

        [Fact]
        public void AHeroThatBreaksTheCastleEndsTheGameAndSpaceStartsAgain()
        {
            GameScreen play = game.NewGame();
            Castle castle = Field<Castle>(play, "castle");

            // Each wave's hero is a level stronger; the castle keeps its damage until one breaks it.
            Assert.True(game.Step(1500, () => game.Screen("GameOverScreen") != null));
            GameScreen over = game.Screen("GameOverScreen");
            Assert.Equal(0f, castle.Hitpoint);
            // The game-over screen gets the wave one below the play field's counter, and the same
            // hero and playTime.
            Assert.Equal(Field<long>(play, "wave") - 1, Field<long>(over, "wave"));
            Assert.Same(Field<Hero>(play, "hero"), Field<Hero>(over, "hero"));
            Assert.Equal(Field<double>(play, "playTime"), Field<double>(over, "playTime"));
            game.Do(() => Assert.Equal("gameover", Song()));

            // The play field transitions off under it for 0.5 s, then leaves.
            game.Step(0.25);
            Assert.Equal(ScreenState.TransitionOff, play.ScreenState);
            // 0.25 s plus 0.5 s passes the 0.5 s off transition, after which the screen removes
            // itself.
            game.Step(0.5);
            Assert.DoesNotContain(play, game.Screens);

            // Space leaves for the intro, and a second Space skips it.
            game.Press(SdlKey.Space);
            Assert.Equal(new[] { "longroScreen" }, game.Screens.Select(s => s.GetType().Name));
            game.Press(SdlKey.Space);
            GameScreen again = game.Screen("GameplayScreen");
            Assert.NotSame(play, again);
            Assert.Equal(0L, Field<long>(game.Screen("WaveScreen"), "wave"));
            // The new game's castle starts at full 2000 hit points.
            Assert.Equal(2000f, Field<Castle>(again, "castle").Hitpoint);
        }

        [Fact]
        public void CastleDistanceWidensTheMapAndAAndDScrollIt()
        {
            GameScreen play = game.NewGame();
            game.Press(SdlKey.D);
            // Before the castle distance upgrade, D leaves the scroll at 0.
            Assert.Equal(0, Field<int>(play, "scroll"));

            // The first heroes' gold buys the castle distance, the last of the four upgrades.
            Assert.True(game.Step(200, () => Field<long>(play, "money") >= 100));
            // Lets the wave banner that follows a hero's death pass, since the covered play field
            // takes no keys.
            game.Step(6);
            game.Press(SdlKey.D2);
            game.Press(SdlKey.Up);
            game.Press(SdlKey.Space);
            // The upgrade widens the map to 850, 50 pixels past the 800-pixel back buffer.
            Assert.Equal(850, Config.mapWidth);

            game.KeyDown(SdlKey.D);
            game.Step(1);
            game.KeyUp(SdlKey.D);
            // A second of D reaches the -50 limit and stops there.
            Assert.Equal(-50, Field<int>(play, "scroll"));
            game.KeyDown(SdlKey.A);
            game.Step(0.25);
            // A quarter second of A moves only partway back, strictly between -50 and 0.
            Assert.InRange(Field<int>(play, "scroll"), -49, -1);
            game.Step(1);
            game.KeyUp(SdlKey.A);
            Assert.Equal(0, Field<int>(play, "scroll"));
        }
    }
}
