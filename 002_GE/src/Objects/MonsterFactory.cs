/*
 * Loads the monster library once through the content pipeline, then builds monsters: getMonster
 * picks a class by index and its data asset by kind, and wraps the loaded CharacterData in a new
 * Character at pos. Initialize must run first.
 */
using Microsoft.Xna.Framework;
using Microsoft.Xna.Framework.Content;
using GE;

namespace GE.Objects
{
    public static class MonsterFactory
    {
        static ContentManager content;
        static MonsterLibrary library;

        [ContentSerializerIgnore]
        public static MonsterLibrary Library { get { return library; } }
        public static void Initialize(ContentManager content)
        {
            MonsterFactory.content = content;
            library = content.Load<MonsterLibrary>("MonsterLibrary");
        }

        public static Character getMonster(int index, int kind, Vector2 pos)
        {
            return new Character(content.Load<CharacterData>(library.monsters[index].fileNames[kind]), pos);
        }
    }
}
