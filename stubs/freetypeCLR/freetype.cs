// Stands in for freetypeCLR, the outside wrapper of FreeType that the game was built against and
// that is not here. It has only the members that GE.Font.FreetypeFont calls, and hands them on to
// FreeType itself (Debian's libfreetype6) through DllImport.
using System;
using System.Runtime.InteropServices;

namespace freetypeCLR
{
    /// <summary>
    /// The glyph rendered last: its coverage bytes packed row after row, its offsets from the pen
    /// position, and its advance in 26.6 fixed point.
    /// </summary>
    public class BitMap
    {
        public byte[] bitmap;
        public int width;
        public int height;
        public int bitmap_left;
        public int bitmap_top;
        public int advance_x;
        public int advance_y;
    }

    /// <summary>
    /// One FreeType library with one face loaded from memory.
    /// </summary>
    public class freetype
    {
        const string lib = "libfreetype.so.6";

        // Offsets of FT_FaceRec, FT_GlyphSlotRec and FT_Bitmap in FreeType's headers on 64-bit
        // Linux, where FT_Long and FT_Pos are 64 bits wide.
        const int faceGlyph = 152;
        const int slotAdvanceX = 128;
        const int slotAdvanceY = 136;
        const int slotBitmapRows = 152;
        const int slotBitmapWidth = 156;
        const int slotBitmapPitch = 160;
        const int slotBitmapBuffer = 168;
        const int slotBitmapLeft = 192;
        const int slotBitmapTop = 196;

        [DllImport(lib)]
        static extern int FT_Init_FreeType(out IntPtr library);
        [DllImport(lib)]
        static extern int FT_New_Memory_Face(IntPtr library, IntPtr fileBase, nint fileSize, nint faceIndex, out IntPtr face);
        [DllImport(lib)]
        static extern int FT_Set_Char_Size(IntPtr face, nint charWidth, nint charHeight, uint horzResolution, uint vertResolution);
        [DllImport(lib)]
        static extern uint FT_Get_Char_Index(IntPtr face, nuint charCode);
        [DllImport(lib)]
        static extern int FT_Load_Glyph(IntPtr face, uint glyphIndex, int loadFlags);
        [DllImport(lib)]
        static extern int FT_Render_Glyph(IntPtr slot, int renderMode);

        IntPtr library;
        IntPtr face;
        // FreeType reads the font file from this memory for as long as the face lives.
        GCHandle file;

        public int Init_FreeType()
        {
            return FT_Init_FreeType(out library);
        }

        public int New_Memory_Face(byte[] file, int faceIndex)
        {
            this.file = GCHandle.Alloc(file, GCHandleType.Pinned);
            return FT_New_Memory_Face(library, this.file.AddrOfPinnedObject(), file.Length, faceIndex, out face);
        }

        /// <summary>
        /// Sizes in 26.6 fixed point, resolutions in dots per inch; a height of 0 means the width.
        /// </summary>
        public int Set_Char_Size(long charWidth, long charHeight, int horzResolution, int vertResolution)
        {
            return FT_Set_Char_Size(face, (nint)charWidth, (nint)charHeight, (uint)horzResolution, (uint)vertResolution);
        }

        public int Get_Char_Index(char charCode)
        {
            return (int)FT_Get_Char_Index(face, charCode);
        }

        public int Load_Glyph(int glyphIndex, int loadFlags)
        {
            return FT_Load_Glyph(face, (uint)glyphIndex, loadFlags);
        }

        public BitMap Render_Glyph(int renderMode)
        {
            IntPtr slot = Marshal.ReadIntPtr(face, faceGlyph);
            FT_Render_Glyph(slot, renderMode);

            BitMap bmp = new BitMap();
            bmp.width = Marshal.ReadInt32(slot, slotBitmapWidth);
            bmp.height = Marshal.ReadInt32(slot, slotBitmapRows);
            bmp.bitmap_left = Marshal.ReadInt32(slot, slotBitmapLeft);
            bmp.bitmap_top = Marshal.ReadInt32(slot, slotBitmapTop);
            bmp.advance_x = (int)Marshal.ReadInt64(slot, slotAdvanceX);
            bmp.advance_y = (int)Marshal.ReadInt64(slot, slotAdvanceY);

            // FreeType's rows are pitch bytes apart; they are packed here into width bytes each.
            int pitch = Marshal.ReadInt32(slot, slotBitmapPitch);
            IntPtr buffer = Marshal.ReadIntPtr(slot, slotBitmapBuffer);
            bmp.bitmap = new byte[bmp.width * bmp.height];
            for (int row = 0; row < bmp.height; row++)
            {
                Marshal.Copy(buffer + row * pitch, bmp.bitmap, row * bmp.width, bmp.width);
            }
            return bmp;
        }
    }
}
