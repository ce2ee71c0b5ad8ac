// Draws a node quad: the diffuse map tinted with the node's colour.

texture DiffuseMap : DiffuseMap;
float4 Color : Color;
float4x4 WorldViewProjection : WorldViewProjection;

sampler DiffuseSampler = sampler_state
{
    Texture = <DiffuseMap>;
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VS_OUTPUT
{
    float4 Position : POSITION;
    float2 TexCoord : TEXCOORD0;
};

VS_OUTPUT VS(float3 Position : POSITION, float2 TexCoord : TEXCOORD0)
{
    VS_OUTPUT Out;
    Out.Position = mul(float4(Position, 1), WorldViewProjection);
    Out.TexCoord = TexCoord;
    return Out;
}

float4 PS(float2 TexCoord : TEXCOORD0) : COLOR
{
    return tex2D(DiffuseSampler, TexCoord) * Color;
}

technique Textured
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
