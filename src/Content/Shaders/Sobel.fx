// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Sobel edge detection: bright edges on black, scaled by Brightness.

sampler TextureSampler : register(s0);

float Brightness;

// One texel of the quarter-size image that PostProcessing feeds in (320x180 for 1280x720).
static const float2 PixelSize = float2(1.0 / 320.0, 1.0 / 180.0);

float Luma(float2 texCoord)
{
	return dot(tex2D(TextureSampler, texCoord).rgb, float3(0.3, 0.59, 0.11));
}

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float tl = Luma(texCoord + PixelSize * float2(-1, -1));
	float t  = Luma(texCoord + PixelSize * float2( 0, -1));
	float tr = Luma(texCoord + PixelSize * float2( 1, -1));
	float l  = Luma(texCoord + PixelSize * float2(-1,  0));
	float r  = Luma(texCoord + PixelSize * float2( 1,  0));
	float bl = Luma(texCoord + PixelSize * float2(-1,  1));
	float b  = Luma(texCoord + PixelSize * float2( 0,  1));
	float br = Luma(texCoord + PixelSize * float2( 1,  1));

	float gx = (tr + 2 * r + br) - (tl + 2 * l + bl);
	float gy = (bl + 2 * b + br) - (tl + 2 * t + tr);

	float edge = saturate(sqrt(gx * gx + gy * gy) * Brightness);

	return float4(edge, edge, edge, 1);
}

technique Sobel
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
