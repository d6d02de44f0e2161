using UnityEngine;

namespace BrateLor
{
	namespace Scripting
	{

		namespace Effects
		{

			public static class CreateLUT
			{

				public static void
				fromGradient(int steps,
							Gradient gradient,
							ref Texture2D texture)
				{

					// Destroys any previous texture before replacing the caller's reference, so
					// repeated rebuilds don't leak textures.
					if(texture)
						Object.Destroy(texture);

					texture = new Texture2D(steps, 1);

					texture.SetPixel(0, 0, gradient.Evaluate(0.0f));
					// With steps 1 this overwrites pixel 0 with the value at 1.
					texture.SetPixel(steps - 1, 0, gradient.Evaluate(1.0f));

					for(int i = 1; i < steps - 1; i ++)
					{

						// Samples evenly across 0..1; for example, steps 5 gives 0, 0.25, 0.5,
						// 0.75 and 1.
						Color color = gradient.Evaluate( ((float)i / (float)(steps - 1)) );

						texture.SetPixel(i, 0, color);

					}

					texture.Apply();

				}

				public static void
				fromAnimationCurve(int steps,
								AnimationCurve curve,
								ref Texture2D texture)
				{

					if(texture)
						Object.Destroy(texture);
					
					texture = new Texture2D(steps, 1);
					
					// The curve value goes into alpha only, with RGB left black.
					texture.SetPixel(0, 0, new Color(0.0f, 0.0f, 0.0f, curve.Evaluate(0.0f) ));
					texture.SetPixel(steps - 1, 0, new Color(0.0f, 0.0f, 0.0f, curve.Evaluate(1.0f) ));
					
					for(int i = 1; i < steps - 1; i ++)
					{
						
						float value = curve.Evaluate( ((float)i / (float)(steps - 1)) );
						
						texture.SetPixel(i, 0, new Color(0.0f, 0.0f, 0.0f, value));
						
					}
					
					texture.Apply();

				}

			}

		}

	}
		
}
