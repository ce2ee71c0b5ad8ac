// A five-tap box blur over the full-screen quad. Level loads it with the other post effects but
// draws nothing with it, so the only value it receives is RenderTargetDimensions, which
// PlayGamestate.Render gives every cached effect; its image has no semantic.

float4 RenderTargetDimensions : RenderTargetDimensions;
texture ImageTexture;

sampler ImageSampler = sampler_state
{
    Texture = <ImageTexture>;
    MinFilter = Linear;
    MagFilter = Linear;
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

float4 PS(VSOutput input) : COLOR0
{
    float2 texel = 1 / RenderTargetDimensions.xy;
    float4 color = tex2D(ImageSampler, input.Tex);
    color += tex2D(ImageSampler, input.Tex + float2(texel.x, 0));
    color += tex2D(ImageSampler, input.Tex - float2(texel.x, 0));
    color += tex2D(ImageSampler, input.Tex + float2(0, texel.y));
    color += tex2D(ImageSampler, input.Tex - float2(0, texel.y));
    return color / 5;
}

technique Blur
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
