// Depth pass of the depth of field (Level.Render): writes each pixel's view depth (red) and how
// far it lies out of focus (green) into the G32R32F depth target. DOFParams holds the focus
// distance (x) and the aperture (y), the depth range over which the blur grows to its full width.

float4x4 WorldView : WorldView;
float4x4 WorldViewProjection : WorldViewProjection;
float4 DOFParams : DOFParams;

struct VSOutput
{
    float4 Pos : POSITION0;
    float Depth : TEXCOORD0;
};

VSOutput VS(float3 pos : POSITION0)
{
    VSOutput output;
    output.Pos = mul(float4(pos, 1), WorldViewProjection);
    output.Depth = mul(float4(pos, 1), WorldView).z;
    return output;
}

float4 PS(VSOutput input) : COLOR0
{
    float blur = saturate(abs(input.Depth - DOFParams.x) / DOFParams.y);
    return float4(input.Depth, blur, 0, 1);
}

technique Depth
{
    pass P0
    {
        VertexShader = compile vs_2_0 VS();
        PixelShader = compile ps_2_0 PS();
    }
}
