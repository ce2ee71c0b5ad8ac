// Depth of field over the full-screen quad (Level.Render): pass 0 blurs ImageMap (the scene)
// across into the second target, pass 1 blurs that result down onto the back buffer. Each pixel
// is blurred as widely as DepthMap's green channel says it is out of focus, and the final image
// is scaled by Brightness (-1 black, 1 full).

texture ImageTexture : ImageMap;
texture DepthTexture : DepthMap;
float Brightness : Brightness;
float4 RenderTargetDimensions : RenderTargetDimensions;

sampler ImageSampler = sampler_state
{
    Texture = <ImageTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
    AddressU = Clamp;
    AddressV = Clamp;
};

sampler DepthSampler = sampler_state
{
    Texture = <DepthTexture>;
    MinFilter = Point;
    MagFilter = Point;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VSOutput
{
    float4 Pos : POSITION0;
    float2 Tex : TEXCOORD0;
};

VSOutput VS(float3 pos : POSITION0, float2 tex : TEXCOORD0)
{
    VSOutput output;
    output.Pos = float4(pos, 1);
    output.Tex = tex + 0.5 / RenderTargetDimensions.xy;
    return output;
}

// Seven taps along direction, up to four texels apart.
float4 Blur(float2 tex, float2 direction)
{
    float2 offset = direction * tex2D(DepthSampler, tex).g * 4 / RenderTargetDimensions.xy;
    float4 color = 0;
    for (int i = -3; i <= 3; i++)
    {
        color += tex2D(ImageSampler, tex + offset * i);
    }
    return color / 7;
}

float4 PSAcross(VSOutput input) : COLOR0
{
    return Blur(input.Tex, float2(1, 0));
}

float4 PSDown(VSOutput input) : COLOR0
{
    float4 color = Blur(input.Tex, float2(0, 1));
    return float4(color.rgb * saturate((Brightness + 1) / 2), 1);
}

technique DOF
{
    pass Across
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PSAcross();
    }
    pass Down
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PSDown();
    }
}
