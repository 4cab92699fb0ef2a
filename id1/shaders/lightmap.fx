// The world's effect: each pixel is the texture times the lightmap, or the texture alone where
// fullbright is 1.

float4x4 WorldViewProj;
texture UserTexture;
texture UserLightmap;
int fullbright;

sampler TextureSampler = sampler_state
{
    Texture = <UserTexture>;
    AddressU = Wrap;
    AddressV = Wrap;
};

sampler LightmapSampler = sampler_state
{
    Texture = <UserLightmap>;
    AddressU = Clamp;
    AddressV = Clamp;
};

struct VertexOutput
{
    float4 Position : POSITION0;
    float2 TextureCoordinate : TEXCOORD0;
    float2 LightmapCoordinate : TEXCOORD1;
};

VertexOutput TransformVertex(float4 position : POSITION0, float3 normal : NORMAL0,
                             float2 textureCoordinate : TEXCOORD0, float2 lightmapCoordinate : TEXCOORD1)
{
    VertexOutput output;
    output.Position = mul(position, WorldViewProj);
    output.TextureCoordinate = textureCoordinate;
    output.LightmapCoordinate = lightmapCoordinate;
    return output;
}

float4 TexturePixel(float2 textureCoordinate : TEXCOORD0, float2 lightmapCoordinate : TEXCOORD1) : COLOR0
{
    float4 color = tex2D(TextureSampler, textureCoordinate);
    if (fullbright == 1)
        return color;
    return color * tex2D(LightmapSampler, lightmapCoordinate);
}

technique TransformAndTexture
{
    pass Pass0
    {
        VertexShader = compile vs_2_0 TransformVertex();
        PixelShader = compile ps_2_0 TexturePixel();
    }
}
