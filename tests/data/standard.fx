// Mesh shader for the tests: the parameters RXGeometry.Render hands to a mesh's effect. The
// stand-in effect reads only the declarations and counts the passes.
struct Light
{
    float4 Pos;
    float4 DiffCol;
    float Diffuse;
    float Ambient;
    float Radius;
};

float4x4 World : World;
float4x4 WorldViewProjection : WorldViewProjection;
float4x4 ViewProjection : ViewProjection;
texture DiffuseMap : DiffuseMap;
texture Shadowmap0 : Shadowmap0;
Light LightArray[4] : LightArray;
int NumLights : NumLights;
Light ShadowMapLightArray[2] : ShadowMapLightArray;
int NumShadowmap : NumShadowmap;

technique Standard
{
    pass P0
    {
    }
}
