/*
 * Runs one game session: the castle stands at x 0, bought monsters start at x 100 and the hero
 * starts at the right of the map, all on Config.Baseline. HandleInput turns released keys into
 * actions through map and scrolls the view. Update advances the characters, drops dead monsters
 * and calls Character.Battle wherever a monster or the castle overlaps the hero, using the shared
 * UpgradeStatus. A dead hero leads to stageClear, which pays gold, shows WaveScreen and sends a
 * stronger hero; a fallen castle opens GameOverScreen. Draw renders the world shifted by scroll
 * and the Menu entries at fixed places.
 */
#region Using Statements
using System;
using System.Collections.Generic;
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using Microsoft.Xna.Framework.Audio;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework.Input;
using Microsoft.Xna.Framework.Media;
using GE.Objects;
using GE.Font;
#endregion

namespace GE
{
    /// <summary>
    /// This screen implements the actual game logic.
    /// </summary>
    class GameplayScreen : GameScreen
    {
        /// <summary>
        /// stageClear replaces this with a new instance each time the hero dies, so a reference
        /// taken earlier points at the defeated hero.
        /// </summary>
        Hero hero;
        
        ContentManager content;

        /// <summary>
        /// Monsters bought with gold, updated and drawn in insertion order; stageClear empties it.
        /// </summary>
        List<Character> enemyList = new List<Character>();
        Castle castle;



        double playTime = 0;
        /// <summary>
        /// Starts at 1 and is passed to WaveScreen or GameOverScreen before being incremented, so
        /// those screens see the wave just played.
        /// </summary>
        long wave = 1;

        /// <summary>
        /// Shared upgrade levels: Character.Battle receives it in every fight, and the menus read
        /// prices and bonuses from it.
        /// </summary>
        UpgradeStatus status = new UpgradeStatus();

        /// <summary>
        /// Level given to the next hero; stageClear compares it with the level the dying hero
        /// reached.
        /// </summary>
        int heroLevel = 1;
        long money = 50;

        /// <summary>
        /// selectedMonsterClass indexes MonsterFactory.Library.monsters, selectedMonsterKind
        /// indexes that class's fileNames, and selectedUpgrade runs from 0 to 3 over
        /// upgradeMenuList.
        /// </summary>
        int selectedMonsterClass = 0, selectedMonsterKind=0, selectedUpgrade=0;
        int selectedMenu = 0; // 0이면 몬스터, 1이면 업그레이드

        int scroll = 0; // 화면을 오른쪽으로 스크롤

        List<Menu> menuList =  new List<Menu>();
        List<Menu> upgradeMenuList = new List<Menu>();
        
        Song bgm;
        /// <summary>
        /// Keyboard state saved at the end of HandleInput; map compares it with the current state
        /// to find keys that were just released.
        /// </summary>
        KeyboardState prevState;

        // 게임 인스턴스를 생성하면 호출
        public GameplayScreen()
        {
            TransitionOnTime = TimeSpan.FromSeconds(1.5);
            TransitionOffTime = TimeSpan.FromSeconds(0.5);

            // The shortcut numbers drawn beside the two menus match the keys D1 and D2 that
            // HandleInput uses to set selectedMenu.
            menuList.Add(new Menu("몬스터", new Vector2(50, 50), 1, 24, 16));
            menuList.Add(new Menu("업그레이드", new Vector2(400, 50), 2, 24, 16));

            // List order must match the indices used by selectedUpgrade, status.getPrice and
            // status.Upgrade, and changeMenu wraps over exactly four entries.
            upgradeMenuList.Add(new Menu("용사 경험치 10% 증가", new Vector2(450, 100), 1, 16, 12));
            upgradeMenuList.Add(new Menu("몬스터 공격력 1 감소", new Vector2(450, 130), 2, 16, 12));
            upgradeMenuList.Add(new Menu("몬스터 방어력 1 감소", new Vector2(450, 160), 3, 16, 12));
            upgradeMenuList.Add(new Menu("마왕성 거리 50 증가", new Vector2(450, 190), 4, 16, 12));
            // Runs here, before LoadContent reads Config.mapWidth and Config.Baseline.
            Config.Initialize();
        }

        /// <summary>
        /// Load graphics content for the game.
        /// </summary>
        /// 
        /// 게임에 필수적으로 필요한 데이터 불러오기
        public override void LoadContent()
        {
            // The manager is created only once, so a repeated LoadContent reuses it.
            if (content == null)
                content = new ContentManager(ScreenManager.Game.Services, "Content");

            // The first hero starts 100 units left of the map's right edge in state BACKWARD,
            // while monsters spawn at x 100 in state FORWARD.
            hero = new Hero(content.Load<CharacterData>("Hero/Hero_weak"), new Vector2(Config.mapWidth - 100, Config.Baseline));
            hero.State = Character.AnimationState.BACKWARD;


            castle = new Castle("마왕성", "뭔가 강해 보인다", new Vector2(0, Config.Baseline)); //마왕성

            bgm = content.Load<Song>("BGM/Castle-Spring");
            MediaPlayer.Play(bgm);
            MediaPlayer.IsRepeating = true;

            // Resets the game clock after loading, so the load time is not counted as elapsed time
            // on the next update.
            ScreenManager.Game.ResetElapsedTime();
        }


        /// <summary>
        /// Unload graphics content used by the game.
        /// </summary>
        public override void UnloadContent()
        {
            content.Unload();
        }

        /// <summary>
        /// Updates the state of the game. This method checks the GameScreen.IsActive
        /// property, so the game will stop updating when the pause menu is active,
        /// or if you tab away to a different application.
        /// </summary>
        /// 
        /// 게임 상태 업데이트
        public override void Update(GameTime gameTime, bool otherScreenHasFocus,
                                                       bool coveredByOtherScreen)
        {
            // Called first so the transition state and IsActive are current before the checks
            // below.
            base.Update(gameTime, otherScreenHasFocus, coveredByOtherScreen);

            // The castle updates even while another screen covers this one; everything below waits
            // for IsActive.
            castle.Update(gameTime);

            if (IsActive) //각 클래스 내의 함수들을 부름
            {
                playTime += gameTime.ElapsedGameTime.TotalSeconds;

                hero.Update(gameTime);

                for (int i = 0; i < enemyList.Count; i++)
                {
                    Character enemy = enemyList[i];

                    // An enemy is removed only once its hitpoints are zero and its knockback has ended
                    // in FORWARD, so a dying monster stays in the list until that animation finishes.
                    if (enemy.Hitpoint == 0 && enemy.State == Character.AnimationState.FORWARD)
                    {
                        enemyList.Remove(enemy);
                        // Stepping back one index keeps the element that slid into the removed
                        // slot from being skipped.
                        i--;
                    }
                    else
                    {
                        enemy.Update(gameTime);
                    }
                }

                for (int i = 0; i < enemyList.Count; i++)
                {
                    Character enemy = enemyList[i];
                    // A fight starts once the enemy's x is within its text width of the hero's x.
                    // For example, a hero at 700 and a width of 60 fight any enemy past 640.
                    if (enemy.Pos.X > hero.Pos.X - enemy.TextWidth)
                    {
                        Character.Battle(enemy, hero, status);

                        if (hero.Hitpoint <= 0)
                        {
                            // stageClear replaces the hero and empties enemyList, so the loop must
                            // stop here.
                            stageClear();
                            break;
                        }
                    }
                }

                // The castle at x 0 fights the hero under the same overlap rule as the monsters.
                if (castle.Pos.X > hero.Pos.X - castle.TextWidth)
                {
                    Character.Battle(castle, hero, status);

                    if (castle.Hitpoint <= 0)
                    {
                        ExitScreen();
                        MediaPlayer.Stop();
                        // Losing the castle ends the session. The summary gets the current wave,
                        // this hero and the total play time.
                        ScreenManager.AddScreen(new GameOverScreen(wave++, hero, playTime), PlayerIndex.One);
                    }
                    else if (hero.Hitpoint <= 0)
                    {
                        stageClear();
                    }
                }
            }

        }

        /// <summary>
        /// 용사를 물리치고 다음 웨이브로 넘어간다.
        /// </summary>
        private void stageClear()
        {
            // The reward is computed from the defeated hero and the current wave before either is
            // replaced.
            long earnedMoney = hero.getEarnedMoney(wave);
            money += earnedMoney;

            ScreenManager.AddScreen(new WaveScreen(wave++, hero), PlayerIndex.One);

            // Integer division adds one level per wave plus one more for every four levels the
            // hero gained over its start. A hero that started at 3 and died at 11 gives diff 8, so
            // the next level is 6; a diff of 3 or less adds only 1.
            int diff = hero.Level - heroLevel;
            heroLevel += 1 + diff / 4;  //보상용 함수 수식 강화.
            // Unlike in LoadContent, the new hero starts at the map's right edge itself.
            hero = new Hero(content.Load<CharacterData>("Hero/Hero_weak"),
                new Vector2(Config.mapWidth, Config.Baseline));
            hero.setLevel(heroLevel);
            hero.State = Character.AnimationState.BACKWARD;

            enemyList.Clear();
        }

        /// <summary>
        /// 선택된 몬스터를 생성합니다. 돈이 충분하지 않으면 생성이 되지 않습니다.
        /// </summary>
        private void generateMonster(int id)
        {
            // The monster is built before the price check because the price is read from the
            // instance. If gold is short, it is simply dropped.
            Character newEnemy = MonsterFactory.getMonster(selectedMonsterClass, selectedMonsterKind, new Vector2(100, Config.Baseline));
            
            newEnemy.State = Character.AnimationState.FORWARD;

            if (money >= newEnemy.Price)
            {
                money -= newEnemy.Price;

                enemyList.Add(newEnemy);
            }
        }
        private void upgrade(int id)
        {
            // Gold must cover the price. Either way the selection returns to the monster menu.
            if (money >= status.getPrice(selectedUpgrade))
            {
                money -= status.getPrice(selectedUpgrade);
                status.Upgrade(selectedUpgrade);
            }

            selectedMenu = 0;
        }

        private void changeMenu(int id)
        {
            // Read before the switch, so it counts the kinds of the class that was selected when
            // the key was released. Cases 0 and 1 change the class and reset the kind to 0 instead
            // of using this count.
            int monsterKindNumber = MonsterFactory.Library.monsters[selectedMonsterClass].fileNames.Count;

            switch (id)
            {
                // 메뉴 위치가 들어온다.
                case 0:
                    // Adding count minus 1 instead of subtracting 1 keeps the operand
                    // non-negative, since C# % keeps the sign of the dividend. With 3 classes,
                    // class 0 goes to (0+3-1)%3 = 2.
                    selectedMonsterClass = (selectedMonsterClass + MonsterFactory.Library.monsters.Count - 1) % MonsterFactory.Library.monsters.Count; // 왼쪽
                    selectedMonsterKind = 0; // 몬스터가 바뀌었으니까 선택했던 종류도 리셋!
                    break;
                case 1:
                    selectedMonsterClass = (selectedMonsterClass + 1) % MonsterFactory.Library.monsters.Count; // 오른쪽
                    selectedMonsterKind = 0;
                    break;
                case 2:
                    // Up and down act on whichever list selectedMenu points to, while left and
                    // right always change the monster class.
                    if (selectedMenu == 0)
                    {
                        selectedMonsterKind = (selectedMonsterKind + monsterKindNumber - 1) % monsterKindNumber; // 위쪽
                    }
                    else
                    {
                        // Four is the size of upgradeMenuList, so index 0 wraps to 3.
                        selectedUpgrade = (selectedUpgrade + 4 - 1) % 4; // 위쪽
                    }
                    break;
                case 3:
                    if (selectedMenu == 0)
                    {
                        selectedMonsterKind = (selectedMonsterKind + 1) % monsterKindNumber; // 아래쪽
                    }
                    else
                    {
                        selectedUpgrade = (selectedUpgrade + 1) % 4; // 아래쪽
                    }
                    
                    break;
            }
        }

        /// <summary>
        /// Signature shared by generateMonster, upgrade and changeMenu, so map can bind any of them
        /// to a key.
        /// </summary>
        private delegate void action(int id);

        /// <summary>
        /// Calls act once when the key goes from down in prevState to up now, so a held key fires
        /// nothing until it is released. This depends on prevState being refreshed at the end of
        /// every HandleInput.
        /// </summary>
        private void map(Keys key, action act, int id)
        {
            if (prevState.IsKeyDown(key))
            {
                if (Keyboard.GetState().IsKeyUp(key))
                {
                    //handle shortcut keys
                    act(id);
                }
            }
        }

        /// <summary>
        /// 플레이어 입력을 핸들링합니다.
        /// </summary>
        public override void HandleInput(InputState input)
        {
            if (input == null)
                throw new ArgumentNullException("input");
            
            // Look up inputs for the active player profile.
            int playerIndex = (int)ControllingPlayer.Value;
            KeyboardState keyboardState = input.CurrentKeyboardStates[playerIndex];
            GamePadState gamePadState = input.CurrentGamePadStates[playerIndex];
            
            // Space buys the selected monster in menu 0 and the selected upgrade in menu 1.
            if (selectedMenu == 0)
            {
                //스페이스
                map(Keys.Space, generateMonster, 0);
            }
            else
            {
                map(Keys.Space, upgrade, 0);
            }

            map(Keys.Left, changeMenu, 0);
            map(Keys.Right, changeMenu, 1);
            map(Keys.Up, changeMenu, 2);
            map(Keys.Down, changeMenu, 3);

            // 스크롤 (a / d)
            if (Keyboard.GetState().IsKeyDown(Keys.A))
            {
                // Scrolling reacts to held keys, not releases: it moves 3 units each frame while A
                // or D stays down, and A wins if both are held.
                scroll += 3;
            }
            else if (Keyboard.GetState().IsKeyDown(Keys.D))
            {
                scroll -= 3;
            }
            // 숫자 1, 2
            if (Keyboard.GetState().IsKeyDown(Keys.D1))
            {
                // Set after the map calls, so a menu switch affects Space and the arrows only from
                // the next frame.
                selectedMenu = 0;
            }
            else if(Keyboard.GetState().IsKeyDown(Keys.D2))
            {
                selectedMenu = 1;
            }

            // Clamps scroll to the range from screenWidth minus mapWidth up to 0. With a screen
            // 800 wide and a map 1200 wide, scroll stays between -400 and 0, and 0 shows the left
            // edge where the castle stands.
            if (scroll > 0)
            {
                scroll = 0;
            }
            else if(scroll < Config.screenWidth - Config.mapWidth)
            {
                scroll = Config.screenWidth - Config.mapWidth;
            }

            // Saved last so that map sees this frame's keys as the previous state on the next
            // call.
            prevState = Keyboard.GetState();
        }

        private void drawUpgradeMenu(SpriteBatch spriteBatch)
        {
            for (int i = 0; i < upgradeMenuList.Count; i++)
            {
                Menu menu = upgradeMenuList[i];

                // An upgrade is highlighted only while the upgrade menu is selected.
                menu.active(selectedMenu == 1 && selectedUpgrade == i);
                menu.Draw(spriteBatch, "(" + status.getPrice(i) + "골드 필요}");
            }
        }

        private void drawMonsterMenu(SpriteBatch spriteBatch)
        { // Draw Monster Menu
            Color inActiveColor = Color.White;
            Color activeColor = Color.Blue;
            // Both colours turn grey when the upgrade menu is selected, so the whole monster panel
            // dims.
            if (selectedMenu != 0)
            {
                inActiveColor = new Color(70, 70, 70);
                activeColor = new Color(70, 70, 70);
            }
            
            //몬스터 이름 그리기
            FreetypeFont.DrawString(spriteBatch, MonsterFactory.Library.monsters[selectedMonsterClass].name, new Vector2(100, 150), 14, inActiveColor); 
            
            int monsterNumber = MonsterFactory.Library.monsters[selectedMonsterClass].fileNames.Count;

            // Kinds are listed from y 100 in steps of 12. The selected one is drawn again 2 units
            // up and to the left, in the brighter colour, over its grey copy.
            long pos = 100;
            for (int i = 0; i < monsterNumber; i++)
            {
                // A temporary monster is built for each kind on every frame, only to read its
                // Comment.
                string comment = MonsterFactory.getMonster(selectedMonsterClass, i, new Vector2(100, Config.Baseline)).Comment;
                FreetypeFont.DrawString(spriteBatch, comment, new Vector2(100, pos), 8, new Color(70, 70, 70));
                if (i == selectedMonsterKind)
                {
                    FreetypeFont.DrawString(spriteBatch, comment, new Vector2(98, pos - 2), 8, inActiveColor);
                }

                pos += 12;
            }

            // Stats come from a fresh instance of the selected kind. The bracketed values show the
            // effects from status next to the base numbers.
            Character character = MonsterFactory.getMonster(selectedMonsterClass, selectedMonsterKind, new Vector2(100, Config.Baseline));
            //몬스터 정보 그리기
            FreetypeFont.DrawString(spriteBatch, "체력: " + String.Format("{0:N0}", character.Maxhitpoint), new Vector2(200, 100), 10, inActiveColor);
            FreetypeFont.DrawString(spriteBatch, "공격력: " + character.getAtk() + "(-" + status.atkNuff + ")", new Vector2(200, 115), 10, inActiveColor);
            FreetypeFont.DrawString(spriteBatch, "방어력: " + character.getDef() + "(-" + status.defNuff + ")", new Vector2(200, 130), 10, inActiveColor);
            FreetypeFont.DrawString(spriteBatch, "속도: " + character.Speed, new Vector2(200, 145), 10, inActiveColor);
            FreetypeFont.DrawString(spriteBatch, "경험치: " + character.Exp + "(+" + status.heroExpAdded * character.Exp + ")", new Vector2(200, 160), 10, activeColor);
            FreetypeFont.DrawString(spriteBatch, "가격: " + String.Format("{0:N0}", character.Price), new Vector2(200, 175), 10, activeColor);
            
            FreetypeFont.DrawString(spriteBatch, "소지금: " + String.Format("{0:N0}", money) + "골드", new Vector2(10, 200), 12, Color.White);
            // Uses the same call and wave as stageClear, so it shows the reward for killing the
            // current hero now.
            FreetypeFont.DrawString(spriteBatch, "지금 용사를 죽이시면 " + String.Format("{0:N0}", hero.getEarnedMoney(wave)) + "골드를 받으실 수 있습니다.", new Vector2(10, 220), 12, Color.CornflowerBlue);

            // Each scroll hint appears only while the view can still move that way within the
            // clamp in HandleInput.
            if (scroll < 0) FreetypeFont.DrawString(spriteBatch, "<- A키로 스크롤하세요.", new Vector2(5, 370), 12, Color.CadetBlue);
            if (scroll > Config.screenWidth - Config.mapWidth )FreetypeFont.DrawString(spriteBatch, "D키로 스크롤하세요. ->", new Vector2(640, 370), 12, Color.CadetBlue);
        }

        /// <summary>
        /// Draws the gameplay screen.
        /// </summary>
        public override void Draw(GameTime gameTime)
        {
            ScreenManager.GraphicsDevice.Clear(ClearOptions.Target,
                                               Color.Black, 0, 0);

            // Our player and enemy are both actually just text strings.
            SpriteBatch spriteBatch = ScreenManager.SpriteBatch;
            spriteBatch.Begin(SpriteSortMode.Deferred, BlendState.NonPremultiplied);

            // Hero, castle, monsters and the baseline text are shifted by scroll, while the menus
            // and the timer stay at fixed screen positions.
            hero.Draw(spriteBatch, new Vector2(scroll, 0));
            castle.Draw(spriteBatch, new Vector2(scroll, 0));

            foreach (Character enemy in enemyList)
            {
                enemy.Draw(spriteBatch, new Vector2(scroll, 0));
            }

            string test = "4폰트짜리 베이스 라인입니다. " +
                "뭔가 길게 써야 화면 한쪽 끝에서 다른 쪽 끝까지" +
                "길이 이어질 것 같은데 보통 이런 종류의 글은 " +
                "길게 쓰기가 까다롭다고 알고 있는데 생각보다 " +
                "잘 나오는 것 같기도 하고 이런 부분에서 제가 " +
                "좀 단련된 게 아닌가 싶기도 하고 4포인트짜리 " +
                "폰트로 800필셀을 채우려면 대략 200자만 있으면 될 것 같기도 하고 " +
                "다시 생각해보면 폰트에 따라 길이가 달라질 것 같은데 " +
                "이건 어떻게 처리해야 할 지도 잘 모르겠고 실제로 맑은고딕에서 산돌고딕으로 " +
                "폰트를 바꾸었을 때 결과가 그렇게 좋지도 않았고 그냥 그렇습니다.";
            FreetypeFont.DrawString(spriteBatch, test, new Vector2(scroll, Config.Baseline), 4, Color.White);

            FreetypeFont.DrawString(spriteBatch, (long)playTime + "초 경과", new Vector2(700, 20), 12, Color.CornflowerBlue);
           
            // 메뉴 그리기.
            for (int i = 0; i < menuList.Count; i++)
            {
                Menu menu = menuList[i];

                menu.active(i == selectedMenu);
                menu.Draw(spriteBatch);
            }

            drawMonsterMenu(spriteBatch);
            drawUpgradeMenu(spriteBatch);
            spriteBatch.End();

            // If the game is transitioning on or off, fade it out to black.
            if (TransitionPosition > 0)
                ScreenManager.FadeBackBufferToBlack(1f - TransitionAlpha);
        }
    }

    /// <summary>
    /// A numbered menu label; active decides whether a highlighted copy is drawn over it.
    /// </summary>
    public class Menu
    {
        bool isActive;

        int shortcut;

        int bigSize;
        int smallSize;
        string text;
        Vector2 pos;

        readonly Color inactiveColor = new Color(70, 70, 70);
        readonly Color activeColor = Color.White;

        public Menu(string text, Vector2 pos, int shortcut, int bigSize, int smallSize)
        {
            this.text = text;
            this.pos = pos;
            this.shortcut = shortcut;
            this.bigSize = bigSize;
            this.smallSize = smallSize;
        }

        public void active(bool isActive)
        {
            this.isActive = isActive;
        }

        public void Draw(SpriteBatch spriteBatch)
        {
            Draw(spriteBatch, "");
        }

        public void Draw(SpriteBatch spriteBatch, string comment)
        {
            // The shortcut number is drawn 20 units to the left of the label.
            FreetypeFont.DrawString(spriteBatch, shortcut + ".", pos - new Vector2(20, 0), 16, Color.CadetBlue);
            FreetypeFont.DrawString(spriteBatch, text, pos, bigSize, inactiveColor);
            if (isActive)
            {
                // The active copy is drawn 2 units up and to the left over the grey label, at
                // smallSize, with the comment added after a space.
                FreetypeFont.DrawString(spriteBatch, text+" "+comment, pos - Vector2.One * 2, smallSize, activeColor);
            }
        }
    }
}
