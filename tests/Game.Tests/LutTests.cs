using BrateLor.Scripting.Effects;
using UnityEngine;
using Xunit;

public class LutTests
{
	[Fact]
	public void GradientAndCurveLutsHoldTheirValuesAndReplaceTheOldTexture()
	{
		Engine.Reset();
		Gradient gradient = new Gradient();
		gradient.SetKeys(new[] { new GradientColorKey(new Color(1, 0, 0, 1), 0), new GradientColorKey(new Color(0, 0, 1, 1), 1) },
			new[] { new GradientAlphaKey(1, 0), new GradientAlphaKey(0, 1) });
		Texture2D old = new Texture2D(2, 1);
		Texture2D lut = old;
		// The old texture is passed by ref and must come back replaced, not written into, so its
		// width changes from 2 to 5.
		CreateLUT.fromGradient(5, gradient, ref lut);
		Assert.Equal(5, lut.width);
		AssertColor(new Color(1, 0, 0, 1), lut.GetPixel(0, 0));
		AssertColor(new Color(0.5f, 0, 0.5f, 0.5f), lut.GetPixel(2, 0)); // pixel i samples i / (steps - 1)
		AssertColor(new Color(0, 0, 1, 0), lut.GetPixel(4, 0));

		AnimationCurve curve = new AnimationCurve(new Keyframe(0, 0.2f), new Keyframe(1, 1));
		Texture2D gradientLut = lut;
		CreateLUT.fromAnimationCurve(5, curve, ref lut);
		// The curve value goes into the alpha channel. Pixel 2 of 5 samples t = 0.5, halfway
		// between 0.2 and 1, which is 0.6.
		Assert.Equal(0.2f, lut.GetPixel(0, 0).a, 4);
		Assert.Equal(0.6f, lut.GetPixel(2, 0).a, 4);
		Assert.Equal(1f, lut.GetPixel(4, 0).a, 4);

		Engine.Frame();
		// Replaced textures count as null only after a frame, so the destroy is deferred.
		Assert.True(old == null);
		Assert.True(gradientLut == null);
		Assert.False(lut == null);
	}

	static void AssertColor(Color expected, Color actual)
	{
		Assert.Equal(expected.r, actual.r, 4);
		Assert.Equal(expected.g, actual.g, 4);
		Assert.Equal(expected.b, actual.b, 4);
		Assert.Equal(expected.a, actual.a, 4);
	}
}
