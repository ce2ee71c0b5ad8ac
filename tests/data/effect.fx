// Effect for the RXEffect tests: camera, world and object semantics, one parameter without a
// semantic, and two techniques: Main with two passes, then Simple.
float4x4 View : View;
float4 ViewPos : ViewPos;
float4 RenderTargetDimensions : RenderTargetDimensions;
float4x4 World : World;
float4x4 WorldIT : WorldInverseTranspose;
float4x4 WorldViewProjection : WorldViewProjection;
texture DiffuseMap : DiffuseMap;
float4 Color : Color;
float4 Direction : Direction;
float4x4 Bone : Bone;
bool Glow : Glow;
float Size : Size;
int Count : Count;
float Unused;

technique Main
{
    pass P0
    {
    }
    pass P1
    {
    }
}

technique Simple
{
    pass P0
    {
    }
}
