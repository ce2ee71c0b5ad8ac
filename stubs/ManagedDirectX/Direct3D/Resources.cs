// Stands in for Managed DirectX's Direct3D resources (namespace Microsoft.DirectX.Direct3D):
// textures, surfaces, vertex and index buffers, vertex declarations, their loaders, and the
// sprite and font of the text output. Nothing is drawn or uploaded; textures and surfaces keep
// their size, buffers the data put in them.
using System;
using System.Collections.Generic;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;

namespace Microsoft.DirectX.Direct3D
{
    public struct SurfaceDescription
    {
        public int Width;
        public int Height;
    }

    public class Surface
    {
        private SurfaceDescription mDescription;

        public Surface(int width, int height)
        {
            mDescription.Width = width;
            mDescription.Height = height;
        }

        public SurfaceDescription Description
        {
            get { return mDescription; }
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// What Texture and CubeTexture share: an edge size and the surfaces of their levels, each
    /// made once so that the same level always gives the same Surface.
    /// </summary>
    public class BaseTexture
    {
        private int mWidth;
        private int mHeight;
        private Dictionary<int, Surface> mSurfaces = new Dictionary<int, Surface>();

        protected BaseTexture(int width, int height)
        {
            mWidth = width;
            mHeight = height;
        }

        protected Surface GetSurface(int key, int level)
        {
            Surface surface;
            if (!mSurfaces.TryGetValue(key, out surface))
            {
                surface = new Surface(Math.Max(1, mWidth >> level), Math.Max(1, mHeight >> level));
                mSurfaces.Add(key, surface);
            }
            return surface;
        }

        public void Dispose()
        {
        }
    }

    public class Texture : BaseTexture
    {
        public Texture(Device device, int width, int height, int numLevels, Usage usage, Format format, Pool pool)
            : base(width, height)
        {
        }

        public Surface GetSurfaceLevel(int level)
        {
            return GetSurface(level, level);
        }
    }

    public class CubeTexture : BaseTexture
    {
        public CubeTexture(Device device, int edgeLength, int levels, Usage usage, Format format, Pool pool)
            : base(edgeLength, edgeLength)
        {
        }

        public Surface GetCubeMapSurface(CubeMapFace faceType, int level)
        {
            return GetSurface((int)faceType * 32 + level, level);
        }
    }

    public static class TextureLoader
    {
        /// <summary>
        /// Gives a texture of the image's size. System.Drawing reads the size where it can; for a
        /// .tga, which it cannot read, the size comes from the 18-byte TGA header.
        /// </summary>
        public static Texture FromFile(Device device, string srcFile)
        {
            if (!File.Exists(srcFile))
            {
                throw new FileNotFoundException("Texture file not found: " + srcFile, srcFile);
            }
            int width = 1;
            int height = 1;
            try
            {
                using (Image image = Image.FromFile(srcFile))
                {
                    width = image.Width;
                    height = image.Height;
                }
            }
            catch (Exception)
            {
                byte[] header = File.ReadAllBytes(srcFile);
                if (srcFile.EndsWith(".tga", StringComparison.OrdinalIgnoreCase) && header.Length >= 18)
                {
                    width = Math.Max(1, header[12] | header[13] << 8);
                    height = Math.Max(1, header[14] | header[15] << 8);
                }
            }
            return new Texture(device, width, height, 1, 0, Format.A8R8G8B8, Pool.Managed);
        }
    }

    public static class SurfaceLoader
    {
        /// <summary>
        /// Nothing was drawn, so this writes a blank image of the surface's size (Jpg is the only
        /// format the sources ask for).
        /// </summary>
        public static void Save(string destFile, ImageFileFormat destFormat, Surface srcSurface)
        {
            using (Bitmap bitmap = new Bitmap(srcSurface.Description.Width, srcSurface.Description.Height))
            {
                bitmap.Save(destFile, ImageFormat.Jpeg);
            }
        }
    }

    /// <summary>
    /// What VertexBuffer and IndexBuffer share: the element type and count, and the data last put
    /// in. Lock hands the data out as an array of the element type; Unlock keeps what was written
    /// to that array.
    /// </summary>
    public class BufferResource
    {
        private Type mType;
        private int mCount;
        private object mData;
        private Array mLocked;

        protected BufferResource(Type typeVertexType, int numVerts)
        {
            mType = typeVertexType;
            mCount = numVerts;
        }

        public void SetData(object data, int lockAtOffset, LockFlags flags)
        {
            mData = data;
        }

        public Array Lock(int offsetToLock, LockFlags flags)
        {
            mLocked = Array.CreateInstance(mType, mCount);
            Array data = mData as Array;
            if (data != null && data.GetType().GetElementType() == mType)
            {
                Array.Copy(data, mLocked, Math.Min(data.Length, mCount));
            }
            return mLocked;
        }

        public void Unlock()
        {
            if (mLocked != null)
            {
                mData = mLocked;
                mLocked = null;
            }
        }

        public void Dispose()
        {
        }
    }

    public class VertexBuffer : BufferResource
    {
        public VertexBuffer(Type typeVertexType, int numVerts, Device device, Usage usage, VertexFormats vertexFormat, Pool pool)
            : base(typeVertexType, numVerts)
        {
        }
    }

    public class IndexBuffer : BufferResource
    {
        public IndexBuffer(Type typeIndexType, int numberIndices, Device device, Usage usage, Pool pool)
            : base(typeIndexType, numberIndices)
        {
        }
    }

    public struct VertexElement
    {
        public static readonly VertexElement VertexDeclarationEnd = MakeEnd();

        public short Stream;
        public short Offset;
        public DeclarationType DeclarationType;
        public DeclarationMethod DeclarationMethod;
        public DeclarationUsage DeclarationUsage;
        public byte UsageIndex;

        private static VertexElement MakeEnd()
        {
            VertexElement end = new VertexElement();
            end.Stream = 255;
            end.DeclarationType = DeclarationType.Unused;
            return end;
        }
    }

    public class VertexDeclaration
    {
        private VertexElement[] mElements;

        public VertexDeclaration(Device device, VertexElement[] elements)
        {
            mElements = elements;
        }

        /// <summary>
        /// The elements the declaration was made from, end marker included.
        /// </summary>
        public VertexElement[] Elements
        {
            get { return mElements; }
        }

        public void Dispose()
        {
        }
    }

    public class Sprite
    {
        public Sprite(Device device)
        {
        }

        public void Dispose()
        {
        }
    }

    /// <summary>
    /// Draws no text; measures it with System.Drawing in the font's face at its pixel height.
    /// </summary>
    public class Font
    {
        private int mHeight;
        private System.Drawing.Font mDrawingFont;

        public Font(Device device, int height, int width, FontWeight weight, int miplevels, bool italic, CharacterSet charset, Precision outputPrecision, FontQuality quality, PitchAndFamily pitchFamily, string faceName)
        {
            mHeight = height;
            FontStyle style = weight == FontWeight.Bold ? FontStyle.Bold : FontStyle.Regular;
            if (italic)
            {
                style |= FontStyle.Italic;
            }
            mDrawingFont = new System.Drawing.Font(faceName, height, style, GraphicsUnit.Pixel);
        }

        public Rectangle MeasureString(Sprite sprite, string text, DrawTextFormat format, Color color)
        {
            using (Bitmap bitmap = new Bitmap(1, 1))
            using (Graphics graphics = Graphics.FromImage(bitmap))
            {
                SizeF size = graphics.MeasureString(text, mDrawingFont);
                return new Rectangle(0, 0, (int)Math.Ceiling(size.Width), (int)Math.Ceiling(size.Height));
            }
        }

        public int DrawText(Sprite sprite, string text, Rectangle rect, DrawTextFormat format, Color color)
        {
            return mHeight;
        }

        public void Dispose()
        {
            mDrawingFont.Dispose();
        }
    }
}
