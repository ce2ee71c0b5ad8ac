// Stands in for the enumerations of Managed DirectX's Direct3D (namespace
// Microsoft.DirectX.Direct3D). Only the values the sources use, plus the few the stand-in needs
// itself (a declaration's end marker, the default cull mode).
using System;

namespace Microsoft.DirectX.Direct3D
{
    /// <summary>
    /// None is 0 here, so an unset Cull reads None; in Direct3D None is 1 and 0 names no member.
    /// </summary>
    public enum DeviceType { Hardware, Reference }

    [Flags]
    public enum CreateFlags { HardwareVertexProcessing = 1, AdapterGroupDevice = 2 }

    public enum Format { A8R8G8B8, D32, D24S8, R32F, G32R32F }

    public enum DepthFormat { D16 }

    public enum PresentInterval { One, Immediate }

    public enum SwapEffect { Discard }

    public enum Compare { LessEqual }

    [Flags]
    public enum ClearFlags { Target = 1, ZBuffer = 2 }

    public enum Blend { One, SourceAlpha, InvSourceAlpha }

    public enum Cull { None, Clockwise, CounterClockwise }

    [Flags]
    public enum ColorWriteEnable { Red = 1, RedGreenBlueAlpha = 15 }

    public enum PrimitiveType { PointList, LineList, LineStrip, TriangleList, TriangleStrip }

    public enum Pool { Default, Managed, SystemMemory }

    [Flags]
    public enum Usage { RenderTarget = 1, DepthStencil = 2, WriteOnly = 4, Dynamic = 8 }

    [Flags]
    public enum LockFlags { None = 0, Discard = 1 }

    public enum VertexFormats { None }

    public enum CubeMapFace { PositiveX, NegativeX, PositiveY, NegativeY, PositiveZ, NegativeZ }

    public enum DeclarationType { Float1, Float2, Float3, Float4, Color, Short2, Short4, Unused }

    public enum DeclarationUsage { Position, BlendWeight, BlendIndices, Normal, TextureCoordinate, Tangent, Color }

    public enum DeclarationMethod { Default }

    public enum ImageFileFormat { Jpg }

    public enum ShaderFlags { None }

    public enum FontWeight { Bold }

    public enum CharacterSet { Default }

    public enum Precision { Default, Character }

    public enum FontQuality { Default, AntiAliased }

    [Flags]
    public enum PitchAndFamily { DefaultPitch = 1, FamilyDoNotCare = 2 }

    public enum DrawTextFormat { Center, NoClip }
}
