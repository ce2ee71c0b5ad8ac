// Depth shader for the tests, as RXShadowmapLight.RenderShadowmap uses it.
float4x4 WorldViewProjection : WorldViewProjection;
float4 LightPos : LightPos;

technique Depth
{
    pass P0
    {
    }
}
