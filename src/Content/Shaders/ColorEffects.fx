// XNA 4.0 post-processing shader (pixel shader only, applied over SpriteBatch).
// Fades the image towards grey (curEffect 0) or sepia (curEffect 1) by fTimer / fMaxTimer.
// PostProcessing passes fTimer and fMaxTimer as frame counts (DEATH) or fTimer alone as a
// clock (COLOR, fMaxTimer left at 0: the fade is then full after one unit of fTimer).

sampler TextureSampler : register(s0);

float curEffect;
float fTimer;
float fMaxTimer;

float4 PixelShaderFunction(float4 color : COLOR0, float2 texCoord : TEXCOORD0) : COLOR0
{
	float4 c = tex2D(TextureSampler, texCoord);

	float grey = dot(c.rgb, float3(0.3, 0.59, 0.11));
	float3 sepia = grey * float3(1.07, 0.74, 0.43);
	float3 target = lerp(float3(grey, grey, grey), sepia, saturate(curEffect));

	float amount = saturate(fTimer / max(fMaxTimer, 1));
	c.rgb = lerp(c.rgb, target, amount);

	return c;
}

technique ColorEffects
{
	pass Pass1
	{
		PixelShader = compile ps_2_0 PixelShaderFunction();
	}
}
