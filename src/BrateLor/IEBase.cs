using UnityEngine;

namespace BrateLor
{

	namespace Shaders
	{
		
		namespace ImageEffects
		{
			
			[System.Serializable]
			[ExecuteInEditMode]
			public class IEBase : MonoBehaviour
			{
				
				private Material _material;
				
				protected Material material
				{
					
					get
					{
						
						// Created on first access, so shader must be set before then.
						if(!_material)
						{
							
							_material = new Material(shader);
							// Hidden and never saved with the scene, so it has to be destroyed by
							// hand in OnDisable.
							_material.hideFlags = HideFlags.HideAndDontSave;
							
						}
						
						return _material;
						
					}
					
				}
				
				protected Shader shader
				{
					
					get;
					set;
					
				}
				
				private Camera _camera;
				
				protected Camera camera
				{
					
					get
					{
						
						if(!_camera)
						{
							
							// Looked up once and cached; this stays null if the object has no
							// Camera.
							_camera = GetComponent<Camera>();
							
						}
						
						return _camera;
						
					}
					
				}
				
				void
				Awake()
				{
					
				}
				
				void
				Start()
				{
					
				}
				
				void
				Update()
				{
					
				}
				
				
				void
				OnRenderImage(RenderTexture source, RenderTexture destination)
				{
					
				}
				
				protected void
				blit(RenderTexture source, RenderTexture destination)
				{

					Graphics.Blit(source, destination, material);

				}

				void
				OnDisable()
				{
					
					// DestroyImmediate is used because the component also runs in edit mode. The
					// next material access builds a new one.
					if(_material)
						DestroyImmediate(_material);
					
				}

			}

		}
		
	}

}
