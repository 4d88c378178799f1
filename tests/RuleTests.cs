/*
 * Unit tests that drive Character.Battle, Hero levels and rewards, and UpgradeStatus prices, then
 * check the hitpoints, experience, animation states, positions and map width that result. The
 * upgrade test changes the static Config map width and resets it at its end.
 */
using GE.Objects;
using Microsoft.Xna.Framework;
using Xunit;

namespace GE.Tests
{
    /// <summary>
    /// The rules that the jobs rest on: battle, levels, rewards and upgrades.
    /// </summary>
    public class RuleTests
    {
        /// <summary>
        /// Builds level-1 stats from the four given values; speed, size and the name stay the same
        /// for every test.
        /// </summary>
        static CharacterData Data(long atk, long def, long hitpoint, long exp)
        {
            CharacterData data = new CharacterData();
            data.name = "몬스터";
            data.comment = "";
            data.level = 1;
            data.atk = atk;
            data.def = def;
            data.speed = 10;
            data.hitpoint = hitpoint;
            data.exp = exp;
            data.size = 12;
            return data;
        }

        [Fact]
        public void BattleAppliesTheDefenceUpgradeOnlyWhileItComputesTheDamage()
        {
            // A level-1 hero attacks with 1: against defence 1 that is nothing, against 0 it is 10.
            Hero hero = new Hero(Data(0, 0, 100, 0), new Vector2(300, 500));
            Character monster = new Character(Data(0, 1, 100, 0), new Vector2(200, 500));
            UpgradeStatus status = new UpgradeStatus();
            status.Upgrade(2);

            // The monster is passed first and the hero second.
            Character.Battle(monster, hero, status);
            // 90 means the full 10 landed, which is the damage that the note above gives for
            // defence 0.
            Assert.Equal(90f, monster.Hitpoint);
            // Defence reads 1 again after the battle.
            Assert.Equal(1L, monster.getDef());
            Assert.Equal(100f, hero.Hitpoint);
            Assert.Equal(Character.AnimationState.BACKWARD_KNOCKBACK, monster.State);
            Assert.Equal(Character.AnimationState.FORWARD_KNOCKBACK, hero.State);
            // The forward knockback moves the hero from 300 to 305.
            Assert.Equal(305f, hero.Pos.X);
        }

        [Fact]
        public void DamageHasAFloorAndHitpointsStopAtZero()
        {
            Hero hero = new Hero(Data(0, 0, 100, 0), new Vector2(300, 500));
            hero.setLevel(10);
            Character wall = new Character(Data(30, 100, 10000, 0), new Vector2(200, 500));

            Character.Battle(wall, hero, new UpgradeStatus());
            // Against defence 100 the damage is 0.04 × attack × 10, cut to a whole number.
            Assert.Equal(10000f - (long)(0.04 * hero.getAtk() * 10), wall.Hitpoint);
            // The wall's attack of 30 takes the hero below zero, so 0 shows the clamp.
            Assert.Equal(0f, hero.Hitpoint);
        }

        [Fact]
        public void AKillGivesExperienceWithTheUpgradeBonusAndLevelsTheHero()
        {
            Hero hero = new Hero(Data(0, 0, 100, 0), new Vector2(300, 500));
            UpgradeStatus status = new UpgradeStatus();
            status.Upgrade(0);

            // After Upgrade(0), killing a monster worth 10 experience gives 10 plus the 0.1 bonus,
            // which comes to the 11 counted below.
            Character.Battle(new Character(Data(0, 0, 10, 10), new Vector2(200, 500)), hero, status);
            Assert.Equal(Character.AnimationState.BACKWARD, hero.State);
            // 11 experience: levels 2, 3 and 4 cost 2, 3 and 5 (2 * 1.4^level); 1 is left.
            Assert.Equal(4, hero.Level);
            Assert.Equal(1L, hero.Exp);
            // 172 is the maximum hitpoints at level 4.
            Assert.Equal(172L, hero.Maxhitpoint);

            // A hero knocked forward by another monster keeps that animation.
            hero.State = Character.AnimationState.FORWARD_KNOCKBACK;
            // This monster is worth 0 experience.
            Character.Battle(new Character(Data(0, 0, 10, 0), new Vector2(200, 500)), hero, status);
            Assert.Equal(Character.AnimationState.FORWARD_KNOCKBACK, hero.State);
        }

        [Fact]
        public void AHerosLevelSetsItsHitpointsTitleAndReward()
        {
            Hero hero = new Hero(Data(0, 0, 100, 0), new Vector2(300, 500));
            Assert.Equal(18L, hero.getEarnedMoney(1));

            hero.Hitpoint = 50;
            hero.setLevel(10);
            Assert.Equal(10, hero.Level);
            Assert.Equal(480L, hero.Maxhitpoint);
            // The share of hitpoints stays the same: 50 of 100 becomes 240 of 480.
            Assert.Equal(240f, hero.Hitpoint);
            Assert.Equal(253L, hero.getEarnedMoney(1));

            // The title is read only after Update has run.
            hero.Update(new GameTime());
            Assert.Equal("몬스터를 만나본", hero.Comment);
        }

        [Fact]
        public void UpgradesCostFiveTimesMoreAndCastleDistanceWidensTheMapUntilReset()
        {
            UpgradeStatus status = new UpgradeStatus();
            status.Upgrade(0);
            Assert.Equal(0.1f, status.heroExpAdded);
            Assert.Equal(100L, status.getPrice(2));
            // Upgrading index 0 leaves the prices of the other indexes at 100.
            Assert.Equal(100L, status.getPrice(3));

            status.Upgrade(3);
            Assert.Equal(500L, status.getPrice(3));
            // One castle-distance upgrade adds 50 to the map width.
            Assert.Equal(850, Config.mapWidth);
            // Config is static and shared, so this resets it for the tests that run after this
            // one.
            Config.Initialize();
            Assert.Equal(800, Config.mapWidth);
        }
    }
}
