// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Shock wave: a ring that grows from center (0 to 1 screen coordinates) with time and
// pushes the image outwards where it passes.

sampler TextureSampler : register(s0);

float2 center;
float time;
float4x4 matWorldViewProj;

static const float RingWidth = 0.08;
static const float Strength = 0.03;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float2 c = mul(float4(center, 0, 1), matWorldViewProj).xy;

	float2 dir = texCoord - c;
	float dist = length(dir);
	float radius = time * 0.5;
	float ring = saturate(1 - abs(dist - radius) / RingWidth);

	float2 uv = texCoord + normalize(dir + 0.0001) * ring * Strength;

	return tex2D(TextureSampler, uv);
}

technique Explosion
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
