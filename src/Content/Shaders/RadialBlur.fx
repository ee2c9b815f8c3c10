// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Blurs each pixel along the line towards the centre of the screen.

sampler TextureSampler : register(s0);

#define SAMPLES 10

static const float2 Center = float2(0.5, 0.5);
static const float BlurStart = 1.0;
static const float BlurWidth = -0.1;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float2 dir = texCoord - Center;
	float4 c = 0;

	for (int i = 0; i < SAMPLES; i++)
	{
		float scale = BlurStart + BlurWidth * (i / (float)(SAMPLES - 1));
		c += tex2D(TextureSampler, Center + dir * scale);
	}

	return c / SAMPLES;
}

technique RadialBlur
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
