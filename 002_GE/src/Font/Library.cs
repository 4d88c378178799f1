/*
 * Draws text by rendering each glyph through the FreeType wrapper into its own texture and caching
 * it. Initialize must store the graphics device and font path first, because getFont lazily builds
 * and keeps one FreetypeFont per size from those static values. DrawString and Character.Draw look
 * up a glyph through getTexture, draw its texture at the bearing offset, then move the pen by the
 * glyph's advance. Plain white glyphs and two-colour glyphs live in separate caches. Each cache is
 * emptied whole once it passes 1000 entries.
 */
using System;
using System.Collections.Generic;
using System.IO;
using Microsoft.Xna.Framework.Graphics;
using Microsoft.Xna.Framework;


namespace GE.Font
{
    public class FreetypeFont
    {
        freetypeCLR.freetype ft;
        Dictionary<char, FreetypeChar> fontCache;
        Dictionary<ColoredChar, FreetypeChar> coloredFontCache;
        List<FreetypeChar> clearedChars = new List<FreetypeChar>();
        long font_size;
        static Dictionary<long, FreetypeFont> fontMap = new Dictionary<long, FreetypeFont>();
        static GraphicsDevice gd;
        static string font_path;
        /// <summary>
        /// Reads the font file, copying it in 32 KB chunks.
        /// </summary>
        byte[] getByte(string path)
        {
            byte[] mem = new byte[32768];
            using(FileStream fs = File.OpenRead(path))
            {
                using (MemoryStream ms = new MemoryStream())
                {
                    int n;
                    while (true)
                    {
                        // Read returns 0 at end of file, which ends the loop; each pass copies
                        // only the n bytes actually read.
                        n = fs.Read(mem, 0, mem.Length);
                        if (n <= 0)
                            break;
                        ms.Write(mem, 0, n);
                    }
                    return ms.ToArray();
                }
            }
        }
        public static void Initialize(GraphicsDevice gd, string font_path)
        {
            FreetypeFont.gd = gd;
            FreetypeFont.font_path = font_path;
        }
        /// <summary>
        /// The first call for a size loads the font file and builds the face; later calls for that
        /// size reuse it.
        /// </summary>
        public static FreetypeFont getFont(int size)
        {
            if (!fontMap.ContainsKey(size))
                fontMap[size] = new FreetypeFont(gd, font_path, size);
            return fontMap[size];

        }
        public static void DrawString(SpriteBatch spriteBatch, string str, Vector2 pos, int size, Color color)
        {
            foreach (char ch in str)
            {
                FreetypeChar ftc = getFont(size).getTexture(ch);

                // The bitmap top is measured upward from the pen, so it is negated for screen
                // coordinates, where y grows downward.
                spriteBatch.Draw(ftc.tex, pos + new Vector2(ftc.bitmap.bitmap_left, -ftc.bitmap.bitmap_top), color);
                // Advances are in FreeType's 26.6 fixed point, so shifting right by 6 gives whole
                // pixels, for example 640 becomes 10.
                pos.X += ftc.bitmap.advance_x >> 6;
                pos.Y += ftc.bitmap.advance_y >> 6;
            }
        }

        public static void DrawString(SpriteBatch spriteBatch, string str, Vector2 pos, float theta, int size, Color color)
        {
            foreach (char ch in str)
            {
                FreetypeChar ftc = getFont(size).getTexture(ch);

                spriteBatch.Draw(ftc.tex, pos + new Vector2(ftc.bitmap.bitmap_left, -ftc.bitmap.bitmap_top), null, color, theta, new Vector2(0, 0), 1, SpriteEffects.None, 0);
                float dtx = ftc.bitmap.advance_x >> 6;
                float dty = ftc.bitmap.advance_y >> 6;
                // The advance is rotated by theta before it is added to the pen, so the glyphs
                // follow the rotated baseline.
                pos.X += (float)(Math.Cos(theta) * dtx + Math.Sin(theta) * dty);
                pos.Y += (float)(Math.Cos(theta) * dty + Math.Sin(theta) * dtx);
            }
        }

        /// <summary>
        /// Cache key for a tinted glyph. The split fraction is stored as an integer in thousandths,
        /// so fractions within the same thousandth share one texture.
        /// </summary>
        struct ColoredChar
        {
            public char c;
            public Color c1;
            public Color c2;
            public int percentTimesThousand;
            public ColoredChar(char c, int percentTimes, Color c1, Color c2)
            {
                this.c = c;
                this.c1 = c1;
                this.c2 = c2;
                this.percentTimesThousand = percentTimes;
            }
        }
        public FreetypeFont(GraphicsDevice gd, string font_path, int font_size)
        {
            this.font_size = font_size;
            fontCache = new Dictionary<char, FreetypeChar>();
            coloredFontCache = new Dictionary<ColoredChar, FreetypeChar>();

            ft = new freetypeCLR.freetype();
            ft.Init_FreeType();

            byte[] bytes = getByte(font_path);
            ft.New_Memory_Face(bytes, 0);
            // Asks for a character size of font_size points at 96 dpi. The size is passed in 26.6
            // fixed point, hence the factor 64.
            ft.Set_Char_Size(font_size * 64, 0, 96, 96);
        }

        public FreetypeChar getTexture(char ch, float percent, Color top, Color bottom)
        {
            // For example, percent 0.7505 becomes 750, the same key as 0.750.
            var key = new ColoredChar(ch, (int)(percent * 1000),top,bottom);
            if (coloredFontCache.ContainsKey(key))
                return coloredFontCache[key];

            int index = ft.Get_Char_Index(ch);

            ft.Load_Glyph(index, 8);
            freetypeCLR.BitMap bmp = ft.Render_Glyph(0); // 0 == FT_RENDER_MODE_NORMAL
            Texture2D tex;
            // A glyph with no pixels, such as a space, still gets a 1x1 transparent texture, so
            // callers can always draw it and still move the pen by its advance.
            if (bmp.bitmap.Length != 0)
            {
                // The loop assumes the rendered bitmap holds one alpha byte per pixel, width times
                // height in all, matching the size of this array.
                Color[] colors = new Color[bmp.width * bmp.height];
                for (long i = 0; i < bmp.bitmap.Length; i++)
                {
                    // Rows above height*(1-percent) take the top colour and the rest take the
                    // bottom colour. With height 20 and percent 0.75, rows 0 to 4 are top and rows
                    // 5 to 19 are bottom.
                    if(i/bmp.width < bmp.height * (1-percent))
                        colors[i] = new Color(top.R, top.G, top.B, bmp.bitmap[i]);
                    else
                        colors[i] = new Color(bottom.R, bottom.G, bottom.B, bmp.bitmap[i]);
                }
                tex = new Texture2D(gd, bmp.width, bmp.height);
                tex.SetData(colors);
            }
            else
            {

                Color[] blank = { Color.Transparent };
                tex = new Texture2D(gd, 1, 1);
                tex.SetData(blank);
            }

            FreetypeChar fchar = new FreetypeChar(bmp, tex);
            coloredFontCache.Add(key, fchar);

            // The whole cache is cleared once it passes 1000 entries instead of evicting single
            // entries. Its textures are disposed at the next clear, as the sprite batch being
            // drawn may still hold some of them.
            if (coloredFontCache.Count > 1000)
            {
                foreach (FreetypeChar cleared in clearedChars)
                    cleared.tex.Dispose();
                clearedChars = new List<FreetypeChar>(coloredFontCache.Values);
                coloredFontCache.Clear();
            }

            return fchar;

        }

        /// <summary>
        /// Same rendering as the coloured overload, but every pixel is white with the glyph's
        /// coverage as alpha, so the colour passed to SpriteBatch.Draw tints it.
        /// </summary>
        public FreetypeChar getTexture(char ch)
        {
            if (fontCache.ContainsKey(ch))
                return fontCache[ch];

            int index = ft.Get_Char_Index(ch);

            ft.Load_Glyph(index, 8);
            freetypeCLR.BitMap bmp = ft.Render_Glyph(0); // 0 == FT_RENDER_MODE_NORMAL
            Texture2D tex;
            if (bmp.bitmap.Length != 0)
            {
                Color[] colors = new Color[bmp.width * bmp.height];
                for (long i = 0; i < bmp.bitmap.Length; i++)
                {
                    colors[i] = new Color((byte)255, (byte)255, (byte)255, bmp.bitmap[i]);
                }
                tex = new Texture2D(gd, bmp.width, bmp.height);
                tex.SetData(colors);
            }
            else
            {
                Color[] blank = { Color.Transparent };
                tex = new Texture2D(gd, 1, 1);
                tex.SetData(blank);
            }

            FreetypeChar fchar = new FreetypeChar(bmp, tex);
            fontCache.Add(ch, fchar);

            // This cache is also emptied whole once it passes 1000 entries. The glyph just built
            // is still returned to the caller.
            if (fontCache.Count > 1000)
                fontCache.Clear();

            return fchar;
        }
    }

    /// <summary>
    /// Pairs a rendered glyph's metrics with its texture. Draw code reads bitmap_left, bitmap_top
    /// and the advances from bitmap.
    /// </summary>
    public class FreetypeChar
    {
        public freetypeCLR.BitMap bitmap;
        public Texture2D tex;

        public FreetypeChar(freetypeCLR.BitMap bitmap, Texture2D tex)
        {
            this.bitmap = bitmap;
            this.tex = tex;
        }
        
    }
}
