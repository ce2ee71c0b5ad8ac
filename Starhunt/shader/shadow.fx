// Writes each surface's distance from the shadow-casting light into the face of its cube map
// being drawn (RXShadowmapLight.RenderShadowmap draws one face at a time). RXEffect sets World
// and WorldViewProjection; LightPos is the light's position.

float4x4 World : World;
float4x4 WorldViewProjection : WorldViewProjection;
float4 LightPos : LightPos;

struct VSOutput
{
    float4 Pos : POSITION0;
    float3 WorldPos : TEXCOORD0;
};

VSOutput VS(float3 pos : POSITION0)
{
    VSOutput output;
    output.Pos = mul(float4(pos, 1), WorldViewProjection);
    output.WorldPos = mul(float4(pos, 1), World).xyz;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    return length(input.WorldPos - LightPos.xyz);
}

technique Shadow
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
