// Shader of the demo's models (meshes/box.dae imports it): the diffuse texture lit by up to four
// point lights and up to two shadow-casting point lights, whose cube maps hold the distance from
// the light to the nearest surface. RXGeometry.Render gives DiffuseMap, LightArray, NumLights,
// ShadowMapLightArray and NumShadowmap; RXEffect sets World, WorldViewProjection and the cube
// maps of the shadow lights (Shadowmap0, Shadowmap1).

struct PointLight
{
    float4 Pos;
    float4 DiffCol;
    float Diffuse;
    float Ambient;
    float Radius;
};

float4x4 World : World;
float4x4 WorldViewProjection : WorldViewProjection;
texture DiffuseTexture : DiffuseMap;
PointLight Lights[4] : LightArray;
int NumLights : NumLights;
PointLight ShadowLights[2] : ShadowMapLightArray;
int NumShadowmap : NumShadowmap;
texture ShadowTexture0 : Shadowmap0;
texture ShadowTexture1 : Shadowmap1;

sampler DiffuseSampler = sampler_state
{
    Texture = <DiffuseTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
    MipFilter = Linear;
};

samplerCUBE ShadowSampler0 = sampler_state
{
    Texture = <ShadowTexture0>;
    MinFilter = Point;
    MagFilter = Point;
};

samplerCUBE ShadowSampler1 = sampler_state
{
    Texture = <ShadowTexture1>;
    MinFilter = Point;
    MagFilter = Point;
};

struct VSInput
{
    float3 Pos : POSITION0;
    float3 Normal : NORMAL0;
    float2 Tex : TEXCOORD0;
};

struct VSOutput
{
    float4 Pos : POSITION0;
    float2 Tex : TEXCOORD0;
    float3 WorldPos : TEXCOORD1;
    float3 Normal : TEXCOORD2;
};

VSOutput VS(VSInput input)
{
    VSOutput output;
    output.Pos = mul(float4(input.Pos, 1), WorldViewProjection);
    output.Tex = input.Tex;
    output.WorldPos = mul(float4(input.Pos, 1), World).xyz;
    output.Normal = mul(input.Normal, (float3x3)World);
    return output;
}

// Ambient plus the diffuse term where the surface is lit (lit is 0 in shadow), fading to nothing
// at the light's radius.
float3 Shade(PointLight light, float3 pos, float3 normal, float lit)
{
    float3 toLight = light.Pos.xyz - pos;
    float falloff = saturate(1 - length(toLight) / light.Radius);
    float lambert = saturate(dot(normal, normalize(toLight)));
    return light.DiffCol.rgb * (light.Ambient + light.Diffuse * lambert * lit) * falloff;
}

// 1 where nothing nearer to the light is stored in its cube map, else 0.
float Lit(samplerCUBE shadowmap, PointLight light, float3 pos)
{
    float3 fromLight = pos - light.Pos.xyz;
    return length(fromLight) - 0.5 <= texCUBE(shadowmap, fromLight).r ? 1 : 0;
}

float4 PS(VSOutput input) : COLOR0
{
    float3 normal = normalize(input.Normal);
    float3 light = 0;
    for (int i = 0; i < 4; i++)
    {
        if (i < NumLights)
        {
            light += Shade(Lights[i], input.WorldPos, normal, 1);
        }
    }
    if (NumShadowmap > 0)
    {
        light += Shade(ShadowLights[0], input.WorldPos, normal, Lit(ShadowSampler0, ShadowLights[0], input.WorldPos));
    }
    if (NumShadowmap > 1)
    {
        light += Shade(ShadowLights[1], input.WorldPos, normal, Lit(ShadowSampler1, ShadowLights[1], input.WorldPos));
    }
    float4 color = tex2D(DiffuseSampler, input.Tex);
    return float4(color.rgb * light, color.a);
}

technique Standard
{
    pass P0
    {
        VertexShader = compile vs_3_0 VS();
        PixelShader = compile ps_3_0 PS();
    }
}
