// Particles as quads facing the camera (RXParticleSystem: six vertices per particle over five
// streams: corner, texture coordinate, particle position, colour in 0..255, size). Fire.Render
// and Starfield.Render give WorldViewProjection (the camera's view-projection), World (where the
// emitter stands), ParticleSize and DiffuseMap; Fire also gives DepthMap (view depth in red,
// 0 where the scene is empty), so its particles fade out where they sink into the scene.

float4x4 WorldViewProjection : WorldViewProjection;
float4x4 World : World;
float ParticleSize : ParticleSize;
texture DiffuseTexture : DiffuseMap;
texture DepthTexture : DepthMap;

sampler DiffuseSampler = sampler_state
{
    Texture = <DiffuseTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
};

sampler DepthSampler = sampler_state
{
    Texture = <DepthTexture>;
    MinFilter = Point;
    MagFilter = Point;
    AddressU = Clamp;
    AddressV = Clamp;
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
    float4 Color : TEXCOORD1;
    float4 Screen : TEXCOORD2;
};

VSOutput VS(VSInput input)
{
    VSOutput output;
    float4 pos = mul(mul(float4(input.Center, 1), World), WorldViewProjection);
    pos.xy += input.Corner.xy * ParticleSize * input.Size;
    output.Pos = pos;
    output.Tex = input.Tex;
    output.Color = input.Color / 255;
    output.Screen = pos;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    float2 screen = input.Screen.xy / input.Screen.w * float2(0.5, -0.5) + 0.5;
    float sceneDepth = tex2D(DepthSampler, screen).r;
    float fade = sceneDepth == 0 ? 1 : saturate(sceneDepth - input.Screen.w);
    float4 color = tex2D(DiffuseSampler, input.Tex) * input.Color;
    return float4(color.rgb, color.a * fade);
}

technique Particle
{
    pass P0
    {
        VertexShader = compile vs_3_0 VS();
        PixelShader = compile ps_3_0 PS();
    }
}
