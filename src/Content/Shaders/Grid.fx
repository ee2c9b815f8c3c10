// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Draws glowing grid lines over the image. WorldViewProjection (the camera view matrix)
// moves the grid with the world; fTimer makes the lines pulse.

sampler TextureSampler : register(s0);

float4x4 WorldViewProjection;
float fTimer;

static const float2 ScreenSize = float2(1280, 720);
static const float CellSize = 64;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 c = tex2D(TextureSampler, texCoord);

	float2 p = mul(float4(texCoord * ScreenSize, 0, 1), WorldViewProjection).xy / CellSize;
	float2 f = abs(frac(p) - 0.5);
	float gridLine = step(0.46, max(f.x, f.y));

	c.rgb += gridLine * (0.25 + 0.15 * sin(fTimer * 3)) * float3(0.3, 0.6, 1.0);

	return c;
}

technique Grid
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
