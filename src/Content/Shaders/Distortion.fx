// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Shifts the image by the distortion map in slot 1 (GraphicsDevice.Textures[1]): red and
// green around 0.5 give the offset, alpha its weight (the map is cleared to white, alpha 0:
// no shift). rect (left, top, right, bottom in 0 to 1 screen coordinates) is painted black;
// all zeros paints nothing.

sampler TextureSampler : register(s0);
sampler DistortionSampler : register(s1);

float4 rect;

static const float Strength = 0.05;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 map = tex2D(DistortionSampler, texCoord);
	float2 uv = texCoord + (map.rg - 0.5) * 2 * Strength * map.a;

	float4 c = tex2D(TextureSampler, uv);

	float inside = step(rect.x, texCoord.x) * step(texCoord.x, rect.z)
				 * step(rect.y, texCoord.y) * step(texCoord.y, rect.w)
				 * step(rect.x, rect.z - 0.0001);
	c.rgb *= 1 - inside;

	return c;
}

technique Distortion
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
