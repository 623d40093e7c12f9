// Stand-in for UnityEngine.Texture, Texture2D, TextureFormat and TextureWrapMode (Unity 4): sizes read from the PNG/JPEG header; the pixels are not decoded.
using System;

namespace UnityEngine
{
    public enum TextureFormat
    {
        Alpha8 = 1,
        ARGB4444 = 2,
        RGB24 = 3,
        RGBA32 = 4,
        ARGB32 = 5,
        RGB565 = 7,
        DXT1 = 10,
        DXT5 = 12,
        BGRA32 = 14,
        PVRTC_RGB2 = 30,
        PVRTC_RGB4 = 32,
        PVRTC_RGBA4 = 33,
        ETC_RGB4 = 34,
        ATC_RGB4 = 35,
        ATC_RGBA8 = 36
    }

    public enum TextureWrapMode
    {
        Repeat = 0,
        Clamp = 1
    }

    public class Texture : Object
    {
        public int width { get; protected set; }
        public int height { get; protected set; }
        public TextureWrapMode wrapMode { get; set; }
    }

    public class Texture2D : Texture
    {
        public TextureFormat format { get; private set; }
        public int mipmapCount { get; private set; }

        public Texture2D(int width, int height)
        {
            Resize(width, height, TextureFormat.ARGB32);
        }

        void Resize(int width, int height, TextureFormat format)
        {
            this.width = width;
            this.height = height;
            this.format = format;
            mipmapCount = 1 + (int)Math.Floor(Math.Log(Math.Max(1, Math.Max(width, height)), 2));
        }

        internal bool LoadImage(byte[] data)
        {
            if (data.Length >= 24 && data[0] == 0x89 && data[1] == 'P' && data[2] == 'N' && data[3] == 'G')
            {
                Resize(BigEndian(data, 16, 4), BigEndian(data, 20, 4), TextureFormat.ARGB32);
                return true;
            }
            if (data.Length >= 4 && data[0] == 0xFF && data[1] == 0xD8)
            {
                int i = 2;
                while (i + 3 < data.Length && data[i] == 0xFF)
                {
                    byte marker = data[i + 1];
                    if (marker == 0xFF)
                    {
                        i++;
                        continue;
                    }
                    if (marker >= 0xC0 && marker <= 0xCF && marker != 0xC4 && marker != 0xC8 && marker != 0xCC && i + 8 < data.Length)
                    {
                        Resize(BigEndian(data, i + 7, 2), BigEndian(data, i + 5, 2), TextureFormat.RGB24);
                        return true;
                    }
                    i += (marker == 0x01 || (marker >= 0xD0 && marker <= 0xD9)) ? 2 : 2 + BigEndian(data, i + 2, 2);
                }
            }
            Resize(8, 8, TextureFormat.ARGB32);
            return false;
        }

        static int BigEndian(byte[] data, int offset, int count)
        {
            int value = 0;
            for (int i = 0; i < count; i++)
            {
                value = (value << 8) | data[offset + i];
            }
            return value;
        }
    }
}
