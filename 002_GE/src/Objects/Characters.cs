/*
 * Models the units of the side-scrolling battle: plain monsters, a castle and the hero, together
 * with the data records loaded to build them and the shop upgrades the player buys. Each frame,
 * Update moves a character according to its AnimationState, and a knockback state traces a short
 * hop before it flips direction. Battle computes damage both ways and applies it, then sets the
 * knockback states and gives the hero experience for a kill. Draw renders each name with the
 * hit-point fraction shown as colour, above it the comment and level, and the damage taken while
 * knocked back. UpgradeStatus both lowers monster stats in Battle and can widen Config.mapWidth.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Graphics;
using GE;

namespace GE.Objects
{
    public class MonsterClass
    {
        public string name;
        /// <summary>
        /// Indexed by kind in MonsterFactory.getMonster, so each entry names one data asset for
        /// this monster class.
        /// </summary>
        public List<string> fileNames;
    }

    public class MonsterLibrary
    {
        public List<MonsterClass> monsters;
    }

    public class UpgradeStatus
    {
        /// <summary>
        /// One price is shared by upgrades 0 to 2, so buying any of them raises the cost of all
        /// three.
        /// </summary>
        long price = 20;
        long priceCastle = 100;
        public long atkNuff;
        public long defNuff;
        public float heroExpAdded;
        public long addedCastleDistance;

        /// <summary>
        /// Upgrade 3, the castle, has its own price; every other value returns the shared price.
        /// </summary>
        public long getPrice(long selectedUpgrade)
        {
            switch (selectedUpgrade)
            {
                case 3:
                    return priceCastle;
            }
            return price;
        }

        /// <summary>
        /// Each purchase multiplies its price by 5, for example 20, then 100, then 500. Upgrade 3
        /// also widens the map by 50, from 800 to 850. Values outside 0 to 3 change nothing.
        /// </summary>
        public void Upgrade(long selectedUpgrade)
        {
            switch (selectedUpgrade)
            {
                case 0:
                {
                    price *= 5;
                    heroExpAdded += 0.1f;
                }break;
                case 1:
                {
                    price *= 5;
                    atkNuff ++;
                }break;
                case 2:
                {
                    price *= 5;
                    defNuff ++;
                }break;
                case 3:
                {
                    priceCastle *= 5;
                    Config.mapWidth += 50;
                }break;
            }
        }
    }

    public class CharacterData
    {
        public string name;
        public string comment;
        public int level;
        public long atk;
        public long def;
        public long speed;
        public long hitpoint;
        public long exp;
        public int size;
        public long price;

        /// <summary>
        /// Copies each field one by one; all of them are value types or strings.
        /// </summary>
        public CharacterData clone()
        {
            CharacterData charclone = new CharacterData();
            charclone.name = name;
            charclone.comment = comment;
            charclone.level = level;
            charclone.atk = atk;
            charclone.def = def;
            charclone.speed = speed;
            charclone.hitpoint = hitpoint;
            charclone.exp = exp;
            charclone.size = size;
            charclone.price = price;
            return charclone;
        }
    }

    public class Character
    {
        public enum AnimationState
        {
            FORWARD,
            BACKWARD,
            FORWARD_KNOCKBACK,
            BACKWARD_KNOCKBACK,
            STOP
        };

        protected string name;
        protected string comment;
        protected int level;
        protected Vector2 pos;

        protected long atk;
        protected long def;
        protected float speed;

        protected float hitpoint;
        protected long maxhitpoint;

        protected long exp;

        protected int size;
        protected long price;

        private AnimationState state = AnimationState.STOP;
        private float damage;


        private readonly long knockbackTime = 500;
        /// <summary>
        /// Counts down milliseconds during a knockback and is reset to knockbackTime when the
        /// knockback ends.
        /// </summary>
        private long knockbackCount = 500;

        public string Name { get { return name; } }
        public string Comment { get { return comment; } }

        public int Level { get { return level; } set { level = value; } }
        public Vector2 Pos { get { return pos; } }
        public AnimationState State { get { return state; } set { state = value; } }

        public virtual long getAtk()
        {
            return atk;
        }

        public virtual long getDef()
        {
            return def;
        }
        
        public float Speed { get { return speed; } }

        public float Hitpoint { get { return hitpoint; } set { hitpoint = value; } }
        public long Maxhitpoint { get { return maxhitpoint; } }

        public long Exp { get { return exp; } }
        public long Price { get { return price; } }

        /// <summary>
        /// Lets subclasses such as Castle set their fields directly without a CharacterData.
        /// </summary>
        protected Character()
        {
        }

        /// <summary>
        /// Maximum hit points are taken from the data's starting hit points.
        /// </summary>
        public Character(CharacterData data, Vector2 pos)
        {
            this.name = data.name;
            this.comment = data.comment;
            this.level = data.level;
            this.pos = pos;
            this.hitpoint = data.hitpoint;
            this.maxhitpoint = data.hitpoint;
            this.atk = data.atk;
            this.def = data.def;
            this.speed = data.speed;
            this.exp = data.exp;
            this.size = data.size;
            this.price = data.price;
        }

        protected virtual void LevelUp()
        {
            level ++;
        }

        /// <summary>
        /// This is a parabola over the knockback time. knockbackTime/2 is integer division, giving
        /// 250. At count 500, x is 250 and the height is 500+25-25, the baseline. At count 250, x
        /// is 0 and the height is 475, the top of the hop, 25 pixels up.
        /// </summary>
        private float getHeight()
        {
            float x = Math.Abs(knockbackCount - knockbackTime / 2);
            return Config.Baseline + x * x / 2500 - 25;
        }

        public virtual void Update(GameTime gameTime)
        {
            // Horizontal step for this frame: speed in pixels per second times the elapsed
            // seconds.
            float dt = speed * (float)gameTime.ElapsedGameTime.TotalSeconds;
            switch (state)
            {
                case AnimationState.FORWARD:
                {
                    pos += new Vector2(dt,0);
                }
                break;
                case AnimationState.BACKWARD:
                {
                    pos += new Vector2(-dt,0);
                }
                break;
                case AnimationState.FORWARD_KNOCKBACK:
                {
                    pos = new Vector2(pos.X + dt, getHeight());
                    knockbackCount -= gameTime.ElapsedGameTime.Milliseconds;
                    if (knockbackCount < 0)
                    {
                        knockbackCount = knockbackTime;
                        // A forward knockback ends by walking backward, and a backward knockback
                        // ends by walking forward.
                        state = AnimationState.BACKWARD;
                    }
                }
                break;
                case AnimationState.BACKWARD_KNOCKBACK:
                {
                    pos = new Vector2(pos.X - dt, getHeight());
                    knockbackCount -= gameTime.ElapsedGameTime.Milliseconds;
                    if (knockbackCount < 0)
                    {
                        knockbackCount = knockbackTime;
                        state = AnimationState.FORWARD;
                    }
                }
                break;
                default: break;
            }
        }

        /// <summary>
        /// Written by Draw and read by Hero.Update to keep the whole name inside the map, so it
        /// holds last frame's width.
        /// </summary>
        private long textWidth = 0;
        public long TextWidth { get { return textWidth; } }

        public virtual void Draw(SpriteBatch spriteBatch, Vector2 scroll)
        {
            Vector2 textpos = pos - new Vector2(0,10);
            foreach(char c in name)
            {
                // The hit-point fraction sets the colour split. At 75% health the top quarter of
                // each glyph is grey and the rest red.
                Font.FreetypeChar ch = Font.FreetypeFont.getFont(size).getTexture(c, hitpoint / maxhitpoint, new Color(70,70,70),Color.Red);
                spriteBatch.Draw(ch.tex, textpos + new Vector2(ch.bitmap.bitmap_left,-ch.bitmap.bitmap_top) + scroll, Color.White);
                textpos.X += ch.bitmap.advance_x >> 6;
                textpos.Y += ch.bitmap.advance_y >> 6;
            }
            // The drawn width of the name, minus 10.
            textWidth = (long)(textpos.X - pos.X) - 10;
            // Multiplying by 96/72 turns point sizes into pixels at 96 dpi, so the comment sits
            // above the name and the level above the comment.
            Font.FreetypeFont.DrawString(spriteBatch, comment, pos - new Vector2(0, (size + 8) * 96f/72f) + scroll, 8, Color.White);
            Font.FreetypeFont.DrawString(spriteBatch, "lv. " + level, pos - new Vector2(0,(size+16) * 96f/72f) + scroll,8, Color.White);

            switch (state)
            {
                case AnimationState.FORWARD_KNOCKBACK:
                {
                    Font.FreetypeFont.DrawString(spriteBatch, "-" + damage, pos + new Vector2(30,-40) + scroll, 8, Color.White);
                        }break;
                case AnimationState.BACKWARD_KNOCKBACK:
                {
                    Font.FreetypeFont.DrawString(spriteBatch, "-" + damage, pos + new Vector2(30, -40) + scroll, 8, Color.White);
                }break;
                default:break;
            }
        }
        
        /// <summary>
        /// Computes max((A*1.05^A - D)/1.05^D, 0.04*A)*10, truncated, where A is the attacker's
        /// attack and D the defender's defence. For A=10 and D=5: 10*1.629=16.29, minus 5 is 11.29,
        /// divided by 1.276 is 8.85, which becomes 88. The 0.04*A floor keeps the result at 0.4*A
        /// or more while A is positive.
        /// </summary>
        private static float calculateDamage(Character catk, Character cdef)
        {
            return (long)(Math.Max((catk.getAtk() * Math.Pow(Constants.attackPerLevel, catk.getAtk()) - cdef.getDef()) / Math.Pow(Constants.attackPerLevel, cdef.getDef()), Constants.minDamagePerLevel * catk.getAtk()) * 10);
        }

        public static void Battle(Character monster, Hero hero, UpgradeStatus status)
        {
            // The upgrade reductions apply only while damage is computed and are added back
            // straight after, so the monster's stored stats do not change.
            monster.atk -= status.atkNuff;
            monster.def -= status.defNuff;
            float monsterDamage = calculateDamage(hero, monster);
            float heroDamage = calculateDamage(monster, hero);
            monster.atk += status.atkNuff;
            monster.def += status.defNuff;

            // Damage is clamped at zero, and hit points drop by at most what remains, so they do
            // not go below zero.
            monster.damage = Math.Max(0,monsterDamage);
            hero.damage = Math.Max(0, heroDamage);

            monster.hitpoint -= Math.Min(monster.hitpoint, monster.damage);
            hero.hitpoint -= Math.Min(hero.hitpoint, hero.damage);

            hero.pos += new Vector2(5, 0);
            monster.state = AnimationState.BACKWARD_KNOCKBACK;
            if (monster.hitpoint <= 0)
            {
                if(hero.state != AnimationState.FORWARD_KNOCKBACK)
                    hero.state = AnimationState.BACKWARD;
                // Bonus experience scales the reward. A monster worth 10 with heroExpAdded 0.2
                // gives 12.
                hero.exp += (long)(monster.exp * (1f+status.heroExpAdded));
                hero.checkLevelUp();
            }
            else
            {
                // A surviving monster pushes the hero back with a forward knockback, while the
                // monster itself is always knocked back.
                hero.state = AnimationState.FORWARD_KNOCKBACK;
            }
        }
    }

    public class Castle : Character
    {
        /// <summary>
        /// Fixed stats. Price and experience keep their default of zero.
        /// </summary>
        public Castle(string name, string comment, Vector2 pos)
        {
            this.name = name;
            this.comment = comment;
            this.pos = pos;
            this.hitpoint = 2000;
            this.maxhitpoint = 2000;
            this.atk = 30;
            this.def = 10;
            this.speed = 0;
            this.level = 40;
            this.size = 64;
        }
    }

    public class Hero : Character
    {
        float atknum = 0;
        float defnum = 0;
        /// <summary>
        /// atknum is (65+r)/50 with r from 0 to 15, so 1.30 to 1.60, and defnum is the rest of 2.5.
        /// Every hero trades attack against defence with the same total.
        /// </summary>
        public Hero(CharacterData data, Vector2 pos) : base(data, pos)
        {
            Random rand = new Random();
            int randint = rand.Next(16);
            atknum = (65 + randint)/50.0f;
            defnum = 2.5f - atknum;
        }
        public override long getAtk()
        {
            // Attack and defence scale with level. With atknum 1.5 at level 10, attack is 15 and
            // defence is 10.
            return (long)(atknum * level);
        }

        public override long getDef()
        {
            return (long)(defnum * level);
        }

        /// <summary>
        /// Needs floor(2*1.4^level) experience per level, so at level 5 it needs 10. The loop
        /// allows several level-ups from one gain, and leftover experience carries over.
        /// </summary>
        public void checkLevelUp()
        {
            long needexp = (long)(2 * Math.Pow(1.4f, level));

            while (exp >= needexp)
            {
                exp -= needexp;
                LevelUp();
                needexp = (long)(2 * Math.Pow(1.4f, level));
            }
        }

        public long getEarnedMoney(long wave)
        {
            // Gives 8*1.36^level + 8*level, truncated. Level 5 gives 37.2+40, which is 77.
            return (long)((8 * Math.Pow(1.36, level)) + 8 * level);
        }

        /// <summary>
        /// Sets one level below the target and calls LevelUp, so maximum hit points are
        /// recalculated for the new level.
        /// </summary>
        public void setLevel(int level)
        {
            this.level = level - 1;
            LevelUp();
        }

        public override void Update(GameTime gameTime)
        {
            base.Update(gameTime);
            // Clamps the hero so that the right end of the name stays within the map width.
            if (pos.X > Config.mapWidth - TextWidth)
                pos.X = Config.mapWidth - TextWidth;
            // Regenerates 1% of maximum hit points per second, up to the maximum.
            hitpoint = (float)Math.Min(hitpoint + gameTime.ElapsedGameTime.TotalSeconds * maxhitpoint / 100, maxhitpoint);
            // The name font grows with level, and the comment is picked by level band: every 5
            // levels below 60, every 10 above that, and a last band from 90 up.
            size = level + 15;
            if(level < 5)
                comment = "아무것도 모르는";
            else if(level < 10)
                comment = "갓 세상에 나온";
            else if(level < 15)
                comment = "몬스터를 만나본";
            else if (level < 20)
                comment = "싸움을 해 본";
            else if (level < 25)
                comment = "칼좀 휘둘러 본";
            else if (level < 30)
                comment = "몬스터 좀 잡아 본";
            else if (level < 35)
                comment = "덩치만 큰";
            else if (level < 40)
                comment = "싹수가 보이는";
            else if (level < 45)
                comment = "슬슬 위협적인";
            else if (level < 50)
                comment = "몬스터들이 무서워하는";
            else if (level < 55)
                comment = "산더미만한";
            else if (level < 60)
                comment = "추앙 받는";
            else if (level < 70)
                comment = "경이로운";
            else if (level < 80)
                comment = "영웅적인";
            else if (level < 90)
                comment = "신에 가까워 진";
            else
                comment = "불멸의";
        }

        protected override void LevelUp()
        {
            level++;
            // Keeps the same fraction of health across the new maximum. Level 10 gives 80+200+200,
            // which is 480.
            float per = hitpoint/maxhitpoint;
            maxhitpoint = (long)(80 + 20 * level + 0.2 * Math.Pow(level, 3));
            hitpoint = maxhitpoint*per;
        }
    }
}
