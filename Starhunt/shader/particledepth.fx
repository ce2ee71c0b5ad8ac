// Depth of the particles for the depth of field (Fire.RenderDepth, which writes the red channel
// only): the particle quads of particle.fx, writing their view depth where the texture covers
// them. It is given WorldViewProjection, World, DOFParams, ParticleSize and DiffuseMap.

float4x4 WorldViewProjection : WorldViewProjection;
float4x4 World : World;
float4 DOFParams : DOFParams;
float ParticleSize : ParticleSize;
texture DiffuseTexture : DiffuseMap;

sampler DiffuseSampler = sampler_state
{
    Texture = <DiffuseTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
};

struct VSInput
{
    float3 Corner : POSITION0;
    float2 Tex : TEXCOORD0;
    float3 Center : TEXCOORD1;
    float4 Color : TEXCOORD2;
    float Size : TEXCOORD3;
};

struct VSOutput
{
    float4 Pos : POSITION0;
    float2 Tex : TEXCOORD0;
    float Depth : TEXCOORD1;
};

VSOutput VS(VSInput input)
{
    VSOutput output;
    float4 pos = mul(mul(float4(input.Center, 1), World), WorldViewProjection);
    pos.xy += input.Corner.xy * ParticleSize * input.Size;
    output.Pos = pos;
    output.Tex = input.Tex;
    output.Depth = pos.w;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    clip(tex2D(DiffuseSampler, input.Tex).a - 0.5);
    float blur = saturate(abs(input.Depth - DOFParams.x) / DOFParams.y);
    return float4(input.Depth, blur, 0, 1);
}

technique ParticleDepth
{
    pass P0
    {
        VertexShader = compile vs_3_0 VS();
        PixelShader = compile ps_3_0 PS();
    }
}
